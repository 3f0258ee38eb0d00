/*
 * Converts values between CLR property types and database values in both directions. FormatValue
 * turns a value read from the database into the property's type, using the column's convertor when
 * it has one and type-specific defaults for null otherwise. GetDbType maps CLR types to DbType for
 * outgoing parameters, and Validate prepares outgoing values. GetMininumDateTime is the shared
 * floor for DateTime values on both the read and the write side.
 */
using System;
using System.Data;

namespace PersistentObject.Common
{
    public class BaseDialectDataPattern
    {
        /// <summary>
        /// Returns 1970-01-01 with an unspecified kind; both FormatValue and Validate clamp earlier
        /// dates up to it.
        /// </summary>
        public virtual DateTime GetMininumDateTime()
        {
            var min = new DateTime(1970, 1, 1);
            return min;
        }

        /// <summary>
        /// A column convertor, when present, overrides all the type rules below.
        /// </summary>
        public virtual object FormatValue(Schema.Column column, object value)
        {
            object retValue = value;

            if (column.Convertor != null)
            {
                retValue = column.Convertor.RetrieveFrom(value);
            }
            else
            {
                var t = column.Property.PropertyType;

                // Null stays null; any other value, numbers included, becomes its ToString text.
                if (t == typeof(string))
                {
                    return value == null ? null : value.ToString();
                }

                // Null, DBNull and any type not listed (for example byte or double) give false.
                // Integral, decimal and float values are true only when exactly 1, so 2 gives
                // false.
                if (t == typeof(bool))
                {
                    return value != null && (
                            value is bool ? (bool)value :
                            value is int ? (int)value == 1 :
                            value is short ? (short)value == 1 :
                            value is long ? (long)value == 1 :
                            value is uint ? (uint)value == 1 :
                            value is ushort ? (ushort)value == 1 :
                            value is ulong ? (ulong)value == 1 :
                            value is decimal ? (decimal)value == 1 :
                            value is float ? (float)value == 1 : false
                           );
                            
                }

                // Only a CLR null gets the zero default. Any other value, DBNull.Value included,
                // goes to Convert.ChangeType.
                if (t == typeof(int))
                {
                    return value == null ? 0 : Convert.ChangeType(value, t);
                }

                if (t == typeof(uint))
                {
                    return value == null ? (uint)0 : Convert.ChangeType(value, t);
                }

                if (t == typeof(short))
                {
                    return value == null ? (short)0 : Convert.ChangeType(value, t);
                }

                if (t == typeof(ushort))
                {
                    return value == null ? (ushort)0 : Convert.ChangeType(value, t);
                }

                if (t == typeof(long))
                {
                    return value == null ? (long)0 : Convert.ChangeType(value, t);
                }

                if (t == typeof(ulong))
                {
                    return value == null ? (ulong)0 : Convert.ChangeType(value, t);
                }

                if (t == typeof(decimal))
                {
                    return value == null ? new decimal(0) : Convert.ChangeType(value, t);
                }

                if (t == typeof(float))
                {
                    return value == null ? (float)0 : Convert.ChangeType(value, t);
                }

                // Null or non-DateTime values give the minimum, and earlier dates are raised to
                // it: 1900-05-01 becomes 1970-01-01.
                if (t == typeof(DateTime))
                {
                    var dtMin = GetMininumDateTime();

                    return value == null ? dtMin : 
                        value is DateTime ? ((DateTime)value) < dtMin ? dtMin : (DateTime)value
                        : dtMin;
                }

                // Types without a rule above, such as byte[] or long-free types like Guid, rely on
                // Convert.ChangeType to the property type.
                retValue = Convert.ChangeType(value, column.Property.PropertyType);
            }

            return retValue;
        }

        /// <summary>
        /// Only exact types match. float maps to Decimal, and long, short, Guid and nullable types
        /// such as int? fall through to DbType.Object.
        /// </summary>
        public virtual DbType GetDbType(Type type)
        {
            if (type == typeof(System.String))
                return DbType.String;

            if (type == typeof(int))
                return DbType.Int32;

            if (type == typeof(DateTime))
                return DbType.DateTime;

            if (type == typeof(bool))
                return DbType.Boolean;

            if (type == typeof(decimal) || type == typeof(float))
                return DbType.Decimal;

            if (type == typeof(byte))
                return DbType.Byte;

            if(type == typeof(byte[]))
                return DbType.Binary;

            return DbType.Object;
        }

        /// <summary>
        /// Called on every outgoing parameter value: dates below the minimum are raised to it, null
        /// becomes DBNull.Value, and other values pass through.
        /// </summary>
        public virtual object Validate(object value)
        {
            if (value is DateTime)
            {
                object validated = value;
                var min = GetMininumDateTime();
                if ((DateTime)value < min)
                {
                    validated = min;
                }

                return validated;
            }

            return value == null ? DBNull.Value : value;
        }
    }
}
