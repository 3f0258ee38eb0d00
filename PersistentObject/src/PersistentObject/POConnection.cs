using System;
using System.Collections.Generic;
using PersistentObject.Common;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Exceptions;
using PersistentObject.Common.Sorts;
using System.Data;
namespace PersistentObject
{
    /// <summary>
    /// PersistentObject library provides the object database function by this class.
    /// </summary>
    public class POConnection
    {
        /// <summary>
        /// Connection string.
        /// </summary>
        public string ConnectionString { get { return Config == null ? null : Config.ConnectionString; } }

        /// <summary>
        /// Wrapped dialect.
        /// </summary>
        public BaseDialect Dialect { get { return Config == null ? null : Config.Dialect; } }
        
        /// <summary>
        /// Hide the database connection.
        /// </summary>
        public IDbConnection DbConnection { get; internal set; }

        /// <summary>
        /// Hide the database transaction.
        /// </summary>
        public IDbTransaction DbTransaction { get; internal set; }

        /// <summary>
        /// Wrapped connection config.
        /// </summary>
        public ConnectionConfig Config { get; internal set; }


        /// <summary>
        /// Constructor to create Connection instance with connectionString and prepared to use it.
        /// </summary>
        /// <param name="connectionString">The aim connection string.</param>
        /// <param name="dialect">The dialect of the database.</param>
        public POConnection(string connectionString, BaseDialect dialect)
        {
            // Checked before Config is built, because the next statements read Dialect through
            // Config.
            if (dialect == null)
            {
                throw new LackOfDialectException("The parameter dialect should not be null value.");
            }

            //Create the connection config by connection string.
            Config = new ConnectionConfig(connectionString, dialect);

            //Create the database connection.
            DbConnection = Dialect.CreateConnection(ConnectionString);
        }

        /// <summary>
        /// Constructor to create Connection instance with the connection config and use it.
        /// </summary>
        /// <param name="config">The aim connection config.</param>
        public POConnection(ConnectionConfig config)
        {
            Config = config;
            // Dialect and ConnectionString are both read through Config, so Config has to be
            // assigned first.
            DbConnection = Dialect.CreateConnection(ConnectionString);
        }



        /// <summary>
        /// Begin the transaction.
        /// </summary>
        public void BeginTransaction()
        {
            // The connection is opened only here, and only when it is Closed. Opening an ADO.NET
            // connection that is already open throws.
            if (DbConnection != null && DbConnection.State == ConnectionState.Closed)
                DbConnection.Open();
            // A second call replaces DbTransaction without committing or rolling back the first
            // one.
            DbTransaction = DbConnection.BeginTransaction();
        }

        /// <summary>
        /// Commit the transaction.
        /// Even if it is null, no exception.
        /// </summary>
        public void CommitTransaction()
        {
            if (DbTransaction == null)
                return;

            DbTransaction.Commit();
            // Cleared so later commands run without a transaction and a repeated commit or
            // rollback returns early. The connection stays open.
            DbTransaction = null;
        }

        /// <summary>
        /// Rollback the transaction.
        /// Even if it is null, no exception.
        /// </summary>
        public void RollbackTransaction()
        {
            if (DbTransaction == null)
                return;

            DbTransaction.Rollback();
            // Cleared for the same reasons as after a commit.
            DbTransaction = null;
        }


        /// <summary>
        /// Load the objects by the specific criteria, sorting and pagination parameters.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="criteria"></param>
        /// <param name="orderBys"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns>IEnumerable<<see cref="T"/>></returns>
        public IEnumerable<T> Load<T>(BaseCriteria criteria, OrderBy[] orderBys, int pageSize, int pageIndex)
        {
            //Create the sql by criteria, sorting and pagination parameters.
            string sql = Dialect.CreateLoadSql<T>(criteria, orderBys, pageSize, pageIndex);

            //Database handle criteria parameters.
            IEnumerable<IDataParameter> parameters = Dialect.PrepareCriteriaParameters<T>(criteria);

            //Execute the sql by sql executor.
            SqlExecutor executor = new SqlExecutor(this);
            // The SQL text and the parameter list are both built from the same criteria, so the
            // dialect has to produce matching placeholders and parameters.
            IEnumerable<T> objects = executor.Load<T>(sql, parameters);

            return objects;
        }

