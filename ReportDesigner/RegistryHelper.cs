using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace ReportDesigner
{
    #region RegistryHelper class

    /// <summary>
    /// Provides a simple to use interface for storing settings within the system registry
    /// </summary>
    public class RegistryHelper
    {
        #region Private Variables
        private string _subKey;
        private RegistryKey _baseRegistryKey = Registry.LocalMachine;
        private string _error;
        #endregion

        #region Public Properties
        /// <summary>
        /// Base registry key that will hold all other subkeys/values ; defaults to Registry.LocalMachine
        /// </summary>
        public RegistryKey BaseRegistryKey
        {
            get { return _baseRegistryKey; }
            set { _baseRegistryKey = value; }
        }

        /// <summary>
        /// Provides the latest error message
        /// </summary>
        public string LastError
        {
            get { return _error; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="regKey">Base key for all operations</param>
        /// <param name="regSubKey">Sub key (folder) for opperations</param>
        public RegistryHelper(RegistryKey regKey, string regSubKey)
        {
            _baseRegistryKey = regKey;
            _subKey = regSubKey;
        }
        #endregion

        #region Reading methods
        /// <summary>
        /// Reads an string value from the registry
        /// </summary>
        /// <param name="keyName">The name of the key value we are trying to retrieve</param>
        /// <returns>A string value which might be the value requested, or it might be null :-)<br />
        /// If null, use the LastError property to retrieve the latest error message</returns>
        public string Read(string keyName)
        {
            return Read(keyName, false);
        }

        /// <summary>
        /// Reads an string value from the registry with the option of decrypting the fetched registry key
        /// </summary>
        /// <param name="keyName">The name of the key value we are trying to retrieve</param>
        /// <param name="decrypt">Decrypt the value?</param>
        /// <returns>A string value which might be the value requested, or it might be null :-)<br />
        /// If null, use the LastError property to retrieve the latest error message</returns>
        public string Read(string keyName, bool decrypt)
        {
            //initialize the return value which will be null unless everything in the try/catch goes as expected
            string returnValue = null;

            //open the requested registry subKey; if it doesn't exist, return null
            RegistryKey openKey = _baseRegistryKey.OpenSubKey(_subKey);
            if (openKey == null) return null;

            try
            {
                returnValue = (string)openKey.GetValue(keyName.ToUpper());
                if (decrypt)
                {
                    returnValue = Decrypt(returnValue);
                }

                //Clean up
                openKey.Close();
            }
            catch (Exception ex)
            {
                // a value that could not be read or decrypted gives null, as documented
                returnValue = null;
                openKey.Close();

                // log the exception for support purposes
                Logger.CreateLog(ex);

                //store the latest error
                _error = string.Format("Failed to read the key '{0}'({1})", keyName, ex.Message);
            }

            //return the string
            return returnValue;
        }

        #endregion

        #region Writing methods
        /// <summary>
        /// Writes a value (registry key value/data pair) to the opened registry key (registry key/sub key combo)
        /// </summary>
        /// <param name="keyName">Name of the key value/data pair to save</param>
        /// <param name="keyValue">Data/value of the key value/data pair to save</param>
        /// <returns>True on success, false on failure; if failure use the LastError property to retrieve the latest error message</returns>
        public bool Write(string keyName, object keyValue)
        {
            return Write(keyName, keyValue, false);
        }

        /// <summary>
        /// Writes a value (registry key value/data pair) to the opened registry key (registry key/sub key combo)
        /// </summary>
        /// <param name="keyName">Name of the key value/data pair to save</param>
        /// <param name="keyValue">Data/value of the key value/data pair to save</param>
        /// <param name="encrypt">Encrypt the value before storing it?  Read(keyName, decrypt) to decrypt</param>
        /// <returns>True on success, false on failure; if failure use the LastError property to retrieve the latest error message</returns>
        public bool Write(string keyName, object keyValue, bool encrypt)
        {
            bool returnValue = false;
            RegistryKey openKey = null;

            // try the write, log any exceptions
            try
            {
                openKey =
                _baseRegistryKey.CreateSubKey(_subKey);

                if (encrypt)
                {
                    keyValue = Encrypt(keyValue.ToString());
                }

                openKey.SetValue(keyName.ToUpper(), keyValue);

                openKey.Close();
                returnValue = true;
            }
            catch (Exception ex)
            {
                if (openKey != null) openKey.Close();

                // log the exception for support purposes
                Logger.CreateLog(ex);

                // store the latest error
                _error = string.Format("Failed to write the value '{0}' for the key '{1}'({2})", keyValue, keyName, ex.Message);
            }
            return returnValue;
        }
        #endregion

        #region Remove Values/"Folders"

        /// <summary>
        /// Removes a key/value pair from the specified registry sub key
        /// </summary>
        /// <param name="keyName">Name of the key to remove</param>
        /// <returns>True on success, false otherwise; use LastError to get the exception's message if return is false</returns>
        public bool DeleteValue(string keyName)
        {
            bool returnValue = false;
            //try the delete, log any errors
            try
            {
                RegistryKey openKey = _baseRegistryKey.OpenSubKey(_subKey, true);
                if (openKey != null)
                {
                    openKey.DeleteValue(keyName.ToUpper());

                    openKey.Close();
                }
                returnValue = true;
            }
            catch (Exception ex)
            {
                // log the exception for support purposes
                Logger.CreateLog(ex);

                // store the latest error
                _error = string.Format("Failed to delete the entry '{0}' from the subKey '{1}'({2})", keyName, _subKey, ex.Message);
            }

            //return the result
            return returnValue;
        }

        /// <summary>
        /// Deletes the current specified subKey and any children it may have
        /// </summary>
        /// <returns>True on success, false otherwise; use LastError to get the exception's message if return is false</returns>
        public bool DeleteSubKeyTree()
        {
            bool returnValue = false;

            //try the delete, log any errors
            try
            {
                RegistryKey baseRegistryKey = _baseRegistryKey;

                RegistryKey openSubKey = baseRegistryKey.OpenSubKey(_subKey);
                if (openSubKey != null)
                {
                    baseRegistryKey.DeleteSubKeyTree(_subKey);

                    openSubKey.Close();
                }
                returnValue = true;
            }
            catch (Exception ex)
            {
                // log the exception for support purposes
                Logger.CreateLog(ex);

                // store the latest error
                _error = string.Format("Failed to delete the subKey and all its children '{0}'({1})", _subKey, ex.Message);
            }

            //return the result
            return returnValue;
        }
        #endregion

        #region Encrypt/Decrypt

        /// <summary>
        /// It will encrypt the incoming string according to a hardcoded key.  It will then return a encrypted string that can only be unecrypted by the Decrypt method.
        /// </summary>
        /// <param name="originalText">Text to encrypt</param>
        /// <returns>Encrypted information</returns>
        private string Encrypt(string originalText)
        {
            if (String.IsNullOrEmpty(originalText))
            {
                return "";
            }
            // Turn the *phrase* into a byte[] 
            byte[] keyArray = Encoding.ASCII.GetBytes("CHANGEME");

            DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();

            MemoryStream mStream = new MemoryStream();

            CryptoStream cStream = new CryptoStream(
                mStream,
                desProvider.CreateEncryptor(keyArray, keyArray),
                CryptoStreamMode.Write);

            StreamWriter sWriter = new StreamWriter(
                cStream);

            sWriter.Write(originalText);

            sWriter.Flush();
            cStream.FlushFinalBlock();

            sWriter.Flush();

            return Convert.ToBase64String(mStream.GetBuffer(), 0, (int)mStream.Length);
        }

        /// <summary>
        /// It will decrypt the incoming string according to a hardcoded key.  It will then return a decrypted string of the original information.
        /// This method pairs with the encrypt method.
        /// </summary>
        /// <param name="cryptedText">Cyrpted information</param>
        /// <returns>Original un-encrypted information</returns>
        private string Decrypt(string cryptedText)
        {
            if (String.IsNullOrEmpty(cryptedText))
            {
                return "";
            }
            byte[] keyArray = Encoding.ASCII.GetBytes("CHANGEME");

            DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();

            MemoryStream mStream = new MemoryStream(Convert.FromBase64String(cryptedText));

            CryptoStream cStream = new CryptoStream(
                mStream,
                desProvider.CreateDecryptor(keyArray, keyArray),
                CryptoStreamMode.Read);

            StreamReader sReader = new StreamReader(
                cStream);

            return sReader.ReadToEnd();
        }
        #endregion
    }
    #endregion
}
