/*
 * Shapes a settings document made of profiles and FTP connections. A profile points to a
 * connection through its FTP string and can be flagged as LDAP. Several options are kept as
 * strings, including the active flag and the delete-or-archive choice, so readers must interpret
 * them.
 */
using System.Collections.Generic;

namespace WelneLia.Helpers
{
    public class RemoteFileListnerSetting
    {
        /// <summary>
        /// Profiles and connections are separate lists, linked only by string values.
        /// </summary>
        public List<ProfileList> Profile { get; set; }
        public List<FTPList> FTP { get; set; }
    }
    public class ProfileList
    {
        public string Name { get; set; }
        public string FTP { get; set; }
        public string FilePath { get; set; }
        public bool IsLDAP { get; set; }
        public string FileTypes { get; set; }
        public string IsActive { get; set; }
        public string FileDelArch { get; set; }
        public string FileDelArchPath { get; set; }
        public string IntegrationNameCreate { get; set; }
        public string IntegrationNameDelete { get; set; }
        
    }
    /// <summary>
    /// One connection. Port and ConnType are text, so they must be converted before use.
    /// </summary>
    public class FTPList
    {
        public string ConnType { get; set; }
        public string Port { get; set; }
        public string Name { get; set; }
        public string Server { get; set; }
        public string UploadDirectory { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
