/*
 * Raised by SchemaHelper.CreateTableInfo when a class has no property marked with KeyAttribute.
 */
namespace PersistentObject.Common.Exceptions
{
    public class LackOfKeyException : POGeneralException
    {
        public LackOfKeyException(string message)
            : base(message)
        {
        }
    }
}
