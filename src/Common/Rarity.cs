/*
 * Rarity tiers declared in order Normal, Rare, Epic, valued 0, 1 and 2.
 */
namespace Common {
    public enum Rarity {
        Normal,
        Rare,
        Epic,
    }
}
