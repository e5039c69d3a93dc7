namespace Prirerio.Osprey.Common
{
    using System.IO;

    /// <summary>
    /// File System operations class
    /// </summary>
    public class FileSystemOperations
    {
        /// <summary>
        /// Copies the file to another folder. 
        /// </summary>
        /// <param name="destinationFolder">destination folder</param>
        /// <param name="files">array of file paths for the files to be copied</param>
        public static void CopyFiles(string destinationFolder, string[] files)
        {
            // Ensures a trailing backslash so the file name can be appended directly.
            destinationFolder = StringOperations.AddFolderDivider(destinationFolder);
            foreach (string file in files)
            {
                // The name is whatever follows the last backslash, or the whole string if there is
                // none. For example, C:\in\a.txt into D:\out gives D:\out\a.txt.
                File.Copy(file,
                    destinationFolder + file.Substring(file.LastIndexOf("\\") + 1));
            }
        }

        /// <summary>
        /// Deletes a set of folders
        /// </summary>
        /// <param name="folderNames">array of folder paths of folders to be deleted</param>
        /// <param name="recursive">true to delete subfolders as well otherwise false
        /// </param>
        public static void DeleteFolders(string[] folderNames, bool recursive)
        {
            foreach (string path in folderNames)
            {
                // The first failure stops the loop and earlier folders stay deleted; a non-empty
                // folder needs recursive set to true.
                Directory.Delete(path, recursive);
            }
        }
    }
}
