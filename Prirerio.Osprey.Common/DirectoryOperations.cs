namespace Prirerio.Osprey.Common
{
    using System.IO;

    /// <summary>
    /// All the methods relating to directory opertions
    /// </summary>
    public class DirectoryOperations
    {
        /// <summary>
        /// Checks to see if the folder exits
        /// If It doesn't then it tries to create it.
        /// </summary>
        /// <param name="path">Folder path</param>
        /// <returns>
        /// true, Folder exists and if the folder doeesn't exist then if 
        /// it was successfuly created
        /// false, If the folder wasn't successfuly created then it will return false
        /// </returns>
        public static bool CheckFolderExists(string path)
        {
            // Starts true so a folder that already exists reports success without any create
            // attempt.
            bool folderExists = true;

            // check to see if the folder exists
            if (!Directory.Exists(path))
            {
                // if the folder doesn't exist then try to create it
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch
                {
                    // Any failure, including a null or empty path or denied access, gives false
                    // instead of an exception.
                    folderExists = false;
                }
            }

            return folderExists;
        }
    }
}
