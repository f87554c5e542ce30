/*
 * Tests one connection to a file store over FTP, SFTP, HTTPS or a network folder, using the
 * properties set before the call. Each check passes its connect step to Check, which turns the
 * result or the exception into the two-item answer. The FTP and HTTPS checks take their whole
 * address from ServerUri, the SFTP check takes only its host from it, and the network-folder check
 * reads FTPUrl as a path.
 */
namespace WelneLia.Helpers
{
    using System;
    using System.IO;
    using System.Net;
    using Renci.SshNet;

    /// <summary>
    /// Tests a file transfer connection. Each check returns two items: the detail (the server's
    /// answer or the error) and "Success" or "Failed".
    /// </summary>
    public class FileConnector
    {
        /// <summary>
        /// Holds a host or a URL with a scheme; for the network-folder check it holds a folder path
        /// instead.
        /// </summary>
        public string FTPUrl { get; set; }
        public string userName { get; set; }
        public string password { get; set; }
        public int PortNo { get; set; }
        public string UploadDirectory { get; set; }

        public string[] CheckFTPConnection()
        {
            return Check(() =>
            {
                // Listing the directory makes the server check both the login and the path, and a
                // refusal surfaces as a WebException from GetResponse.
                var request = (FtpWebRequest)WebRequest.Create(ServerUri("ftp"));
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                request.Credentials = new NetworkCredential(userName, password);
                using (var response = (FtpWebResponse)request.GetResponse())
                {
                    return response.StatusDescription;
                }
            });
        }

        public string[] CheckSFTPConnection()
        {
            return Check(() =>
            {
                // The port comes from PortNo rather than the URI, and the directory is entered
                // only after connecting.
                using (var client = new SftpClient(ServerUri("sftp").Host, PortNo, userName, password))
                {
                    client.Connect();
                    client.ChangeDirectory(string.IsNullOrEmpty(UploadDirectory) ? "." : UploadDirectory);
                    return client.WorkingDirectory;
                }
            });
        }

        public string[] CheckHTTPSConnection()
        {
            return Check(() =>
            {
                var request = (HttpWebRequest)WebRequest.Create(ServerUri("https"));
                request.Credentials = new NetworkCredential(userName, password);
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusDescription;
                }
            });
        }

        public string[] checkNetworkShareConnection()
        {
            return Check(() =>
            {
                if (!Directory.Exists(FTPUrl))
                {
                    throw new DirectoryNotFoundException("The folder " + FTPUrl + " cannot be reached.");
                }
                return FTPUrl;
            });
        }

        /// <summary>
        /// The server with the port and directory; a server typed without a scheme gets the
        /// given one.
        /// </summary>
        private Uri ServerUri(string scheme)
        {
            var builder = new UriBuilder(FTPUrl.Contains("://") ? FTPUrl : scheme + "://" + FTPUrl);
            builder.Port = PortNo;
            builder.Path = UploadDirectory;
            return builder.Uri;
        }

        private static string[] Check(Func<string> connect)
        {
            try
            {
                return new[] { connect(), "Success" };
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
                return new[] { ex.Message, "Failed" };
            }
        }
    }
}
