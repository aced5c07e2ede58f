/// <summary>
/// Serializable split between decorations and obstacles; DECORATIONS is the zero default.
/// </summary>
[System.Serializable]
public enum DecorationType
{
    DECORATIONS,
    OBSTACLES
}
