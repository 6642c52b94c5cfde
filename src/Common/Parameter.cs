using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Common {
    /// <summary>
    /// Lists of parameters as the content writes them: "key=value" entries, or a list cell
    /// "a,b,c".
    /// </summary>
    public static class Parameter {
        /// <summary>
        /// The entries of a list cell, trimmed; an empty cell gives an empty list.
        /// </summary>
        public static List<string> Split(string cell) {
            return cell.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }

        public static string ParseString(List<string> parameters, string key, string def) {
            foreach (string parameter in parameters) {
                int equals = parameter.IndexOf('=');
                if (equals > 0 && parameter.Substring(0, equals).Trim() == key) return parameter.Substring(equals + 1).Trim();
            }
            return def;
        }

        public static bool Has(List<string> parameters, string key) {
            return ParseString(parameters, key, null) != null;
        }

        public static int ParseInt(List<string> parameters, string key, int def) {
            int value;
            return int.TryParse(ParseString(parameters, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : def;
        }

        public static float ParseFloat(List<string> parameters, string key, float def) {
            float value;
            return float.TryParse(ParseString(parameters, key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : def;
        }
    }
}
