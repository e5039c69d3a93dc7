/*
 * An ApplicationException for an invalid license ticket. The parameterless constructor supplies a
 * fixed default message, and the others pass the message and inner exception to the base.
 */
using System;

namespace Prirerio.Osprey.Common.Exceptions
{
    /// <summary>
    ///  Exception Class for Invalid License Ticket
    /// </summary>
    public class InvalidLicenseTicketException : ApplicationException
    {
        public InvalidLicenseTicketException()
            : base("Invalid license ticket.")
        { }

        public InvalidLicenseTicketException(String message)
            : base(message)
        { }

        public InvalidLicenseTicketException(String message, Exception inner)
            : base(message, inner)
        { }
    }
}
