/// <summary>
/// NONE is zero; SPEEDUP and SPEEDDOWN carry explicit values four and five.
/// </summary>
public enum SpeedBoostType
{
    NONE = 0,
    SPEEDUP = 4,
    SPEEDDOWN = 5,
}
