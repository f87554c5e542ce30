/*
 * Keeps two JSON settings files under the application folder: Config\RFL\setting.txt for
 * RemoteFileListnerSetting and Config\ServiceSettings.txt for HEATCredentials. A third, hidden
 * JSON file inside a given folder holds a HiddenFTPList. Writes serialize the whole object,
 * overwrite the file, then call LogWriterHelper.GrantPermissions on it. Reads test the text's
 * shape before deserializing and fall back to a new object when the test fails. The folders are
 * created on demand each time a file name is built.
 */
namespace WelneLia.Helpers
{
    using System.IO;

    public class ConfigData
    {
        /// <summary>
        /// Read once per instance. It ends in a backslash, which the format strings below depend
        /// on.
        /// </summary>
        string currentPath = HeatApplicationFolder.Value();

        /// <summary>
        /// A missing file is first written from default settings, so the first call always leaves
        /// setting.txt on disk.
        /// </summary>
        public RemoteFileListnerSetting getConfig()
        {
            string listnerconstring = GetSettingFileName();
            string command = "{}";

            if (File.Exists(listnerconstring))
            {
                // Polls every 300 ms until LogWriterHelper reports the file is no longer locked.
                while (LogWriterHelper.IsFileLocked(listnerconstring))
                {
                    System.Threading.Thread.Sleep(300);
                }
                command = File.ReadAllText(listnerconstring);
            }
            else
            {
                var config = new RemoteFileListnerSetting();
                command = SetSettingFileContent(config);
            }

            RemoteFileListnerSetting obj = new RemoteFileListnerSetting();
            // Text that fails the shape test, such as "{}", yields default settings rather than an
            // error.
            if (IsProfileJson(command))
            {
                obj = (RemoteFileListnerSetting)new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize(command, typeof(RemoteFileListnerSetting));
            }
            else
            {
                obj = new RemoteFileListnerSetting();
            }
            return obj;
        }

        public static bool IsProfileJson(string input)
        {
            input = input.Trim();
            // && binds tighter than ||, so this accepts braced or bracketed text that contains
            // "Profile", "FTP" and a colon anywhere.
            return input.StartsWith("{") && input.EndsWith("}") && input.Contains("Profile") && input.Contains("FTP") && input.Contains(":") || input.StartsWith("[") && input.EndsWith("]") && input.Contains("Profile") && input.Contains("FTP") && input.Contains(":");
        }
        public bool SetConfig(RemoteFileListnerSetting ConfigDts)
        {
            SetSettingFileContent(ConfigDts);
            // Always returns true; a failing write throws instead of returning false.
            return true;
        }
        private string SetSettingFileContent(RemoteFileListnerSetting ConfigDts)
        {
            // StreamWriter replaces any existing content, and the file is closed before
            // permissions are granted on it.
            StreamWriter file = new StreamWriter(this.GetSettingFileName());
            var setting = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(ConfigDts);
            file.WriteLine(setting);
            file.Close();
            LogWriterHelper.GrantPermissions(GetSettingFileName());
            return setting;
        }


        public bool SetServiceSetting(HEATCredentials ConfigDts)
        {
            StreamWriter file = new StreamWriter(this.GetServiceSettingFileName());
            var setting = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(ConfigDts);
            file.WriteLine(setting);
            file.Close();
            LogWriterHelper.GrantPermissions(GetServiceSettingFileName());
            return true;
        }

        private string GetSettingFileName()
        {
            if (!Directory.Exists(System.IO.Path.Combine(currentPath, "Config\\RFL")))
            {
                Directory.CreateDirectory(System.IO.Path.Combine(currentPath, "Config\\RFL"));
            }
            // With currentPath "C:\ProgramData\App\", this gives
            // "C:\ProgramData\App\Config\RFL\setting.txt".
            return string.Format("{0}Config\\RFL\\{1}.txt", currentPath, "setting");
        }

        private string GetServiceSettingFileName()
        {
            if (!Directory.Exists(System.IO.Path.Combine(currentPath, "Config")))
            {
                Directory.CreateDirectory(System.IO.Path.Combine(currentPath, "Config"));
            }
            return string.Format("{0}Config\\{1}.txt", currentPath, "ServiceSettings");
        }

        public HiddenFTPList GetRFLFileLog(string FoldrPath)
        {
            // If the RFLTempFileName app setting is missing, ToString throws here.
            if (File.Exists(FoldrPath + "\\" + System.Configuration.ConfigurationManager.AppSettings["RFLTempFileName"].ToString()))
            {
                FileInfo f = new FileInfo(FoldrPath + "\\" + System.Configuration.ConfigurationManager.AppSettings["RFLTempFileName"].ToString());
                // The Hidden flag is cleared for the read and set again afterwards.
                f.Attributes = f.Attributes & ~FileAttributes.Hidden;
                var JSONObj = "{}";
                JSONObj = File.ReadAllText(FoldrPath + "\\" + System.Configuration.ConfigurationManager.AppSettings["RFLTempFileName"].ToString());
                HiddenFTPList returnValues;
                if (IsRFLFileJson(JSONObj))
                {
                    returnValues = (HiddenFTPList)new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize(JSONObj, typeof(HiddenFTPList));
                }
                else
                {
                    // Used when the text lacks FileDetails or the enclosing braces or brackets,
                    // e.g. "{}".
                    returnValues = new HiddenFTPList();
                }

                f.Attributes = f.Attributes | FileAttributes.Hidden;               
                return returnValues;
            }
            else
            {
                HiddenFTPList returnValues = new HiddenFTPList();
                return returnValues;
            }
        }

        public string SetRFLFileLog(HiddenFTPList ConfigDts, string FoldrPath)
        {
            FileInfo f = new FileInfo(FoldrPath + "\\" + System.Configuration.ConfigurationManager.AppSettings["RFLTempFileName"].ToString());
            if (f.Exists)
            {
                // StreamWriter creates the file anew, and creating over a hidden file throws
                // UnauthorizedAccessException, so the flag must be cleared first.
                f.Attributes = f.Attributes & ~FileAttributes.Hidden;
            }

            StreamWriter file = new StreamWriter(FoldrPath + "\\" + System.Configuration.ConfigurationManager.AppSettings["RFLTempFileName"].ToString());
            var setting = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(ConfigDts);
           
            file.WriteLine(setting);
            file.Close();            
            LogWriterHelper.GrantPermissions(FoldrPath + "\\" + System.Configuration.ConfigurationManager.AppSettings["RFLTempFileName"].ToString());
            f = new FileInfo(FoldrPath + "\\" + System.Configuration.ConfigurationManager.AppSettings["RFLTempFileName"].ToString());
            f.Attributes = f.Attributes | FileAttributes.Hidden;
            return setting;
        }

        public static bool IsRFLFileJson(string input)
        {
            input = input.Trim();
            // Passes braced or bracketed text containing "FileDetails", e.g. {"FileDetails":[]}.
            return input.StartsWith("{") && input.EndsWith("}") && input.Contains("FileDetails") || input.StartsWith("[") && input.EndsWith("]") && input.Contains("FileDetails");
        }
    }
}
