/*
 * Describes a list of files, each tagged with an FTP name, with the size and modified date kept as
 * text.
 */
using System.Collections.Generic;

namespace WelneLia.Helpers
{
    public class HiddenFTPList
    {
        public List<FileDetails> FileDetails { get; set; }
    }
    public class FileDetails
    {
        public string FTPName { get; set; }
        public string FileName { get; set; }
        public string ModifiedDate { get; set; }
        public string Size { get; set; }
    }

}
