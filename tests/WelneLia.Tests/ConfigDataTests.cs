/*
 * Checks that ConfigData saves and reads back four things as files under the application folder:
 * the remote file listener profiles and connections, the sign-in credentials, and each watched
 * folder's file log. It also checks that a settings file holding the wrong shape reads back as
 * empty. Each test writes through one ConfigData and reads through a new one, so the assertions
 * see what reached disk rather than what an object still holds. Passwords go through
 * HEATCryptography before saving and are decrypted only inside the assertions. Parallel runs are
 * turned off, so tests that share the settings file and the static Settings never overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;
using WelneLia.Helpers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelneLia.Tests
{
    public class ConfigDataTests
    {
        /// <summary>
        /// The path is built by plain concatenation, so the folder value must already end in a
        /// separator for the file to land inside it.
        /// </summary>
        static string SettingFile
        {
            get { return HeatApplicationFolder.Value() + "Config\\RFL\\setting.txt"; }
        }

        [Fact]
        public void RflProfilesAndConnectionsAreSavedAndReadBack()
        {
            // The profile's FTP value "Files" matches the connection's Name, which is how a
            // profile refers to its connection.
            var setting = new RemoteFileListnerSetting
            {
                Profile = new List<ProfileList> { new ProfileList { Name = "Payroll", FTP = "Files", FilePath = "/tmp", FileTypes = "CSV,TXT", IsActive = "1", FileDelArch = "DF", IntegrationNameCreate = "Employee Import" } },
                FTP = new List<FTPList> { new FTPList { Name = "Files", ConnType = "22", Port = "2222", Server = "files.example.com", Username = "u", Password = HEATCryptography.EncryptData("p") } }
            };

            // A second ConfigData does the read, so what comes back has been through the file.
            new ConfigData().SetConfig(setting);
            RemoteFileListnerSetting read = new ConfigData().getConfig();

            // Assert.Single fails if anything from an earlier run is still in the file, so
            // SetConfig must replace the stored lists rather than add to them.
            Assert.Equal("Files", Assert.Single(read.Profile).FTP);
            Assert.Equal("CSV,TXT", read.Profile[0].FileTypes);
            Assert.Equal("1", read.Profile[0].IsActive);
            Assert.Equal("2222", Assert.Single(read.FTP).Port);
            Assert.Equal("p", HEATCryptography.DecryptData(read.FTP[0].Password));
        }

        [Fact]
        public void ContentThatIsNotSettingsReadsAsEmpty()
        {
            // This read comes first because the test relies on it to put the Config\RFL folder in
            // place; File.WriteAllText does not create directories.
            new ConfigData().getConfig();
            // The JSON object has none of the setting's members, so deserializing it leaves both
            // lists unset.
            File.WriteAllText(SettingFile, "{\"Name\":\"not the settings\"}");

            RemoteFileListnerSetting read = new ConfigData().getConfig();

            // An unusable file is expected to give an object with null lists, not an exception and
            // not empty lists.
            Assert.Null(read.Profile);
            Assert.Null(read.FTP);
        }

        [Fact]
        public void SignInCredentialsAreSavedWithTheirPasswordEncoded()
        {
            var credentials = new HEATCredentials { HeatUrl = "https://desk.example.com/ServiceAPI", HeatUserName = "admin", HeatPassword = HEATCryptography.EncryptData("s3cret"), HeatTenantID = "desk.example.com" };

            Assert.True(new ConfigData().SetServiceSetting(credentials));

            string text = File.ReadAllText(HeatApplicationFolder.Value() + "Config\\ServiceSettings.txt");
            var saved = new JavaScriptSerializer().Deserialize<HEATCredentials>(text);
            // The stored text must not contain the plain password anywhere, only its encrypted
            // form.
            Assert.DoesNotContain("s3cret", text);
            Assert.Equal("s3cret", HEATCryptography.DecryptData(saved.HeatPassword));
            Assert.Equal("desk.example.com", saved.HeatTenantID);
        }

        [Fact]
        public void AFoldersFileLogIsWrittenAndReadBack()
        {
            // The "N" format gives 32 hex digits with no hyphens, so every run gets a folder no
            // earlier log could have used.
            string folder = Directory.CreateDirectory(HeatApplicationFolder.Value() + "Watched" + Guid.NewGuid().ToString("N")).FullName;
            var log = new HiddenFTPList { FileDetails = new List<FileDetails> { new FileDetails { FTPName = "Files", FileName = "a.csv", ModifiedDate = "2026-12-01 10:00", Size = "120" } } };

            new ConfigData().SetRFLFileLog(log, folder);
            HiddenFTPList read = new ConfigData().GetRFLFileLog(folder);

            FileDetails details = Assert.Single(read.FileDetails);
            Assert.Equal("a.csv", details.FileName);
            Assert.Equal("120", details.Size);
            // A folder with no log gives an object with null FileDetails rather than null or an
            // exception.
            Assert.Null(new ConfigData().GetRFLFileLog(Path.Combine(folder, "missing")).FileDetails);
        }
    }
}
