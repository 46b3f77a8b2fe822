using System;
using System.Diagnostics;

namespace NCLog
{
    /// <summary>
    /// One shared logger. Each entry is written as one line with its time and level through Trace,
    /// so the host decides where it ends up by its trace listeners.
    /// </summary>
    public class Logger
    {
        private static readonly Logger _Instance = new Logger();

        public static Logger Instance => _Instance;

        public void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Error(Exception ex)
        {
            Write("ERROR", ex?.ToString());
        }

        private void Write(string level, string message)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}");
        }
    }
}
