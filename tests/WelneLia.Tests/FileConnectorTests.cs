/*
 * Checks each FileConnector connection test (FTP, SFTP, HTTPS and a network share) against
 * loopback servers whose ports, user and password come from environment variables. Each Check
 * method returns a string array: element 1 is "Success" or "Failed", and element 0 carries the
 * message, where the failure tests look for the server's reply code or error text. xUnit builds a
 * new instance for each test, so the constructor and Dispose set and clear the process-wide
 * certificate callback around every test.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using WelneLia.Helpers;
using Xunit;

namespace WelneLia.Tests
{
    /// <summary>
    /// Test Connection against servers on loopback that test.sh starts; it names their ports, the
    /// user and the HTTPS server's self-signed certificate in the environment. While a test runs,
    /// this process trusts that one certificate.
    /// </summary>
    public class FileConnectorTests : IDisposable
    {
        public FileConnectorTests()
        {
            // The environment variable names the certificate file that is loaded.
            var certificate = new X509Certificate2(Env("WELNELIA_HTTPS_CERT"));
            // A presented certificate passes only when its hash equals the loaded one; the chain
            // and its errors are ignored.
            ServicePointManager.ServerCertificateValidationCallback = (sender, presented, chain, errors) => presented.GetCertHashString() == certificate.GetCertHashString();
        }

        public void Dispose()
        {
            // Clearing the callback puts later HTTPS calls in this process back on default
            // certificate validation.
            ServicePointManager.ServerCertificateValidationCallback = null;
        }

        static string Env(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            // A missing variable stops the test with a readable message instead of a parse or null
            // failure further on.
            if (string.IsNullOrEmpty(value))
                throw new InvalidOperationException(name + " is not set: run the tests with ./test.sh, which starts the servers.");
            return value;
        }

        static FileConnector Connector(string server, int port, string directory, string password = null)
        {
            // A null password means the one from the environment; the failure tests pass "wrong"
            // instead.
            return new FileConnector { FTPUrl = server, PortNo = port, UploadDirectory = directory, userName = Env("WELNELIA_TEST_USER"), password = password ?? Env("WELNELIA_TEST_PASSWORD") };
        }

        [Fact]
        public void FtpSucceedsWithGoodInput()
        {
            // The FTP server is given as a URL with its scheme, while SFTP and HTTPS are given as
            // a bare host.
            Assert.Equal("Success", Connector("ftp://localhost", int.Parse(Env("WELNELIA_FTP_PORT")), "upload").CheckFTPConnection()[1]);
        }

        [Fact]
        public void FtpFailsWithAWrongPassword()
        {
            string[] result = Connector("ftp://localhost", int.Parse(Env("WELNELIA_FTP_PORT")), "upload", "wrong").CheckFTPConnection();

            Assert.Equal("Failed", result[1]);
            // 530 is the FTP reply for a failed login, so the message must carry the server's
            // reply.
            Assert.Contains("530", result[0]);
        }

        [Fact]
        public void SftpSucceedsWithGoodInput()
        {
            Assert.Equal("Success", Connector("localhost", int.Parse(Env("WELNELIA_SFTP_PORT")), "upload").CheckSFTPConnection()[1]);
        }

        [Fact]
        public void SftpFailsForAMissingFolder()
        {
            string[] result = Connector("localhost", int.Parse(Env("WELNELIA_SFTP_PORT")), "missing").CheckSFTPConnection();

            Assert.Equal("Failed", result[1]);
            // The SFTP check fails on a folder that does not exist, even though the login works.
            Assert.Contains("No such file", result[0]);
        }

        [Fact]
        public void HttpsSucceedsWithGoodInput()
        {
            Assert.Equal("Success", Connector("127.0.0.1", int.Parse(Env("WELNELIA_HTTPS_PORT")), "files").CheckHTTPSConnection()[1]);
        }

        [Fact]
        public void HttpsFailsWithAWrongPassword()
        {
            string[] result = Connector("127.0.0.1", int.Parse(Env("WELNELIA_HTTPS_PORT")), "files", "wrong").CheckHTTPSConnection();

            Assert.Equal("Failed", result[1]);
            // 401 is the HTTP status for rejected credentials.
            Assert.Contains("401", result[0]);
        }

        [Fact]
        public void NetworkShareSucceedsForAFolderItReaches()
        {
            // For a network share, FTPUrl holds the folder path itself; the temp folder always
            // exists.
            Assert.Equal("Success", new FileConnector { FTPUrl = Path.GetTempPath() }.checkNetworkShareConnection()[1]);
        }

        [Fact]
        public void NetworkShareFailsForAMissingFolder()
        {
            // A new GUID under the temp folder names a folder that does not exist.
            Assert.Equal("Failed", new FileConnector { FTPUrl = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) }.checkNetworkShareConnection()[1]);
        }
    }
}
