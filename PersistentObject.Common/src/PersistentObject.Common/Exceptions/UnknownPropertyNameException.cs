/*
 * Message-only exception for a property name that cannot be resolved, under POGeneralException.
 */
namespace PersistentObject.Common.Exceptions
{
    public class UnknownPropertyNameException : POGeneralException
    {
        public UnknownPropertyNameException(string message)
            : base(message)
        {
        }
    }
}
