using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using WelneLia.Helpers;
using Xunit;

namespace WelneLia.Tests
{
    /// <summary>
    /// Test Connection against servers on loopback: test.sh starts the FTP and SFTP servers,
    /// makes the HTTPS port's certificate and names the ports and the user in the environment;
    /// the HTTPS server is an HttpListener here.
    /// </summary>
    public class FileConnectorTests
    {
        static string Env(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value))
                throw new InvalidOperationException(name + " is not set: run the tests with ./test.sh, which starts the servers.");
            return value;
        }

        static FileConnector Connector(string server, int port, string directory, string password = null)
        {
            return new FileConnector { FTPUrl = server, PortNo = (short)port, UploadDirectory = directory, userName = Env("WELNELIA_TEST_USER"), password = password ?? Env("WELNELIA_TEST_PASSWORD") };
        }

        [Fact]
        public void FtpSucceedsWithGoodInput()
        {
            Assert.Equal("Success", Connector("ftp://localhost", int.Parse(Env("WELNELIA_FTP_PORT")), "upload").CheckFTPConnection()[1]);
        }

        [Fact]
        public void FtpFailsWithAWrongPassword()
        {
            string[] result = Connector("ftp://localhost", int.Parse(Env("WELNELIA_FTP_PORT")), "upload", "wrong").CheckFTPConnection();

            Assert.Equal("Failed", result[1]);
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
            Assert.Contains("No such file", result[0]);
        }

        [Fact]
        public void HttpsSucceedsWithGoodInput()
        {
            using (var server = new WebServer())
            {
                Assert.Equal("Success", Connector("127.0.0.1", server.Port, "files").CheckHTTPSConnection()[1]);
            }
        }

        [Fact]
        public void HttpsFailsWithAWrongPassword()
        {
            using (var server = new WebServer())
            {
                string[] result = Connector("127.0.0.1", server.Port, "files", "wrong").CheckHTTPSConnection();

                Assert.Equal("Failed", result[1]);
                Assert.Contains("401", result[0]);
            }
        }

        [Fact]
        public void NetworkShareSucceedsForAFolderItReaches()
        {
            Assert.Equal("Success", new FileConnector { FTPUrl = Path.GetTempPath() }.checkNetworkShareConnection()[1]);
        }

        [Fact]
        public void NetworkShareFailsForAMissingFolder()
        {
            Assert.Equal("Failed", new FileConnector { FTPUrl = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) }.checkNetworkShareConnection()[1]);
        }

        /// <summary>
        /// Answers under /files for the test user with basic authentication; while it runs, this
        /// process trusts the certificate that test.sh made for its port.
        /// </summary>
        sealed class WebServer : IDisposable
        {
            readonly HttpListener listener = new HttpListener { AuthenticationSchemes = AuthenticationSchemes.Basic };

            public WebServer()
            {
                Port = int.Parse(Env("WELNELIA_HTTPS_PORT"));
                var certificate = new X509Certificate2(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener", Port + ".cer"));
                ServicePointManager.ServerCertificateValidationCallback = (sender, presented, chain, errors) => presented.GetCertHashString() == certificate.GetCertHashString();
                listener.Prefixes.Add("https://127.0.0.1:" + Port + "/");
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public int Port { get; private set; }

            void Serve()
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        var identity = (HttpListenerBasicIdentity)context.User.Identity;
                        bool allowed = identity.Name == Env("WELNELIA_TEST_USER") && identity.Password == Env("WELNELIA_TEST_PASSWORD");
                        context.Response.StatusCode = !allowed ? 401 : context.Request.Url.AbsolutePath.StartsWith("/files") ? 200 : 404;
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException)
                {
                }
            }

            public void Dispose()
            {
                listener.Close();
                ServicePointManager.ServerCertificateValidationCallback = null;
            }
        }
    }
}
