using System.Collections.Generic;

namespace Common {
    /// <summary>
    /// An event for an object's view: type names the ViewInterface method that gets it.
    /// </summary>
    public class ViewEventArgs {
        public string type;
        public GameObject target;
        public PowerType powerType;
        public float position;
        public int lane;
        public Dictionary<string, float> parameters;
        public string powerId;
    }
}
