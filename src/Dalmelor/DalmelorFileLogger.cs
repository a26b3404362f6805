/*
 * Builds one timestamped, tagged line and writes it to the Unity console, and when asked and a
 * cache folder is known, also appends it to dalmelor.log; ExceptionReporter sends its reports
 * through the async path with file output on.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Dalmelor
{
    /// <summary>
    /// The library's log: the console, and with toFile also dalmelor.log in the cache folder.
    /// </summary>
    public static class DalmelorFileLogger
    {
        private static readonly object _fileLock = new object();

        public static void LogToConsoleAndFileAsync(string tag, string message, bool toFile)
        {
            // The blocking write runs as a thread-pool task, so the caller returns at once and
            // lines from separate calls may land in any order.
            Task.Run(() => LogToConsoleAndFileBlocking_UnsafeUseOnlyInDebug(tag, message, toFile));
        }

        public static void LogToConsoleAndFileBlocking_UnsafeUseOnlyInDebug(string tag, string message, bool toFile)
        {
            string line = DateTime.Now.ToString("HH:mm:ss.fff") + " [" + tag + "] " + message;
            Debug.Log(line);
            string folder = DalmelorLib.LogFilePathHelper.GetCacheFilePath();
            if (!toFile || folder == null)
            {
                return;
            }
            try
            {
                // Lets only one task append at a time, so lines from concurrent calls do not mix.
                lock (_fileLock)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "dalmelor.log"), line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// Reports the library's own failures to its log.
    /// </summary>
    public static class ExceptionReporter
    {
        public static void ReportDalmelorExceptionAndInternalException(string message, Exception e)
        {
            DalmelorFileLogger.LogToConsoleAndFileAsync("dalmelor_exception", message + "\n" + e, true);
        }
    }
}
