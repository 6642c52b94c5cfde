namespace Common {
    /// <summary>
    /// The button a player command stands for.
    /// </summary>
    public enum GameButton {
        SpawnUnit,
        Powerup,
        SpawnBonus,
        DevelopmentKill,
    }
}
