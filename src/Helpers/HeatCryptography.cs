/*
 * Converts text to and from Base64 of its UTF-8 bytes. DecryptData reverses EncryptData, e.g.
 * "abc" becomes "YWJj" and back.
 */
namespace WelneLia.Helpers
{
    using System;
    using System.Security.Cryptography;
    using System.Text;


    public static class HEATCryptography
    {
        public static string DecryptData(string InputPW)
        {
            // Input that is not valid Base64 makes FromBase64String throw a FormatException.
            byte[] DataArray = Convert.FromBase64String(InputPW);
            string original = Encoding.UTF8.GetString(DataArray);

            return original;
        }

        public static string EncryptData(string InputPW)
        {            
            byte[] encrypted = Encoding.UTF8.GetBytes(InputPW);
            string encypctedstring = Convert.ToBase64String(encrypted);
            return encypctedstring;
        }
    }
}
