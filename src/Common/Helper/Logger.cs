using System;
using System.IO;

namespace Common.Helper
{
    /// <summary>
    /// Writes the till's log to one file a day, Log\yyyy-MM-dd.log under the program's folder.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();

        public static void Error(Exception ex)
        {
            write("ERROR", ex.ToString());
        }

        public static void DebugInfo(string message)
        {
            write("DEBUG", message);
        }

        private static void write(string level, string message)
        {
            try
            {
                var folder = Path.Combine(AppContext.BaseDirectory, "Log");
                lock (_lock)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                        $"{DateTime.Now:dd/MM/yyyy HH:mm:ss.fff} {level} {message}{Environment.NewLine}");
                }
            }
            catch (IOException)
            {
                // A log that can't be written must not stop the till.
            }
        }
    }
}
