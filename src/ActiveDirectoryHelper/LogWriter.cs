using System;
using System.IO;

namespace ActiveDirectoryHelper
{
    /// <summary>
    /// Appends dated lines to text files beside the program.
    /// </summary>
    public static class LogWriter
    {
        public static void LogWrite(string message)
        {
            LogWriter.LogWrite("RespMatrice", message);
        }

        public static void LogWrite(string logFileName, string message)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Concat(logFileName, ".txt"));
            // Opens, appends one local-time line to the second and closes on each call, creating
            // the file on first write.
            File.AppendAllText(path, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, message, Environment.NewLine));
        }
    }
}
