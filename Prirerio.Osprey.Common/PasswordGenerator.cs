/*
 * Builds random passwords by drawing one cryptographic random byte per character and mapping it
 * onto a fixed 60-character alphabet that leaves out lower-case l and upper-case I.
 */
using System;
using System.Security.Cryptography;

namespace Prirerio.Osprey.Common
{   
    
    public class PasswordGenerator
    {
        private const string _allowedChars = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNOPQRSTUVWXYZ0123456789";
        
        private PasswordGenerator() {}

        public static string GeneratePassword(int PasswordLength)
        {
            Byte[] randomBytes = new Byte[PasswordLength];

            using (RNGCryptoServiceProvider rand = new RNGCryptoServiceProvider())
            {
                rand.GetBytes(randomBytes);
            }

            char[] chars = new char[PasswordLength];

            int allowedCharCount = _allowedChars.Length;

            for (int i = 0; i < PasswordLength; i++)
            {
                // The byte is taken modulo 60 to pick a character; for example, byte 200 gives 200
                // % 60 = 20, which is v.
                chars[i] = _allowedChars[((int) randomBytes[i]) % allowedCharCount];
            }
            return new string(chars);
        }

    }
}
