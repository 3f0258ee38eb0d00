using System;
using System.Collections.Generic;
using System.Data;
using PersistentObject.Common;
using PersistentObject.Common.Schema;

namespace PersistentObject
{
    /// <summary>
    /// Object loader is used to load object by data reader.
    /// </summary>
    public class ObjectLoader
    {
        /// <summary>
        /// IDataReader object.
        /// After read, no need to possess.
        /// </summary>
        public IDataReader DataReader { get; private set; }

        /// <summary>
        /// Dialect object.
        /// </summary>
        public BaseDialect Dialect { get; private set; }

        /// <summary>
        /// Deep is used to load the object relational.
        /// </summary>
        public int Deep { get; private set; }


        /// <summary>
        /// Different to SequenceDict, HashData is a Dictionary for data.
        /// DataReader will possess HashData for each object created.
        /// </summary>
        private Dictionary<string, object> HashData = new Dictionary<string, object>();

        /// <summary>
        /// Sequence of column header.
        /// </summary>
        private Dictionary<string, int> SequenceDict = new Dictionary<string, int>();

        /// <summary>
        /// Each time loading objects, all objects will save in this dictionary,
        /// and then check the object in the dictionary, if true, return the same instance.
        /// Like this, will prevent the multi object creating for relational objects.
        /// The key is the object type, value is the dictionary including key and object.
        /// </summary>
        private Dictionary<Type, Dictionary<object, object>> LoadedDict = new Dictionary<Type, Dictionary<object, object>>();


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataReader"></param>
        /// <param name="dialect"></param>
        /// <param name="deep"></param>
        public ObjectLoader(IDataReader dataReader, BaseDialect dialect, int deep)
        {
            DataReader = dataReader;
            Dialect = dialect;
            Deep = deep;
        }


        /// <summary>
        /// Create objects.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>IEnumerable<<see cref="T"/>></returns>
        public IEnumerable<T> LoadObjects<T>()
        {
            // The identity map lasts for one call only. Instances are shared between rows of this
            // result set, never across loads. A root key that repeats in several rows adds the
            // same instance to the list again.
            LoadedDict.Clear();
            List<T> list = new List<T>();

            while (DataReader.Read())
            {
                //Create the hash at first for each object creating.
                CreateHash();

                //Create and fill the object from DataReader.
                T newObject = CreateObject<T>();
                // A row whose key column is null adds a null entry.
                list.Add(newObject);
            }
            
            return list;
        }


        /// <summary>
        /// CreateHash is used to create the temp data hash from DataReader.
        /// </summary>
        private void CreateHash()
        {
            // Both are rebuilt for every row. The columns stay the same, but the values and the
            // sequence counters must start fresh.
            HashData.Clear();
            SequenceDict.Clear();

            int fieldCount = DataReader.FieldCount;

            for (int i = 0; i < fieldCount; ++i)
            {
                //Get the data header.
                string header = DataReader.GetName(i);

                //Get the data value.
                object valueObject = DataReader.GetValue(i);

                //Put the header in SequenceDict.
                //Put the header and value in HashData.
                PutHeader(header);
                // Repeated headers, as from joined tables, get increasing sequences. For columns
                // Id, Name, Id the sequences are 0, 0, 1, so the two Id values are stored under
                // different hash keys.
                int sequence = SequenceDict[header];
                string key = Dialect.NamingPattern.GetColumnHashKey(header, sequence);
                HashData.Add(key, valueObject);
            }
        }

        /// <summary>
        /// Save the header in SequenceDict for sequence getting.
        /// </summary>
        /// <param name="header"></param>
        private void PutHeader(string header)
        {
            if (!SequenceDict.ContainsKey(header))
            {
                // The first occurrence is sequence 0, and each repeat adds one.
                SequenceDict.Add(header, 0);
            }
            else
            {
                SequenceDict[header]++;
            }
        }


        /// <summary>
        /// This object is instance of the specific class.
        /// After fill in the object, set to the dictionary.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>This will check the object before creating, if it exists already, return the existing object.</returns>
        private T CreateObject<T>()
        {
            // The table schema, with relations down to Deep, is built again for every row.
            Table table = Dialect.SchemaHelper.CreateTable<T>(Deep);
            object newObject = CreateObject(table);
            return (T)newObject;
        }

        private object CreateObject(Table table)
        {
            //Get the value of the key column of the table.
            object keyValue = GetColumnValue(table.KeyColumn);
            if (keyValue == null)
                return null;
            // The key is formatted before lookup so the dictionary always compares the same .NET
            // type, whatever type the reader returned.
            keyValue = Dialect.DataPattern.FormatValue(table.KeyColumn, keyValue);

            //Check the key value is in dictionary.
            if (LoadedDict.ContainsKey(table.Type))
            {
                if(LoadedDict[table.Type].ContainsKey(keyValue))
                {
                    return LoadedDict[table.Type][keyValue];
                }
            }
            else
            {
                LoadedDict.Add(table.Type, new Dictionary<object, object>());
            }
            
            //Create the instance of the class type.
            object newObject = Activator.CreateInstance(table.Type);
            table.KeyColumn.Property.SetValue(newObject, keyValue);
            // Registered before the columns are filled. A foreign key that leads back to this row
            // then returns this partly filled instance instead of recursing again.
            LoadedDict[table.Type].Add(keyValue, newObject);

            //Fill the whole object.
            foreach (var column in table.ColumnList)
            {
                //If it is foreign key, create the binding object.
                if (column.IsForeignKeyColumn)
                {
                    //Get the value of foreign key of foreign table.
                    object foreignKeyValue = GetColumnValue(column);
                    // A null foreign key leaves the property at its default and loads no related
                    // object.
                    if (foreignKeyValue != null)
                    {
                        //Create the object of the binding class, and save the object in column.
                        object bindingObject = CreateObject(column.ForeignTable);
                        column.Property.SetValue(newObject, bindingObject);
                    }
                }
                //If it is not foreign key, set the value of specific property by type.
                else
                {
                    // Get the specific object value of the column.
                    object columnValue = GetColumnValue(column);

                    //Convert the database type to .NET type, and set the value to object field.
                    columnValue = Dialect.DataPattern.FormatValue(column, columnValue);
                    column.Property.SetValue(newObject, columnValue);
                }
            }


            return newObject;
        }

        /// <summary>
        /// If this column is part of full key column, use full hash key.
        /// Or only use simple hash key.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private object GetColumnValue(Column column)
        {
            //If this column is part of full key column, use full hash key.
            string fullKeyName = Dialect.NamingPattern.GetFullHashKey(column);
            //If not, use simple hash key.
            string simpleKey = Dialect.NamingPattern.GetSimpleHashKey(column);

            object fullKeyValue = HashData.ContainsKey(fullKeyName) ? HashData[fullKeyName] : null;
            object simpleKeyValue = HashData.ContainsKey(simpleKey) ? HashData[simpleKey] : null;
            // The full key wins whenever it is present, even when it holds DBNull. Only a missing
            // full key falls back to the simple key. A column found under neither key reads as
            // null.
            object columnValueObject = fullKeyValue != null ? fullKeyValue : simpleKeyValue;
            //If null, put null.
            if (columnValueObject == DBNull.Value)
            {
                columnValueObject = null;
            }

            return columnValueObject;
        }
    }
}