        /// <summary>
        /// Load the objects by the specific criteria and pagination parameters.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="criteria"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns>IEnumerable<<see cref="T"/>></returns>
        public IEnumerable<T> Load<T>(BaseCriteria criteria, int pageSize, int pageIndex)
        {
            return Load<T>(criteria, null, pageSize, pageIndex);
        }

        /// <summary>
        /// Load the objects by the specific pagination parameter.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns>IEnumerable<<see cref="T"/>></returns>
        public IEnumerable<T> Load<T>(int pageSize, int pageIndex)
        {
            return Load<T>(null, null, pageSize, pageIndex);
        }

        /// <summary>
        /// Load the objects by the specific criteria and sorting parameters.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="criteria"></param>
        /// <param name="orderBys"></param>
        /// <returns>IEnumerable<<see cref="T"/>></returns>
        public IEnumerable<T> Load<T>(BaseCriteria criteria, OrderBy[] orderBys)
        {
            //Create the sql by criteria, sorting parameters.
            string sql = Dialect.CreateLoadSql<T>(criteria, orderBys);

            //Database handle criteria parameters.
            IEnumerable<IDataParameter> parameters = Dialect.PrepareCriteriaParameters<T>(criteria);

            //Execute the sql by sql executor.
            SqlExecutor executor = new SqlExecutor(this);
            IEnumerable<T> objects = executor.Load<T>(sql, parameters);

            return objects;
        }

        /// <summary>
        /// Load the objects by the specific criteria parameter.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="criteria"></param>
        /// <returns>IEnumerable<<see cref="T"/>></returns>
        public IEnumerable<T> Load<T>(BaseCriteria criteria)
        {
            return Load<T>(criteria, null);
        }

        /// <summary>
        /// Load the objects of the specific type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>IEnumerable<<see cref="T"/>></returns>
        public IEnumerable<T> Load<T>()
        {
            // A null criteria is how "no condition" is passed on; Count<T>() does the same.
            return Load<T>(null, null);
        }




        /// <summary>
        /// Count all by this criteria.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="criteria"></param>
        /// <returns>int</returns>
        public int Count<T>(BaseCriteria criteria)
        {
            //Create the sql by criteria.
            string sql = Dialect.CreateCountSql<T>(criteria);

            //Database handle criteria parameters.
            IEnumerable<IDataParameter> parameters = Dialect.PrepareCriteriaParameters<T>(criteria);

            //Execute the sql by sql executor.
            SqlExecutor executor = new SqlExecutor(this);
            int count = executor.Count<T>(sql, parameters);

            return count;
        }

        /// <summary>
        /// Count all without criteria.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>int</returns>
        public int Count<T>()
        {
            return Count<T>(null);
        }






        /// <summary>
        /// Save the specific object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns>Return the object after save to database.</returns>
        public T Save<T>(T obj)
        {
            // The existence check and the write are separate statements. Outside a transaction,
            // the row can change between them.
            SqlExecutor executor = new SqlExecutor(this);

            //Create the sql for existing.
            string isExistingSql = Dialect.GetIsExistingSql<T>();

            //Check the sql is existed?
            bool existed = executor.IsExisting<T>(isExistingSql, obj);
            // Update or insert is chosen by the database check, not by the key value of the
            // object.
            if (existed)
            {
                //Update the object.
                string updateSql = Dialect.GetUpdateSql<T>();
                T newObject = executor.Update<T>(updateSql, obj);
                return newObject;
            }
            else
            {
                //Insert the object.
                string insertSql = Dialect.GetInsertSql<T>();
                T newObject = executor.Insert<T>(insertSql, obj);
                return newObject;
            }
        }

