/*
 * Message-only exception for invalid data converters, under the POGeneralException base.
 */
namespace PersistentObject.Common.Exceptions
{
    public class InvalidDataConvertorException : POGeneralException
    {
        public InvalidDataConvertorException(string message)
            : base(message)
        {
        }
    }
}
