using System;

namespace Common {
    /// <summary>
    /// What a unit is and does. Invoker stands alone; the others combine as flags.
    /// </summary>
    [Flags]
    public enum Category {
        Invoker = 1,
        RegularHero = 2,
        Titan = 4,
        Totem = 8,
        Dps = 16,
        Tank = 32,
        Support = 64,
    }
}
