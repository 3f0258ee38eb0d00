/*
 * Message-only exception for missing criteria, under POGeneralException.
 */
namespace PersistentObject.Common.Exceptions
{
    public class LackOfCriteriaException : POGeneralException
    {
        public LackOfCriteriaException(string message)
            : base(message)
        {
        }
    }
}
