namespace Common {
    /// <summary>
    /// The side an influence affects: the enemies, or the object itself.
    /// </summary>
    public enum InfluenceSide {
        Enemy,
        Self,
    }
}
