using System.Collections.Generic;
using System.Globalization;

namespace Common {
    /// <summary>
    /// The simulation's constants (the globals table of the battle content), as numbers.
    /// </summary>
    public class Globals {
        private Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>
        /// Length of a lane; Red's base is at 0 and Blue's at laneLength.
        /// </summary>
        public float laneLength;

        public Globals(Dictionary<string, string> table) {
            foreach (var pair in table) {
                values[pair.Key] = float.Parse(pair.Value, CultureInfo.InvariantCulture);
            }
            laneLength = Get("LANE_LENGTH");
        }

        /// <summary>
        /// Throws KeyNotFoundException for a key the content does not have.
        /// </summary>
        public float Get(string key) {
            return values[key];
        }
    }
}
