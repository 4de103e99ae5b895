/*
 * Small helpers: text from NUL-terminated bytes, firmware file loading and lenient version
 * parsing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Shared
{
    public static class Utils
    {
        public static string ToSerialNumber(this byte[] byteArray)
        {
            // Stops at the first zero byte: {0x41, 0x42, 0x00, 0x43} gives "AB"; an array with no
            // zero is decoded whole.
            int i = 0;
            for (; i < byteArray.Length; ++i)
            {
                if (byteArray[i] == 0)
                    break;
            }
            return Encoding.UTF8.GetString(byteArray.ToArray(), 0, i);
        }

        /// <summary>
        /// Load firmware from the file with files name "fileName"
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static byte[] LoadFimware(string fileName)
        {
            // An empty name or a zero-length file returns null; a missing file makes
            // FileInfo.Length throw FileNotFoundException.
            if (fileName == string.Empty)
                return null;
            FileInfo file = new FileInfo(fileName);
            if (file.Length > 0)
                return System.IO.File.ReadAllBytes(fileName);
            return null;
        }

        public static Version ToVersion(this string str)
        {
            var ver = new Version(0, 0, 0, 0);
            if (str != string.Empty && Version.TryParse(str, out var parsed))
            {
                ver = parsed;
            }
            return ver;
        }    
    }
}
