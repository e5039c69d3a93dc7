namespace Prirerio.Osprey.Common.Exceptions 
{
	using System;

	/// <summary>
	/// An InternalSecurityException is thrown when an InternalSecurityHelper finds 
	/// an access violation in a transaction.
	/// </summary>
	public class InternalSecurityException : Exception 
	{
		/// <summary>
		/// Initializes a new instance of the  InternalSecurityException instance
		/// </summary>
		public InternalSecurityException() : base() {}

		/// <summary>
		/// Initializes a new instance of the  InternalSecurityException instance
		/// with a specified error message
		/// </summary>
		public InternalSecurityException(string message) : base(message) {}

		/// <summary>
		/// Initializes a new instance of the  InternalSecurityException instance
		/// </summary>
		public InternalSecurityException(string message, Exception inner) : base(message, inner) {}

	}
}
