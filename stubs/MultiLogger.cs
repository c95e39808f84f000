// Stand-in for the maker's Syvetix.GSUtils logging library, which can't be had here. It holds
// only the member GOSyncUtils calls: one line, a time stamp and the message, appended to
// <logName>.log in the current folder.
using System;
using System.IO;

namespace Syvetix.GSUtils
{
    public static class MultiLogger
    {
        private static readonly object _lock = new object();

        public static void WriteToLog(string logName, string message)
        {
            lock (_lock)
            {
                File.AppendAllText(logName + ".log",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
        }
    }
}
