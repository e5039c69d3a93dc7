/*
 * An exception that carries a stored-procedure name and an integer status along with its message.
 * Only the (string, int) constructor fills them, so exceptions built by the other constructors
 * report a null procedureName and an intStatus of zero.
 */
using System;

namespace Prirerio.Osprey.Common.Exceptions
{
    public class OspreyTransactionSprocException : Exception
    {
        protected string pProcedureName;
        protected int pIntStatus;

        public string procedureName
        {
            get
            {
                return pProcedureName;
            }
        }

        public int intStatus
        {
            get
            {
                return pIntStatus;
            }
        }

        public OspreyTransactionSprocException()
        {
        }

        public OspreyTransactionSprocException(string message)
            : base(message)
        {
        }

        public OspreyTransactionSprocException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Uses the fixed message "SQL Posting Error.", so the procedure name and status are known
        /// only through the two properties, not the message text.
        /// </summary>
        public OspreyTransactionSprocException(string procName, int flagNo)
            : base("SQL Posting Error.")
        {

            pProcedureName = procName;
            pIntStatus = flagNo;

        }
    }
}
