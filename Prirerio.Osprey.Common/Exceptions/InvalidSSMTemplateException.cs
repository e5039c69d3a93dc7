/*
 * Declares an ApplicationException subclass whose three constructors forward their arguments to
 * the base class.
 */
namespace Prirerio.Osprey.Common.Exceptions
{
    using System;

    public class InvalidSSMTemplateException:ApplicationException
    {
        /// <summary>
        /// The base class supplies the default message.
        /// </summary>
        public InvalidSSMTemplateException()
        {
        }

        public InvalidSSMTemplateException(string message)
            : base(message)
        { 
        }

        public InvalidSSMTemplateException(string message, Exception exp)
            : base(message, exp)
        { 
        }
    }
}
