/*
 * Raised by SchemaHelper.CreateTableInfo when a second key column is found, after it removes that
 * class's cache entry.
 */
namespace PersistentObject.Common.Exceptions
{
    /// <summary>
    /// 当一个Class里面存在多个Key属性时出错
    /// </summary>
    public class MultipleKeyException : POGeneralException
    {
        public MultipleKeyException(string message)
            : base(message)
        {
        }
    }
}
