/// <summary>
/// Alignment choices for a label: Center, Left, Right, or a Custom option.
/// </summary>
public enum FLabelAlignment
{
    Center,
    Left,
    Right,
    Custom
}
