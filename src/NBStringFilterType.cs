/// <summary>
/// Named string filter kinds: None, FriendStr, GroupStr and AlphaNumeric.
/// </summary>
public enum NBStringFilterType
{
    None,
    FriendStr,
    GroupStr,
    AlphaNumeric
}
