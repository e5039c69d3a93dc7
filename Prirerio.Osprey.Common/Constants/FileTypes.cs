namespace Prirerio.Osprey.Common.Constants
{
	/// <summary>
	/// Structures with some values more or less useful.
	/// </summary>
	public struct FileTypes
	{
		/// <summary>
		/// Image and Text are only media-type prefixes, not full MIME types.
		/// </summary>
		public const string Image = "image";
		public const string Text = "text";
		public const string Word = "application/msword";
		public const string Excel = "application/octet-stream";
	}
}
