namespace CreateLogFiles
{
    using System;
    using System.IO;

    /// <summary>
    /// Writes timestamped lines to one text file per day under the user's roaming application data
    /// folder, in a TerminLogs subfolder.
    /// </summary>
    public class CreateLogFiles
    {
        private static readonly object logLock = new object();
        private string sLogFormat;
        private string sLogDate;
        private string logPathName;

        public CreateLogFiles()
        {
            logPathName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TerminLogs\\");
            
            if (!Directory.Exists(logPathName))
            {
                Directory.CreateDirectory(logPathName);
            }

            // The file date is taken again for every line (LogMessage), so an instance kept past
            // midnight writes to the new day's file.
            sLogFormat = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " ==> ";

            sLogDate = DateTime.Now.ToString("yyyyMMdd");
        }

        /// <summary>
        /// This function create log file to text file to save whole error
        /// </summary>
        public void LogMessage(string sErrMsg)
        {
           
            try
            {
                // Nothing is written unless info logging or advanced logging is on; both flags are
                // read on every call.
                if (!OutlookPlugin.ThisAddIn.reg_loginfo && !OutlookPlugin.ThisAddIn.reg_advancedlogging) return;

                sLogFormat = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToString("HH:mm:ss.fff") + " ==> ";

                // The lock is static, so all instances share it and lines written from different
                // threads do not interleave within the same file.
                lock (logLock)
                {
                    sLogDate = DateTime.Now.ToString("yyyyMMdd");
                    using (StreamWriter sw = new StreamWriter(logPathName + "TerminLog_" + sLogDate + ".txt", true))
                    {
                        sw.WriteLine(sLogFormat + sErrMsg);
                        sw.Flush();
                    }
                }
            }
            catch
            {
                
            }

        }
    }
}
