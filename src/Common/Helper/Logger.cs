using System;
using System.IO;
using StandardHelper.Enum;
using StandardHelper.ExceptionH;

namespace Common.Helper
{
    /// <summary>
    /// Writes the till's log to one file a day, Log\yyyy-MM-dd.log under the program's folder.
    /// Lines less severe than the level set by SetLogLevel are left out; errors are always written.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();
        private static LoggerLevel _level = LoggerLevel.Debug;

        /// <param name="loging">Whether the new level is written to the log.</param>
        public static void SetLogLevel(LoggerLevel level, bool loging = true)
        {
            _level = level;
            if (loging)
            {
                write("INFO", "Livello di log: " + level);
            }
        }

        /// <param name="method">Where it was caught: method, source file and line.</param>
        public static void Error(this Exception ex, int CodeError = (int)LogCodes.ExceptionRaised, string method = null, string file = null, int line = 0)
        {
            write("ERROR", CodeError + " " + place(method, file, line) + ex);
        }

        public static void Error(string message, int CodeError = (int)LogCodes.ExceptionRaised, string method = null)
        {
            write("ERROR", CodeError + " " + place(method, null, 0) + message);
        }

        public static void Warning(string message)
        {
            write(LoggerLevel.Warning, "WARNING", message);
        }

        public static void Info(string message)
        {
            write(LoggerLevel.Info, "INFO", message);
        }

        public static void Log(string message, int code)
        {
            write(LoggerLevel.Info, "INFO", code + " " + message);
        }

        public static void DebugInfo(string message)
        {
            write(LoggerLevel.Debug, "DEBUG", message);
        }

        /// <summary>An exception that matters only when looking for faults: written at the Debug level.</summary>
        public static void DebugError(Exception ex, int CodeError = (int)LogCodes.ExceptionRaised)
        {
            write(LoggerLevel.Debug, "DEBUG", CodeError + " " + ex);
        }

        private static string place(string method, string file, int line)
        {
            if (method == null && file == null)
            {
                return "";
            }
            return file == null ? $"[{method}] " : $"[{method} {file}:{line}] ";
        }

        private static void write(LoggerLevel level, string tag, string message)
        {
            if (level <= _level)
            {
                write(tag, message);
            }
        }

        private static void write(string tag, string message)
        {
            try
            {
                var folder = Path.Combine(AppContext.BaseDirectory, "Log");
                lock (_lock)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                        $"{DateTime.Now:dd/MM/yyyy HH:mm:ss.fff} {tag} {message}{Environment.NewLine}");
                }
            }
            catch (IOException)
            {
                // A log that can't be written must not stop the till.
            }
        }
    }
}
