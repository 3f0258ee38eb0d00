/*
 * Message-only exception for a missing dialect, under POGeneralException.
 */
namespace PersistentObject.Common.Exceptions
{
    public class LackOfDialectException : POGeneralException
    {
        public LackOfDialectException(string message)
            : base(message)
        {
        }
    }
}
