/*
 * Checks that FileHelper writes an LDAP profile and reads it back, and how ExportLDAP handles a
 * profile that does not exist. A profile is saved under its settingName and read back by that name
 * plus ".txt" from Config\LDAP under the application folder. The GUID suffixes keep one run from
 * reading another run's files.
 */
using System;
using System.IO;
using WelneLia.Helpers;
using Xunit;

namespace WelneLia.Tests
{
    public class LdapProfileTests
    {
        /// <summary>
        /// The profile has one field mapping and one selected role, and its password is encrypted
        /// the way saved profiles hold it.
        /// </summary>
        static Rootobject Profile(string name)
        {
            return new Rootobject
            {
                settingName = name,
                server = "dc01.example.com",
                baseDn = "DC=example,DC=com",
                userName = "reader",
                password = HEATCryptography.EncryptData("pw"),
                startNode = "OU=Staff,DC=example,DC=com;",
                pageNo = "3",
                mappingFields = new[] { new Mappingfield { gridObjectField = "LoginID", gridDirectoryField = "samaccountname" } },
                roles = new[] { new Role { Name = "SelfService", DisplayName = "Self Service", IsRoleSelected = true } }
            };
        }

        static string Log(string path)
        {
            // With no log written yet, this returns empty text so the Contains check fails cleanly
            // instead of throwing.
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        [Fact]
        public void AProfileIsWrittenAndReadBack()
        {
            string name = "Sync" + Guid.NewGuid().ToString("N");
            new FileHelper().writeConfig(Profile(name));

            Rootobject read = new FileHelper().getConfig(name + ".txt");

            Assert.Equal("DC=example,DC=com", read.baseDn);
            Assert.Equal("pw", HEATCryptography.DecryptData(read.password));
            Assert.Equal("samaccountname", Assert.Single(read.mappingFields).gridDirectoryField);
            Assert.True(Assert.Single(read.roles).IsRoleSelected);
        }

        [Fact]
        public void AFileThatIsNotAProfileReadsAsNull()
        {
            string name = "Broken" + Guid.NewGuid().ToString("N") + ".txt";
            // The folder is created here because this test may run before any profile has been
            // written.
            Directory.CreateDirectory(HeatApplicationFolder.Value() + "Config\\LDAP");
            // An unterminated JSON array cannot be parsed, so getConfig is expected to return
            // null.
            File.WriteAllText(HeatApplicationFolder.Value() + "Config\\LDAP\\" + name, "[not json");

            Assert.Null(new FileHelper().getConfig(name));
        }

        [Fact]
        public void ExportingAMissingProfileFailsLogsItAndWritesNothing()
        {
            string name = "Missing" + Guid.NewGuid().ToString("N");

            int result = new ExportLDAP().ExportToCSV(name);

            // A result of 0 means the export failed.
            Assert.Equal(0, result);
            Assert.Contains("Profile " + name + " was not found.", Log(Logging.GetErrorLogPath()));
            // This passes when there is no Data folder at all or no file in it that starts with
            // the profile name.
            Assert.False(Directory.Exists(HeatApplicationFolder.Value() + "Data") && Directory.GetFiles(HeatApplicationFolder.Value() + "Data", name + "*").Length > 0);
        }
    }
}
