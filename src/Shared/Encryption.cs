/*
 * Encrypts and decrypts strings with RijndaelManaged using the Key and IV fixed in this class:
 * EncryptString turns text into UTF-8, encrypts it and returns Base64, and DecryptString undoes
 * those steps in reverse. BrandingResourceResolver relies on DecryptString to read Branding.xml,
 * so changing Key or IV makes files encrypted earlier unreadable.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Shared
{
    public static class Encryption
    {
        private static readonly byte[] IV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static readonly byte[] Key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public static string EncryptString(string value)
        {
            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndaelManaged.CreateEncryptor(Key, IV), CryptoStreamMode.Write))
                    {
                        using (StreamWriter streamWriter = new StreamWriter(cryptoStream, Encoding.UTF8))
                        {
                            streamWriter.Write(value);
                        }
                    }
                    // ToArray runs only after the inner usings have disposed the writer and the
                    // CryptoStream, which writes the final padded block; reading the stream
                    // earlier would lose it.
                    return Convert.ToBase64String(memoryStream.ToArray());
                }
            }
        }

        public static string DecryptString(string value)
        {
            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                // Text that is not Base64 throws FormatException; data encrypted with another key
                // or IV normally fails with CryptographicException when the padding is removed.
                using (Stream base64In = new MemoryStream(Convert.FromBase64String(value)))
                {
                    using (Stream dencryptedStream = new CryptoStream(base64In, rijndaelManaged.CreateDecryptor(Key, IV), CryptoStreamMode.Read))
                    {
                        using (StreamReader streamReader = new StreamReader(dencryptedStream, Encoding.UTF8))
                        {
                            // StreamWriter with Encoding.UTF8 writes a byte-order mark before the
                            // text, and StreamReader consumes it here, so it does not appear in
                            // the result.
                            return streamReader.ReadToEnd();
                        }
                    }
                }
            }
        }
    }
}
