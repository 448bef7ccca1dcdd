using System;
using System.IO;

namespace Common.Helper
{
    public static class IniHelper
    {
        /// <summary>
        /// The value of <paramref name="key"/> ("key=value", in whichever section) in the ini file,
        /// whose path is taken from the program's folder; null when the file or the key is missing.
        /// </summary>
        public static string GetIniKey(string file, string key)
        {
            var path = Path.Combine(AppContext.BaseDirectory, file);
            if (!File.Exists(path))
            {
                return null;
            }

            foreach (var line in File.ReadAllLines(path))
            {
                var text = line.Trim();
                if (text.StartsWith(";") || text.StartsWith("#") || text.StartsWith("["))
                {
                    continue;
                }

                var equal = text.IndexOf('=');
                if (equal > 0 && text.Substring(0, equal).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return text.Substring(equal + 1).Trim();
                }
            }
            return null;
        }
    }
}
