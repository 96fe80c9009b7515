// Stand-in for cls_helper, the maker's logger (not available here): appends time-stamped lines
// to SAPB1Jaltatia.log beside the running program.
using System;
using System.IO;

namespace cls_helper
{
    public static class MyLog
    {
        private static readonly string LogFile = Path.Combine(AppContext.BaseDirectory, "SAPB1Jaltatia.log");
        private static readonly object Gate = new object();

        public static void Log(string message)
        {
            lock (Gate)
                File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
        }

        public static void LogError(Exception ex, string where)
        {
            Log("ERROR " + where + ": " + ex);
        }
    }
}
