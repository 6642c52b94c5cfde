namespace Common {
    /// <summary>
    /// Which power is meant: none (an auto-attack), the active one a player fires, or the automatic
    /// one its trigger fires.
    /// </summary>
    public enum PowerType {
        None,
        Active,
        Automatic,
    }
}
