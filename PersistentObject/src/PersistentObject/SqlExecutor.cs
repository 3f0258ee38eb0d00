using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PersistentObject.Common.Schema;

namespace PersistentObject
{
    /// <summary>
    /// Class for execute some sql statement.
    /// This allow user execute the sql they write.
    /// </summary>
    public class SqlExecutor
    {
        /// <summary>
        /// Connection that the object will create together with DbConnection,Transaction,Config.
        /// </summary>
        public POConnection Connection { get; internal set; }

        /// <summary>
        /// DbConnection object from Connection object.
        /// </summary>
        public IDbConnection DbConnection { get { return Connection.DbConnection; } }

        /// <summary>
        /// Dialect object from Config.
        /// </summary>
        public Common.BaseDialect Dialect { get { return Connection.Dialect; } }

        /// <summary>
        /// Transaction object from Connection object.
        /// </summary>
        public IDbTransaction DbTransaction { get { return Connection.DbTransaction; } }


        /// <summary>
        /// Constructor with Connection object.
        /// </summary>
        /// <param name="connection"></param>
        public SqlExecutor(POConnection connection)
        {
            // The DbConnection, Dialect and DbTransaction properties read through Connection on
            // each access, so a transaction started on it later is picked up by later commands.
            Connection = connection;
        }


        /// <summary>
        /// Open connection if the state is close.
        /// </summary>
        private void OpenConnection()
        {
            // Only a Closed connection is opened, and a null DbConnection is skipped. This class
            // never closes the connection, so it stays open after each call.
            if (
                DbConnection != null
                && DbConnection.State == ConnectionState.Closed
            )
            {
                DbConnection.Open();
            }
        }

        /// <summary>
        /// Create command with sql.
        /// If Transaction is not null, prefer Transaction.
        /// </summary>
        /// <param name="sql">Sql statement.</param>
        /// <returns>IDbCommand</returns>
        private IDbCommand CreateCommand(string sql)
        {
            // A transaction, when present, takes precedence so the command runs inside it rather
            // than on the bare connection.
            if (DbTransaction != null)
            {
                return Dialect.CreateCommand(DbTransaction, sql);
            }
            else
            {
                return Dialect.CreateCommand(DbConnection, sql);
            }
        }


        /// <summary>
        /// Execute count statement with sql string, return the int value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">Sql string.</param>
        /// <param name="parameters">Parameters for criteria.</param>
        /// <returns>int</returns>
        public int Count<T>(string sql, IEnumerable<IDataParameter> parameters)
        {
            OpenConnection();
            var command = CreateCommand(sql);

            //Prepare parameters by adding parameter into command.
            if (parameters != null && parameters.Count() > 0)
            {
                // Parameters are added as given. A null or empty sequence adds none, and the sql
                // must then need no parameters.
                foreach (var parameter in parameters)
                {
                    command.Parameters.Add(parameter);
                }
            }

            using (var reader = command.ExecuteReader())
            {
                reader.Read();
                // Expects a first row with an integer first column. The result of Read is not
                // checked, so an empty result makes GetInt32 throw.
                int count = reader.GetInt32(0);

                return count;
            }
        }

        /// <summary>
        /// Execute query with sql string. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">Sql string.</param>
        /// <param name="parameters">Parameters for criteria.</param>
        /// <returns>IEnumerable<<see cref="T"/>></returns>
        public IEnumerable<T> Load<T>(string sql, IEnumerable<IDataParameter> parameters)
        {
            // Uses the dialect's default depth for the ObjectLoader.
            return Load<T>(sql, parameters, Dialect.SchemaHelper.DefaultDeep);
        }
        /// <summary>
        /// Execute query with sql string. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">Sql string.</param>
        /// <param name="parameters">Parameters for criteria.</param>
        /// <param name="deep">Deep for the ObjectLoader.</param>
        /// <returns>IEnumerable<<see cref="T"/>></returns>
        public IEnumerable<T> Load<T>(string sql, IEnumerable<IDataParameter> parameters, int deep)
        {
            OpenConnection();

            //Create command with sql string.
            IDbCommand command = CreateCommand(sql);

            //Prepare parameters by adding parameter into command.
            if (parameters != null && parameters.Count() > 0)
            {
                foreach (var parameter in parameters)
                {
                    command.Parameters.Add(parameter);
                }
            }

            //Use ExecuteReader for query execution, the reader is closed at the end of the block.
            using (IDataReader reader = command.ExecuteReader())
            {
                //Create object loader to load the object.
                ObjectLoader loader = new ObjectLoader(reader, Connection.Dialect, deep);
                IEnumerable<T> objects = loader.LoadObjects<T>();

                return objects;
            }
        }


