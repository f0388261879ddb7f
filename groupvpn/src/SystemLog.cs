/*
 * Every WriteLine overload ends in Write, which holds one lock while it creates the folder when
 * needed and appends a line of local time, level and message, so lines written from different
 * threads of this process do not interleave.
 */
using System;
using System.IO;

namespace SBCommon
{
    /// <summary>
    /// Appends timestamped lines to groupvpn.log in the user's local application data folder.
    /// </summary>
    public static class SystemLog
    {
        public enum LOG_LEVEL
        {
            INFO,
            ERROR,
        }

        private static readonly object _lock = new object();

        /// <summary>
        /// Resolved once, when the class is first used.
        /// </summary>
        private static readonly string _path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "groupvpn", "groupvpn.log");

        public static void WriteLine(string message)
        {
            Write(LOG_LEVEL.INFO, message);
        }

        public static void WriteLine(Exception e)
        {
            Write(LOG_LEVEL.ERROR, e.ToString());
        }

        public static void WriteLine(LOG_LEVEL level, Exception e)
        {
            Write(level, e.ToString());
        }

        private static void Write(LOG_LEVEL level, string message)
        {
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                // The level enum prints by its name, giving INFO or ERROR in brackets; the time
                // carries milliseconds.
                File.AppendAllText(_path, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
            }
        }
    }
}
