/// <summary>
/// Two device profiles; LOW_END is zero and therefore the default value.
/// </summary>
public enum DeviceProfile
{
    LOW_END,
    HIGH_END
}
