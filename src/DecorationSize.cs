/// <summary>
/// Serializable decoration sizes; COUNT, with value four, follows the four real sizes.
/// </summary>
[System.Serializable]
public enum DecorationSize
{
    XSMALL,
    SMALL,
    MEDIUM,
    LARGE,
    COUNT,
}
