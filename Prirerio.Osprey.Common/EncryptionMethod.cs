namespace Prirerio.Osprey.Common
{
	/// <summary>
	/// Use DES or trible DES
	/// </summary>
	public enum EncryptionMethod
	{
		/// <summary>
		/// These explicit values start at 1, so the default of 0 is not a member.
		/// </summary>
		DES = 1,
		TripleDES = 2
	}
}
