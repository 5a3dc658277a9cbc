using System;
using System.IO;

namespace NorraDor.Utils
{
    /// <summary>
    /// The setup's log: a line a call, with time and level, in NorraDor.log in the temp folder.
    /// </summary>
    internal static class LogManager
    {
        private static readonly string LogFile = Path.Combine(Path.GetTempPath(), "NorraDor.log");
        private static readonly object LogLock = new object();

        public static void write(string message)
        {
            write(message, "Info");
        }

        public static void write(string message, string level)
        {
            lock (LogLock)
            {
                File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
            }
        }
    }
}
