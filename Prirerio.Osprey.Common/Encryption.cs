/*
 * Generates salts, hashes salted passwords with SHA1, and encrypts or decrypts strings with DES or
 * TripleDES. Encrypt and Decrypt use the same static key and IV arrays for a given method, so text
 * must be decrypted with the method that encrypted it. Encrypted output is Base64 text. Both
 * methods throw on null input, return an empty string unchanged, and return null when the
 * transformation fails.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Web.Security;

namespace Prirerio.Osprey.Common
{
    public class Encryption
    {
        private static byte[] _KEY_64 = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
        private static byte[] _IV_64 = new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 };

        private static byte[] _KEY_192 = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 };
        private static byte[] _IV_192 = new byte[] { 24, 23, 22, 21, 20, 19, 18, 17, 16, 15, 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 };

        /// <summary>
        /// Returns size random bytes as Base64, which is 4 × ceil(size/3) characters long: size 16
        /// gives 24 characters. Size 0 gives an empty string, and a negative size throws when the
        /// array is created.
        /// </summary>
        public static string CreateSalt(int size)
        {
            //Generate a cryptographic random number using the cryptographic
            //service provider
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            byte[] buff = new byte[size];
            rng.GetBytes(buff);
            //Return a Base64 string representation of the random number
            return Convert.ToBase64String(buff);
        }
        /// <summary>
        /// The salt is appended to the password before hashing, so the same salt string must be
        /// kept and passed again to reproduce the hash. The result is the SHA1 digest as a
        /// 40-character hex string.
        /// </summary>
        public static string CreatePasswordHash(string pwd, string salt)
        {
            //create the hash value
            string password = pwd + salt;
            //create the hash
            string hashedPWD = FormsAuthentication.HashPasswordForStoringInConfigFile(password, "SHA1");
            return hashedPWD;
        }

        public static string Encrypt(string s, EncryptionMethod encryptionMethod)
        {
            // Null is rejected before the try, so it surfaces as an exception, unlike failures
            // inside the try, which give null.
            if (s == null) throw new ArgumentNullException("s");

            String retVal = s;

            if (s != String.Empty)
            {
                try
                {
                    MemoryStream ms = new MemoryStream();
                    CryptoStream cs = null;
                    // Any EncryptionMethod value other than these two leaves cs null. The
                    // StreamWriter constructor then throws inside the try, and the result is null.
                    switch (encryptionMethod)
                    {
                        case EncryptionMethod.DES:
                            cs = new CryptoStream(ms, new DESCryptoServiceProvider().CreateEncryptor(_KEY_64, _IV_64), CryptoStreamMode.Write);
                            break;
                        case EncryptionMethod.TripleDES:
                            cs = new CryptoStream(ms, new TripleDESCryptoServiceProvider().CreateEncryptor(_KEY_192, _IV_192), CryptoStreamMode.Write);
                            break;
                    }

                    StreamWriter sw = new StreamWriter(cs);
                    sw.Write(s);
                    // The writer must be flushed first: FlushFinalBlock pads and writes the last
                    // block, and text still buffered in the writer after that could not be
                    // encrypted.
                    sw.Flush();
                    cs.FlushFinalBlock();
                    ms.Flush();

                    // GetBuffer returns the whole internal array, which can be longer than the
                    // data. Passing ms.Length limits the Base64 output to the bytes actually
                    // written.
                    retVal = System.Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);

                    sw.Close();
                    cs.Close();
                    ms.Close();
                }
                catch
                {
                    // A failure gives null, never the plain text as if it were encrypted.
                    retVal = null;
                }
            }

            return retVal;
        }

        public static string Decrypt(string s, EncryptionMethod encryptionMethod)
        {
            if (s == null) throw new ArgumentNullException("s");

            String retVal = s;

            if (s != String.Empty)
            {
                try
                {
                    // Input that is not valid Base64 throws FormatException here, and the catch
                    // turns it into null.
                    byte[] byt = System.Convert.FromBase64String(s);
                    MemoryStream ms = new MemoryStream(byt);

                    CryptoStream cs = null;
                    switch (encryptionMethod)
                    {
                        case EncryptionMethod.DES:
                            cs = new CryptoStream(ms, new DESCryptoServiceProvider().CreateDecryptor(_KEY_64, _IV_64), CryptoStreamMode.Read);
                            break;
                        case EncryptionMethod.TripleDES:
                            cs = new CryptoStream(ms, new TripleDESCryptoServiceProvider().CreateDecryptor(_KEY_192, _IV_192), CryptoStreamMode.Read);
                            break;
                    }

                    StreamReader sr = new StreamReader(cs);

                    // Decryption happens as ReadToEnd pulls bytes through the CryptoStream. A
                    // final block that fails padding removal throws here and also yields null.
                    retVal = sr.ReadToEnd();

                    ms.Close();
                    cs.Close();
                    sr.Close();

                }
                catch { retVal = null; }
            }

            return retVal;
        }
    }
}
