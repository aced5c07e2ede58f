/// <summary>
/// Values shared by the level editing tools and the level objects they lay out.
/// </summary>
public class EditorGlobals
{
    /// <summary>
    /// Depth of the trigger boxes along z. Racers run at z=0, so any depth wider than a racer
    /// (Globals.CHARACTER_BOUNDS_SIZE.z) catches them.
    /// </summary>
    public static float COLLIDER_DEPTH = 2f;
}
