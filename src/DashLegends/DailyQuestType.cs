namespace DashLegends
{
    /// <summary>
    /// Daily quest type.
    /// </summary>
    public enum DailyQuestType
    {
        /// <summary>
        /// NONE is 0, which is the value an unset field of this type holds.
        /// </summary>
        NONE = 0,
        EASY,
        MEDIUM,
        HARD
    }
}