        /// <summary>
        /// Save the specific objects.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objects"></param>
        /// <returns>Return the object after save to database.</returns>
        public IEnumerable<T> Save<T>(IEnumerable<T> objects)
        {
            foreach (var obj in objects)
            {
                // Each object is saved on its own and the result of each Save is discarded. If a
                // save fails part way, the earlier ones stay written unless an outer transaction
                // is rolled back. The input sequence itself is returned, so a lazy sequence is
                // enumerated again by whoever reads it.
                Save(obj);
            }
            return objects;
        }

        /// <summary>
        /// Delete the object with criteria.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="criteria"></param>
        public void Delete<T>(BaseCriteria criteria)
        {
            string sql = Dialect.GetDeleteSql<T>(criteria);

            IEnumerable<IDataParameter> parameters = Dialect.PrepareCriteriaParameters<T>(criteria);

            //Execute the sql by sql executor.
            SqlExecutor executor = new SqlExecutor(this);
            executor.Delete<T>(sql, parameters);
        }

        /// <summary>
        /// Delete the specific object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns>Return the object to check whether delete operation has been</returns>
        public T Delete<T>(T obj)
        {
            string sql = Dialect.GetDeleteSql<T>();

            SqlExecutor executor = new SqlExecutor(this);
            // The returned value is the same reference that was passed in.
            executor.Delete<T>(sql, obj);

            return obj;
        }

        /// <summary>
        /// Delete the specific objects.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objects"></param>
        /// <returns>Return the objects after delete from database.</returns>
        public IEnumerable<T> Delete<T>(IEnumerable<T> objects)
        {
            foreach (var obj in objects)
            {
                // Deleted one at a time, with the same partial-failure behaviour as the list form
                // of Save.
                Delete(obj);
            }
            return objects;
        }







        /// <summary>
        /// select T from X where... order by... pagesize... pageindex...
        /// </summary>
        public Loader<T> Select<T>()
        {
            // The overloads without arguments return builders. Nothing reaches the database until
            // Load, Count, Save or Delete is called on them.
            return new Loader<T>(this);
        }

        /// <summary>
        /// insert into X values(...)
        /// </summary>
        /// <returns></returns>
        public Saver<T> Save<T>()
        {
            return new Saver<T>(this);
        }

        /// <summary>
        /// delete from X where...
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public Deleter<T> Delete<T>()
        {
            return new Deleter<T>(this);
        }




        /// <summary>
        /// Collects criteria, ordering and paging. The connection is not used until Load or Count.
        /// </summary>
        public class Loader<T>
        {
            /// <summary>
            /// Connection that the object will create together with DbConnection,Transaction,Config.
            /// </summary>
            public POConnection Connection { get; internal set; }

            /// <summary>
            /// Condition the entity should follow.
            /// </summary>
            public BaseCriteria Criteria { get; internal set; }

            /// <summary>
            /// Orderby to sort objects by rules.
            /// </summary>
            public List<OrderBy> OrderByList { get; internal set; }

            /// <summary>
            /// Indicate whether the sql using pagination.
            /// </summary>
            public bool UsePagination { get; internal set; }

            /// <summary>
            /// Page size.
            /// </summary>
            public int Size { get; internal set; }

            /// <summary>
            /// Index of records.
            /// </summary>
            public int Index { get; internal set; }

            /// <summary>
            /// Constructor with connection object.
            /// </summary>
            /// <param name="connection"></param>
            public Loader(POConnection connection)
            {
                Connection = connection;
                OrderByList = new List<OrderBy>();
            }

            /// <summary>
            /// Where(condition)
            /// </summary>
            /// <param name="criteria"></param>
            /// <returns></returns>
            public Loader<T> Where(BaseCriteria criteria)
            {
                //Don't check if the criteria is null.
                //Let other checker to make sure it valid or not.

                this.Criteria = criteria;
                // Each call replaces the previous criteria, so only the last Where applies.
                return this;
            }

