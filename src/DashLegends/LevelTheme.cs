/*
 * Enumerates level themes; NONE (-1) sits outside the counted range.
 */
using System;

namespace DashLegends
{
    /// <summary>
    /// Level theme.
    /// </summary>
    [Serializable]
    public enum LevelTheme
    {
        NONE = -1,
        JUNGLE = 0,
        EGYPT,
        SNOW,
        /// <summary>
        /// Equals 3, counting JUNGLE, EGYPT and SNOW.
        /// </summary>
        THEME_COUNT
    }
}
