/*
 * Appends time-stamped messages to a log file in the user's application data folder. InitLog sets
 * the path once, and WriteLog then serializes writers with a lock and drops any write error.
 */
#define CODE_ANALYSIS

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;

namespace ZoomTextSapConnector
{
    class Log
    {
        private static string myLogFile;

        public static void InitLog()
        {
            myLogFile = Application.UserAppDataPath + "\\Errors";
            // The folder must exist before StreamWriter opens a file in it.
            if (!Directory.Exists(myLogFile)) Directory.CreateDirectory(myLogFile);
            myLogFile = myLogFile + "\\errlog.txt";
        }

        [SuppressMessage("Microsoft.Reliability", "CA2002:DoNotLockOnObjectsWithWeakIdentity")]
        public static void WriteLog(string message)
        {
            StreamWriter sw = null;
            // The command-listener thread also logs, so writers take turns.
            lock (typeof(Log))
            {
                try
                {
                    // Append mode keeps earlier entries.
                    sw = new StreamWriter(myLogFile, true);
                    sw.WriteLine(System.DateTime.Now.ToString() + ": " + message);
                    sw.Flush();
                    sw.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
