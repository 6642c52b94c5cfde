namespace Common {
    /// <summary>
    /// The side an influence affects.
    /// </summary>
    public enum InfluenceSide {
        Enemy,
    }
}
