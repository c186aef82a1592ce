/// <summary>
/// Play modes; UIManager picks stage labels and clear-condition texts from them.
/// </summary>
public enum GameMode {
    Tutorial,
    WithoutSato,
    InstantDeath
}
