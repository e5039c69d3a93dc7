namespace Prirerio.Osprey.Common
{
    /// <summary>
    /// Has no fields or methods; only its parameterless constructor exists.
    /// </summary>
    public class WriteTextFile
    {
        /// <summary>
        /// Initializes a new instance of the WriteTextFile class.
        /// </summary>
        public WriteTextFile()
        {
        }
    }
}
