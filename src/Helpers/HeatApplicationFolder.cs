/*
 * Builds the application's data folder from the common application data folder and the
 * HeatApplicationFolder app setting, creating it when missing.
 */
using System;
using System.Configuration;
using System.IO;

namespace WelneLia.Helpers
{
    public static class HeatApplicationFolder
    {
        public static string Value()
        {
            var value = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationManager.AppSettings["HeatApplicationFolder"].ToString());
            if (!Directory.Exists(value))
            {
                Directory.CreateDirectory(value);
            }
            // The trailing backslash lets callers append names such as "Logs\ErrorLog.txt"
            // directly.
            return (value + "\\");
        }
    }
}
