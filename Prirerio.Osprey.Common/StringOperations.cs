namespace Prirerio.Osprey.Common
{
    public class StringOperations
    {
        /// <summary>
        /// Add folder divider to the path that does not have one. No worries if the path
        /// contains a divider at the end.
        /// </summary>
        /// <param name="path">folder path</param>
        /// <returns>path with the folder divider</returns>
        public static string AddFolderDivider(string path)
        {
            // Only a backslash counts, so "C:\data" becomes "C:\data\" and a path ending in "/"
            // gains one as well.
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            return path;
        }
    }
}
