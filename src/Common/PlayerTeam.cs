namespace Common {
    /// <summary>
    /// A side of the match. None is an unclaimed bonus; Unknown collides with every team.
    /// </summary>
    public enum PlayerTeam {
        None,
        Red,
        Blue,
        Unknown,
    }
}
