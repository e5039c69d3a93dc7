/*
 * Declares an ApplicationException subclass whose constructors pass any message and inner
 * exception straight to the base class.
 */
namespace Prirerio.Osprey.Common.Exceptions
{
    using System;

	/// <summary>
	/// Summary description for DebtRecoverySetupException.
	/// </summary>
	public class DebtRecoverySetupException:ApplicationException
	{
        public DebtRecoverySetupException()
		{
		}

		public DebtRecoverySetupException(string message)
			: base(message)
		{
        }

		/// <summary>
		/// Keeps the wrapped cause as InnerException.
		/// </summary>
		public DebtRecoverySetupException(string message, Exception inner)
			: base(message, inner)
		{
		}
    }
}
