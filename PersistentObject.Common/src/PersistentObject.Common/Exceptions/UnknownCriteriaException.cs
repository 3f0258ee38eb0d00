/*
 * Message-only exception for an unrecognised criteria type, under POGeneralException.
 */
namespace PersistentObject.Common.Exceptions
{
    public class UnknownCriteriaException : POGeneralException
    {
        public UnknownCriteriaException(string message)
            : base(message)
        {
        }
    }
}