        /// <summary>
        /// Save the object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">Sql string.</param>
        /// <param name="obj">For saving object, this will set the key property in the object.</param>
        /// <returns><see cref="T"/></returns>
        public T Save<T>(string sql, T obj)
        {
            //Create table by type to find the key column, for set the value into object.
            Table table = Dialect.SchemaHelper.CreateTable<T>();

            // The table is built first so the key column is known when the reader returns a
            // generated value.
            OpenConnection();

            //Create command with sql string.
            IDbCommand command = CreateCommand(sql);

            //Prepare parameters by adding parameter into command.
            Dialect.PrepareSaveParameters<T>(command, obj);

            //Use ExecuteReader for query execution, the reader is closed at the end of the block.
            using (IDataReader reader = command.ExecuteReader())
            {
                //If the key column is auto generated, set the value into object.
                if (table.KeyColumn.IsAutoGenerated)
                {
                    //Retrieve key value from reader.
                    object keyValue = Dialect.RetrieveKeyValue<T>(reader, command);
                    // With a null or DBNull key the object's key property keeps its current value.
                    if (keyValue != null && keyValue != DBNull.Value)
                    {
                        if (keyValue.GetType() != table.KeyColumn.Property.PropertyType)
                        {
                            // Providers may return the generated key as another numeric type, for
                            // example decimal 42 for an int key property, which becomes int 42.
                            // Convert.ChangeType throws if the value does not fit the property
                            // type.
                            keyValue = Convert.ChangeType(keyValue, table.KeyColumn.Property.PropertyType);
                        }
                        table.KeyColumn.Property.SetValue(obj, keyValue);
                    }
                }
            }

            return obj;
        }

        /// <summary>
        /// Check this object is existing.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">Sql string(includes IF NOT EXIST command).</param>
        /// <param name="obj">For parameters</param>
        /// <returns>bool</returns>
        public bool IsExisting<T>(string sql, T obj)
        {
            OpenConnection();
            IDbCommand command = CreateCommand(sql);
            Dialect.PrepareExistingParameters<T>(command, obj);
            object result;
            using (IDataReader reader = command.ExecuteReader())
            {
                //If sql command is IF NOT EXIST.
                //reader.Nest() will not work, so need to use reader.Read().
                reader.Read();
                result = reader.GetValue(0);
            }

            // Only integer types 1 or greater, or a true bool, count as existing. Any other type,
            // including DBNull or a zero count, yields false.
            bool flag = (result is int && (int)result >= 1) ||
                (result is uint && (uint)result >= 1) ||
                (result is short && (short)result >= 1) ||
                (result is ushort && (ushort)result >= 1) ||
                (result is long && (long)result >= 1) ||
                (result is ulong && (ulong)result >= 1) ||
                (result is decimal && (decimal)result >= 1) ||
                (result is bool && (bool)result);

            return flag;
        }


        /// <summary>
        /// Update the specific object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">Sql string.</param>
        /// <param name="obj">The object going to update.</param>
        /// <returns><see cref="T"/></returns>
        public T Update<T>(string sql, T obj)
        {
            // Same as Save. Only the sql decides whether this updates or inserts.
            return Save(sql, obj);
        }


        /// <summary>
        /// Insert the specific object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">Sql string.</param>
        /// <param name="obj">The object going to insert.</param>
        /// <returns><see cref="T"/></returns>
        public T Insert<T>(string sql, T obj)
        {
            // Same as Save. Only the sql decides whether this inserts or updates.
            return Save(sql, obj);
        }


        /// <summary>
        /// Save the objects.
        /// This function need to consider the internal relationship of current table.
        /// If someone not executing the create table, will cause some bugs.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">Sql string.</param>
        /// <param name="objects">The object going to save.</param>
        /// <returns><see cref="IEnumerable<<see cref="T"/>></see>"/></returns>
        public IEnumerable<T> Save<T>(string sql, IEnumerable<T> objects)
        {
            // Each object runs the same sql as its own command and gets its key set in place. A
            // null sequence throws here.
            foreach (var obj in objects)
            {
                Save(sql, obj);
            }
            // The same sequence is returned, so its objects carry any generated keys.
            return objects;
        }


        /// <summary>
        /// Delete the objects by the specific parameters.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">Sql string.</param>
        /// <param name="parameters">Parameters for criteria.</param>
        public void Delete<T>(string sql, IEnumerable<IDataParameter> parameters)
        {
            //Create table with the class type at first.
            Table table = Dialect.SchemaHelper.CreateTable<T>();

            OpenConnection();
            IDbCommand command = CreateCommand(sql);

            //Prepare parameters by adding parameter into command.
            if (parameters != null && parameters.Count() > 0)
            {
                foreach (var parameter in parameters)
                {
                    command.Parameters.Add(parameter);
                }
            }

            //Use ExecuteReader for query execution.
            IDataReader reader = command.ExecuteReader();

            //Close the reader.
            reader.Close();
        }

        /// <summary>
        /// Delete the objects by the specific object.
        /// This object may need the key value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">Sql string.</param>
        /// <param name="obj">The object going to delete.</param>
        /// <returns><see cref="T"/></returns>
        public T Delete<T>(string sql, T obj)
        {
            //Create table with the class type at first.
            Table table = Dialect.SchemaHelper.CreateTable<T>();

            OpenConnection();
            IDbCommand command = CreateCommand(sql);

            //Prepare parameters by adding parameter into command.
            Dialect.PrepareDeleteParameters<T>(command, obj);

            //Use ExecuteReader for query execution.
            IDataReader reader = command.ExecuteReader();

            //Close the reader.
            reader.Close();

            // The object is returned as passed in. Its key is not changed here.
            return obj;
        }
    }
}
