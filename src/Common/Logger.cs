/*
 * Writes lines to standard output: Log and LogInfo prefix the bracketed level, with LogInfo adding
 * INFO, and LogError takes no level and prefixes ERROR instead.
 */
using System;

namespace Common {
    /// <summary>
    /// The game's log, written to standard output.
    /// </summary>
    public static class Logger {
        public enum Level {
            Medium,
        }

        public static void Log(string message, Level level) {
            Console.WriteLine("[" + level + "] " + message);
        }

        public static void LogInfo(string message, Level level) {
            Console.WriteLine("[" + level + "] INFO " + message);
        }

        public static void LogError(string message) {
            Console.WriteLine("ERROR " + message);
        }
    }
}
