/*
 * Base for converters that turn a CLR value into its stored form, back again, and name the DbType
 * of that form.
 */
using System.Data;

namespace PersistentObject.Common.DataConvertors
{
    public abstract class DataConvertor
    {
        public abstract DbType GetDbType();

        //不知道底层数据是什么类型的，只能把类型的选择交给convertor来处理
        public abstract object PersistFrom(object ClrObject);

        public abstract object RetrieveFrom(object PersistentObject);

    }
}
