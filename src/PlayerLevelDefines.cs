/// <summary>
/// One table row: XP to level up, scale, camera distance and speed.
/// </summary>
public class PlayerLevelDefines
{
    public int NextLevelXp { get; set; }
    public float Scale { get; set; }
    public float CameraDistance { get; set; }
    public float Speed { get; set; }
}