            /// <summary>
            /// OrderBy(rule)
            /// </summary>
            /// <param name="orderby"></param>
            /// <returns></returns>
            public Loader<T> OrderBy(OrderBy orderby)
            {
                //Don't check if the orderby is null.
                //Let other checker to make sure it valid or not.

                this.OrderByList.Add(orderby);
                // Sort rules accumulate in call order and are passed in that order.
                return this;
            }

            /// <summary>
            /// PageSize
            /// </summary>
            /// <param name="size"></param>
            /// <returns></returns>
            public Loader<T> PageSize(int size)
            {
                // Either PageSize or PageIndex alone turns paging on, and the other keeps its
                // default of 0.
                this.UsePagination = true;
                this.Size = size;
                return this;
            }

            /// <summary>
            /// PageIndex
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            public Loader<T> PageIndex(int index)
            {
                this.UsePagination = true;
                this.Index = index;
                return this;
            }

            /// <summary>
            /// IEnumerable<<see cref="T"/>>
            /// </summary>
            /// <returns></returns>
            public IEnumerable<T> Load()
            {
                if (UsePagination == true)
                {
                    // ToArray gives an empty array, not null, when no OrderBy was added. The
                    // dialect therefore sees both forms, since the Load overloads on the
                    // connection pass null.
                    return Connection.Load<T>(Criteria, OrderByList.ToArray(), Size, Index);
                }
                else
                {
                    return Connection.Load<T>(Criteria, OrderByList.ToArray());
                }
            }


            /// <summary>
            /// Count all by this criteria.
            /// </summary>
            /// <returns>int</returns>
            public int Count()
            {
                // Only the criteria is used; ordering and paging have no effect on the count.
                return Connection.Count<T>(Criteria);
            }
        }

        /// <summary>
        /// Objects are held until Save and kept afterwards, so a second Save writes every object
        /// again.
        /// </summary>
        public class Saver<T>
        {
            /// <summary>
            /// Connection that the object will create together with DbConnection,Transaction,Config.
            /// </summary>
            public POConnection Connection { get; internal set; }

            public List<T> ObjectList { get; internal set; }


            public Saver(POConnection connection)
            {
                Connection = connection;
                ObjectList = new List<T>();
            }

            public Saver<T> Add(T obj)
            {
                ObjectList.Add(obj);
                return this;
            }

            public Saver<T> AddRange(IEnumerable<T> range)
            {
                ObjectList.AddRange(range);
                return this;
            }

            /// <summary>
            /// Save without return value.
            /// </summary>
            public void Save()
            {
                // The explicit type argument matters here. Without it, C# would infer T as List<T>
                // and pick the single-object Save, treating the whole list as one entity. With T
                // fixed, a List<T> is not a T, so the IEnumerable<T> overload is used.
                Connection.Save<T>(ObjectList);
            }
        }

        public class Deleter<T>
        {
            /// <summary>
            /// Connection that the object will create together with DbConnection,Transaction,Config.
            /// </summary>
            public POConnection Connection { get; internal set; }

            public List<T> ObjectList { get; internal set; }

            public List<BaseCriteria> CriteriaList { get; internal set; }


            public Deleter(POConnection connection)
            {
                Connection = connection;
                ObjectList = new List<T>();
                CriteriaList = new List<BaseCriteria>();
            }

            public Deleter<T> Add(T obj)
            {
                ObjectList.Add(obj);
                return this;
            }

            public Deleter<T> AddRange(IEnumerable<T> range)
            {
                ObjectList.AddRange(range);
                return this;
            }

            public Deleter<T> AddCriteria(BaseCriteria criteria)
            {
                CriteriaList.Add(criteria);
                return this;
            }

            public void Delete()
            {
                // Listed objects are deleted first, then each criteria in the order it was added.
                // The explicit type argument selects the IEnumerable<T> overload for the same
                // reason as in Saver.Save.
                Connection.Delete<T>(ObjectList);
                foreach (var criteria in CriteriaList)
                    Connection.Delete<T>(criteria);
            }
        }
    }
}
