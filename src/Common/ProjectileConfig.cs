using System.Collections.Generic;

namespace Common {
    /// <summary>
    /// One shot: how it flies, what it does and whom it hits on impact.
    /// </summary>
    public class ProjectileConfig {
        public Messages.ProjectileParams parameters;
        public Messages.HitParams hitParams;
        public string powerId;
        public List<Messages.StatModifier> statModifiers;
        public Messages.Influence influence;
        public bool shoveToTarget;
        public float shoveTarget;
    }
}
