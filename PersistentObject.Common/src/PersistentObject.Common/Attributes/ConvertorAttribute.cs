/*
 * Validates the given type as a DataConvertor subclass when the attribute is built, then creates
 * one instance of it through Activator. That instance is shared by every read of this attribute
 * object. A type without a public parameterless constructor makes the creation throw.
 */
using System;
using PersistentObject.Common.DataConvertors;
using PersistentObject.Common.Exceptions;

namespace PersistentObject.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ConvertorAttribute : Attribute
    {
        public DataConvertor Convertor { get; private set; }

        public ConvertorAttribute(Type DataConvertorType)
        {
            if (DataConvertorType == null)
                throw new InvalidDataConvertorException("Data convertor type cannot be null value.");

            if (!typeof(DataConvertor).IsAssignableFrom(DataConvertorType))
                throw new InvalidDataConvertorException(String.Format("{0} is not a class of data convertor.", DataConvertorType.Name));

            Convertor = (DataConvertor)Activator.CreateInstance(DataConvertorType);
        }
    }
}
