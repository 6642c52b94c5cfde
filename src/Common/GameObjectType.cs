using System;

namespace Common {
    /// <summary>
    /// What a simulation object is. Bonuses have none of these; All is every kind, for an influence.
    /// </summary>
    [Flags]
    public enum GameObjectType {
        Invoker = 1,
        Unit = 2,
        Minion = 4,
        Tower = 8,
        Wall = 16,
        All = Invoker | Unit | Minion | Tower | Wall,
    }
}
