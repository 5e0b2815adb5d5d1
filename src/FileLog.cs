/*
 * Appends one timestamped line per call to ChatAsst.log in the application's base directory,
 * creating the file when it does not exist yet.
 */
using System;
using System.IO;

namespace ChatAsst
{
    public static class FileLog
    {
        public static void Trace(string message)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ChatAsst.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message + Environment.NewLine);
        }
    }
}
