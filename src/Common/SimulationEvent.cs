using System;

namespace Common {
    /// <summary>
    /// A match event the simulation raises through Simulation.OnEvent, such as
    /// "InvokerFractionDamaged" (target: the invoker that lost a tenth of its hp).
    /// </summary>
    public class SimulationEvent : EventArgs {
        public string type;
        public GameObject target;
    }
}
