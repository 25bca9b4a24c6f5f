using System;
using System.IO;

namespace HH.Project.Utils.Log
{
    public static class LogHelper
    {
        private static readonly object fileLock = new object();

        /// <summary>
        /// Appends the time, the title and the text to Log/yyyy-MM-dd.log under the program's folder.
        /// </summary>
        public static void WriteLog(string text, string title)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Log");
            lock (fileLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {title}{Environment.NewLine}{text}{Environment.NewLine}");
            }
        }
    }
}
