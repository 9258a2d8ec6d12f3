using System;
using System.IO;
using System.Reflection;

namespace EvlaTra.FusionDownloader
{
    /// <summary>
    /// Singleton class that writes log entries to a file
    /// in the user's application data folder.
    /// </summary>
    public sealed class Log
    {
        /// <summary>
        /// Private so that Instance is the only way to get a Log.
        /// </summary>
        private Log() { }

        // The log file.
        const string LogFileName = "FusionDownloader.log";
        /// <summary>
        /// Static and shared by all callers; opened lazily on the first WriteLog call and left open
        /// until Close.
        /// </summary>
        static StreamWriter _logFile = null;

        // Singleton logic.
        static volatile Log _instance = new Log();
        private static readonly object SyncRoot = new Object();
        /// <summary>
        /// The instance is created eagerly, so the locked null check only matters if _instance were
        /// ever cleared.
        /// </summary>
        public static Log Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (_instance == null)
                            _instance = new Log();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// A method to write log entries to.
        /// </summary>
        /// <param name="data">The data to write.</param>
        public void WriteLog(string data)
        {
            // Opens in append mode, so entries from earlier runs are kept.
            if (_logFile == null)
                _logFile = new StreamWriter(Path.Combine(GetUserAppDataPath(), LogFileName), true);
            // Null or empty data writes nothing, though the file is still opened first.
            if ((data == null) || (data == string.Empty))
                return;

            _logFile.WriteLine(); // Create a new line.
            // Time only, no date, e.g. "14:03:07 Download started".
            _logFile.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + data); // With a timestamp!
            // Flushing after every entry keeps the file complete if the process ends without
            // Close.
            _logFile.Flush();
        }

        /// <summary>
        /// A method to log exceptions to.
        /// </summary>
        /// <param name="exception">Exception being handled.</param>
        /// <param name="methodName">Method the exception is caught in.</param>
        public void WriteLog(Exception exception, string methodName)
        {
            if (_logFile == null)
                _logFile = new StreamWriter(Path.Combine(GetUserAppDataPath(), LogFileName), true);

            // If the exception is null, log it as a general error.
            if (exception == null)
            {
                // With no exception only the method name is logged, as a plain entry.
                WriteLog(methodName);
                return;
            }

            _logFile.WriteLine(); // Create a new line.
            // Message and stack trace go on their own lines under one timestamp.
            _logFile.WriteLine("{0:HH:mm:ss} MethodName:{1}\nMessage:{2}\nStackTrace:{3}", DateTime.Now, methodName, exception.Message, exception.StackTrace); // With a timestamp!            
            _logFile.Flush();
        }

        public void Close()
        {
            // After Close, _logFile is still set, so a later WriteLog writes to a closed stream.
            if (_logFile != null)
                _logFile.Close();
        }

        /// <summary>
        /// Builds ApplicationData\Company\Product from the entry assembly's attributes and creates
        /// the folder if needed. Throws if either attribute is missing.
        /// </summary>
        public string GetUserAppDataPath()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            AssemblyCompanyAttribute companyAttribute = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(
                typeof(AssemblyCompanyAttribute), false)[0];
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)assembly.GetCustomAttributes(
                typeof(AssemblyProductAttribute), false)[0];
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            folder += @"\" + companyAttribute.Company;
            folder += @"\" + productAttribute.Product;
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
