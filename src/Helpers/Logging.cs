namespace WelneLia.Helpers
{
    using System;

    /// <summary>
    /// Class to provide capabilities to log events while application execution
    /// </summary>
    public static class Logging
    {
        #region Public Methods

        /// <summary>
        /// Gets log file path where we can maintain logs for profile events
        /// </summary>
        /// <returns>Returns log file path</returns>
        public static string GetProfileLogPath()
        {
            // On failure the exception is logged to the error log and an empty string is returned.
            try
            {
                return HeatApplicationFolder.Value() + @"Logs\ProfileEventLogs.txt";
            }
            catch (Exception exception)
            {               
                LogWriterHelper.WriteLog(GetErrorLogPath(), exception);
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets log file path where we can maintain logs for unhandled exceptions
        /// </summary>
        /// <returns>Returns log file path</returns>
        public static string GetErrorLogPath()
        {
            // Does not log its own failure, because logging needs this very path. It returns an
            // empty string instead.
            try
            {
                return HeatApplicationFolder.Value() + @"Logs\ErrorLog.txt";
            }
            catch (Exception)
            {             
                return string.Empty;
            }
        }

        #endregion
    }
}
