namespace Common {
    /// <summary>
    /// A hero's slot in its army (heroes[1 + slot]; the value is PlayerCommand.key), the invoker, or
    /// none for towers, minions and bonuses.
    /// </summary>
    public enum UnitType {
        Unit1 = 0,
        Unit2 = 1,
        Unit3 = 2,
        Unit4 = 3,
        Invoker = 4,
        None = 5,
    }
}
