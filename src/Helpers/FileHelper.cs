namespace WelneLia.Helpers
{
    using System;
    using System.IO;
    using System.Web.Script.Serialization;

    /// <summary>
    /// Reads and writes the LDAP sync profiles kept in Config\LDAP under the application folder,
    /// in the JSON form that ExportLDAP reads and updates.
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// Returns null when the file is missing or is not a profile.
        /// </summary>
        public Rootobject getConfig(string fileName)
        {
            try
            {
                string json = File.ReadAllText(HeatApplicationFolder.Value() + "Config\\LDAP\\" + fileName);
                return new JavaScriptSerializer().Deserialize<Rootobject>(json);
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
                return null;
            }
        }

        public void writeConfig(Rootobject config)
        {
            string folder = HeatApplicationFolder.Value() + "Config\\LDAP";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string path = string.Format("{0}\\{1}.txt", folder, config.settingName);
            File.WriteAllText(path, new JavaScriptSerializer().Serialize(config) + Environment.NewLine);
            LogWriterHelper.GrantPermissions(path);
        }
    }
}
