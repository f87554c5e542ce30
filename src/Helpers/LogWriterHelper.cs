/*
 * Appends time-stamped message and exception entries to text log files, moving a file aside once
 * it grows past the LogFileSize setting. WriteLog formats the entry and hands it to WriteToFile.
 * WriteToFile rotates the file if needed and waits while IsFileLocked reports it busy. It then
 * either creates the file and calls GrantPermissions, or appends to it. WriteToFile and WriteLog
 * swallow any failure, so a lost entry goes unreported.
 */
using System;
using System.Configuration;
using System.IO;

namespace WelneLia.Helpers
{
    /// <summary>
    /// This class will create log files
    /// </summary>
    internal static class LogWriterHelper
    {

        public static void WriteToFile(string path, string message)
        {
            try
            {
                //to archive previous file and create a new log file if the log file size is greater than specified
                FileInfo file = new FileInfo(path);
                // LogFileSize is in megabytes: with "5" and a 5.2 MB error.txt, the file becomes
                // error_<stamp>.txt and the branch below starts a new one. A missing setting
                // converts to 0, so any non-empty log is moved aside.
                if (file.Exists && file.Length / (1024.0 * 1024.0) > Convert.ToDouble(ConfigurationManager.AppSettings["LogFileSize"]))
                {
                    // Waits without limit, in 300 ms steps, until no other process blocks writing.
                    while (IsFileLocked(path))
                    {
                        System.Threading.Thread.Sleep(300);   // wait while the file is being opened by another process.
                    }
                    File.Move(path, path.Replace(".txt", "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt"));

                }
                // New files, including one just left empty by rotation, get GrantPermissions;
                // appends do not.
                if (!File.Exists(path))
                {
                    var appFolder = HeatApplicationFolder.Value();
                    // The Logs folder is created under the application folder before the file is
                    // created.
                    if (!Directory.Exists(Path.Combine(appFolder, "Logs")))
                    {
                        Directory.CreateDirectory(Path.Combine(appFolder, "Logs"));
                    }
                    using (StreamWriter sw = File.CreateText(path))
                    {
                        // WriteLine after the added NewLine leaves a blank line after each entry.
                        sw.WriteLine(message + Environment.NewLine);
                    }
                    GrantPermissions(path);
                }
                else
                {
                    while (IsFileLocked(path))
                    {
                        System.Threading.Thread.Sleep(300);   // wait while the file is being opened by another process.
                    }
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(message + Environment.NewLine);
                    }
                }
            }
            catch
            {
                //nothing to be done
            }
        }

        public static void WriteLog(string path, string message)
        {
            try
            {
                // Entry layout: message line, date line, then a dashed divider.
                string logData = "Message :" + message + Environment.NewLine + "Date :" + DateTime.Now.ToString() + System.Environment.NewLine + "-----------------------------------------------------------------------------";
                WriteToFile(path, logData);
            }
            catch
            {
                // nothing to be done
            }
        }

        /// <summary>
        /// Description of Exception
        /// </summary>
        /// <param name="path">Path of the log file</param>
        /// <param name="ex">Exception</param>
        public static void WriteLog(string path, Exception ex)
        {
            // A null ex throws inside this try, so nothing is written.
            try
            {
                string logData = "Message :" + ex.Message + "<br/>" + System.Environment.NewLine + "StackTrace :" + ex.StackTrace + Environment.NewLine + "Date :" + DateTime.Now.ToString() + System.Environment.NewLine + "-----------------------------------------------------------------------------";
                WriteToFile(path, logData);
            }
            catch
            {
                // nothing to be done
            }
        }

        /// <summary>
        /// True while another process holds the file in a way that stops an append. The file is
        /// opened with the access and sharing that File.AppendText uses, so a reader that lets
        /// others write, such as a log viewer, does not count as a lock.
        /// </summary>
        public static bool IsFileLocked(string filename)
        {
            bool Locked = false;
            // The two not-found catches must come before IOException because both derive from it.
            // Other exceptions, such as UnauthorizedAccessException, reach the caller, where
            // WriteToFile drops the entry.
            try
            {
                // OpenOrCreate creates a missing file here rather than reporting it; the stream is
                // closed at once.
                FileStream fs = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Write,
                    FileShare.Read);
                fs.Close();
            }
            catch (DirectoryNotFoundException)
            {
                Locked = false;
            }
            catch (FileNotFoundException)
            {
                Locked = false;
            }
            catch (IOException)
            {
                Locked = true;
            }
            return Locked;
        }


        /// <summary>
        /// Adds an Allow rule for the Everyone account, with read, write, append, delete and
        /// permission-change rights, to the file's ACL; failures go to the error log.
        /// </summary>
        public static void GrantPermissions(string filePath)
        {
            try
            {
                System.Security.AccessControl.FileSecurity fSecurity = System.IO.File.GetAccessControl(filePath);
                fSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                                                                         "Everyone",
                                                                         System.Security.AccessControl.FileSystemRights.ReadData
                                                                         | System.Security.AccessControl.FileSystemRights.WriteData
                                                                         | System.Security.AccessControl.FileSystemRights.AppendData
                                                                         | System.Security.AccessControl.FileSystemRights.ReadExtendedAttributes
                                                                         | System.Security.AccessControl.FileSystemRights.WriteExtendedAttributes
                                                                         | System.Security.AccessControl.FileSystemRights.ExecuteFile
                                                                         | System.Security.AccessControl.FileSystemRights.ReadAttributes
                                                                         | System.Security.AccessControl.FileSystemRights.WriteAttributes
                                                                         | System.Security.AccessControl.FileSystemRights.Delete
                                                                         | System.Security.AccessControl.FileSystemRights.ReadPermissions
                                                                         | System.Security.AccessControl.FileSystemRights.ChangePermissions,
                                                                         System.Security.AccessControl.AccessControlType.Allow
                                                                         ));
                System.IO.File.SetAccessControl(filePath, fSecurity);
            }
            catch(Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }

        }

    }
}
