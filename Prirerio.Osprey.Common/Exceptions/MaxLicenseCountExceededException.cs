/*
 * Declares an ApplicationException subclass whose three constructors forward to the base class,
 * with a fixed message when none is given.
 */
namespace Prirerio.Osprey.Common.Exceptions
{
    using System;

    public class MaxLicenseCountExceededException : ApplicationException
    {
        /// <summary>
        /// Callers that pass no message still get readable text.
        /// </summary>
        public MaxLicenseCountExceededException()
            : base("Number of licenses exceeded.")
        {
        }

        public MaxLicenseCountExceededException(string message)
            : base(message)
        {
        }

        public MaxLicenseCountExceededException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
