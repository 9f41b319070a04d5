/// <summary>
/// Contract for objects that take a batch of touches as one array.
/// </summary>
public interface FMultiTouchableInterface
{
    void HandleMultiTouch(FTouch[] touches);
}
