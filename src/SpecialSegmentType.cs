/// <summary>
/// Three special segment kinds; START is zero and therefore the default.
/// </summary>
public enum SpecialSegmentType
{
    START,
    END,
    EMPTY
}
