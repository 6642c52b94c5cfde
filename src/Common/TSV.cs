using System.Collections.Generic;

namespace Common {
    /// <summary>
    /// Reads a text holding several tab-separated tables. A line "[Name]" starts the table Name;
    /// the line after it is the header, which names the columns; every further non-empty line is
    /// a row, until the next "[Name]" line.
    /// </summary>
    public static class TSV {
        /// <summary>
        /// Gives each table name its rows (List&lt;object&gt; of rows, each a List&lt;object&gt;
        /// of string cells), without the header. Rows shorter than the header are padded with "".
        /// The headers go into the given dictionary, when there is one.
        /// </summary>
        public static Dictionary<string, object> Parse(string text, Dictionary<string, List<string>> headers = null) {
            var tables = new Dictionary<string, object>();
            string name = null;
            List<object> rows = null;
            List<string> header = null;
            foreach (string rawLine in text.Split('\n')) {
                string line = rawLine.TrimEnd('\r');
                if (line.Trim().Length == 0) continue;
                if (line.StartsWith("[") && line.EndsWith("]") && !line.Contains("\t")) {
                    name = line.Substring(1, line.Length - 2);
                    rows = new List<object>();
                    tables[name] = rows;
                    header = null;
                    continue;
                }
                if (rows == null) continue;
                var cells = new List<string>(line.Split('\t'));
                if (header == null) {
                    header = cells;
                    if (headers != null) headers[name] = header;
                    continue;
                }
                var row = new List<object>(cells);
                while (row.Count < header.Count) row.Add("");
                rows.Add(row);
            }
            return tables;
        }
    }
}
