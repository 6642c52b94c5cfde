namespace Common {
    /// <summary>
    /// CastSpell affects the closest target; Area affects the targets within the radius.
    /// </summary>
    public enum InfluenceType {
        CastSpell,
        Area,
    }
}
