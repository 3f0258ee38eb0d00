/*
 * Abstract base for database-specific dialects. Subclasses supply the provider objects:
 * connections, transactions, commands, adapters, parameters and key retrieval. This class builds
 * SQL text and parameter lists from mapped schema tables. Each SQL helper turns the entity type
 * into a Table through SchemaHelper and hands the work to a BaseSqlCreator. The parameter helpers
 * walk either a criteria tree or the table's columns, name each parameter through NamingPattern
 * and normalize each value through DataPattern. A parameter is attached to a command only when its
 * name occurs in CommandText, so the SQL and the parameters must come from the same NamingPattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using PersistentObject.Common.Schema;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Sorts;

namespace PersistentObject.Common
{
    /// <summary>
    /// Derived dialects implement the abstract provider factories and may override the virtual SQL
    /// and parameter builders.
    /// </summary>
    public abstract class BaseDialect
    {
        public abstract IDbConnection CreateConnection(string connectionString);
        public abstract IDbTransaction CreateTransaction(IDbConnection connection);
        public abstract IDbCommand CreateCommand(IDbTransaction transaction, string sql);
        public abstract IDbCommand CreateCommand(IDbConnection connection, string sql);
        public abstract IDbDataAdapter CreateAdapter(IDbConnection connection, string sql);

        public abstract IDbDataParameter CreateParameter();
        public abstract object RetrieveKeyValue<T>(IDataReader reader, IDbCommand command);

        /// <summary>
        /// The schema helper turns entity types into Table mappings; every generic method below
        /// starts from it.
        /// </summary>
        public Schema.SchemaHelper SchemaHelper { get; internal set; }
        
        /// <summary>
        /// Both initializers are virtual and are called from the base constructor. An override
        /// therefore runs before the derived constructor's body and must not rely on fields that
        /// body sets.
        /// </summary>
        public BaseDialect(SchemaConfig config)
        {
            this.SchemaHelper = new Schema.SchemaHelper(config);
            InitializeNamingPattern();
            InitializeDataPattern();
        }

        public BaseDialect()
        {
            this.SchemaHelper = new Schema.SchemaHelper();
            InitializeNamingPattern();
            InitializeDataPattern();
        }

        public BaseDialectNamingPattern NamingPattern { get; protected set; }
        public BaseDialectDataPattern DataPattern { get; protected set; }

        /// <summary>
        /// Override to supply a dialect-specific naming pattern, for example different quoting or
        /// aliases.
        /// </summary>
        protected virtual void InitializeNamingPattern()
        {
            this.NamingPattern = new BaseDialectNamingPattern();
        }

        /// <summary>
        /// Override to supply dialect-specific value conversion, DbType mapping or a different
        /// minimum date.
        /// </summary>
        protected virtual void InitializeDataPattern()
        {
            this.DataPattern = new BaseDialectDataPattern();
        }

        /// <summary>
        /// Override to plug in a dialect-specific criteria creator for the given main table.
        /// </summary>
        public virtual BaseCriteriaCreator GetCriteriaCreator(Table mainTable)
        {
            return new BaseCriteriaCreator(mainTable, this);
        }

        /// <summary>
        /// Resolves through the Type overload to the Table overload, so overriding only the Table
        /// overload changes the creator for all three.
        /// </summary>
        public BaseSqlCreator GetSqlCreator<T>()
        {
            return GetSqlCreator(typeof(T));
        }

        /// <summary>
        /// CreateTable maps the CLR type to a Table; the result becomes the main table of the SQL
        /// creator.
        /// </summary>
        public BaseSqlCreator GetSqlCreator(Type type)
        {
            var mainTable = this.SchemaHelper.CreateTable(type);
            return GetSqlCreator(mainTable);
        }

        /// <summary>
        /// Override to return a dialect-specific BaseSqlCreator, for example one with different
        /// paging syntax.
        /// </summary>
        public virtual BaseSqlCreator GetSqlCreator(Table mainTable)
        {   
            var creator = new BaseSqlCreator(mainTable, this);
            return creator;
        }

        /// <summary>
        /// The paging arguments pass unchanged to CreateSelectSql; their interpretation belongs to
        /// the SQL creator.
        /// </summary>
        public virtual string CreateLoadSql<T>(BaseCriteria criteria, OrderBy[] orderBys, int pageSize, int pageIndex)
        {
            var sqlCreator = this.GetSqlCreator<T>();
            var sql = sqlCreator.CreateSelectSql(criteria, orderBys, pageSize, pageIndex);
            return sql;
        }

        public virtual string CreateLoadSql<T>(BaseCriteria criteria, OrderBy[] orderBys)
        {
            var sqlCreator = this.GetSqlCreator<T>();
            var sql = sqlCreator.CreateSelectSql(criteria, orderBys);
            return sql;
        }

        /// <summary>
        /// Builds a count query for T, filtered by the criteria.
        /// </summary>
        public virtual string CreateCountSql<T>(BaseCriteria criteria)
        {
            var sqlCreator = this.GetSqlCreator<T>();
            var sql = sqlCreator.CreateCountSql(criteria);
            return sql;
        }

        public virtual string GetInsertSql<T>()
        {
            var sqlCreator = this.GetSqlCreator<T>();
            var sql = sqlCreator.CreateInsertSql();
            return sql;
        }

        public virtual string GetUpdateSql<T>()
        {
            var sqlCreator = this.GetSqlCreator<T>();
            var sql = sqlCreator.CreateUpdateSql();
            return sql;
        }

        /// <summary>
        /// Its key parameter is supplied by PrepareExistingParameters.
        /// </summary>
        public virtual string GetIsExistingSql<T>()
        {
            var sqlCreator = this.GetSqlCreator<T>();
            var sql = sqlCreator.CreateIsExistingSql();
            return sql;
        }

        /// <summary>
        /// Its parameters come from PrepareCriteriaParameters, whose names are derived from the
        /// same criteria's operand values.
        /// </summary>
        public virtual string GetDeleteSql<T>(BaseCriteria criteria)
        {
            var sqlCreator = this.GetSqlCreator<T>();
            var sql = sqlCreator.CreateDeleteSql(criteria);
            return sql;
        }

        /// <summary>
        /// Its parameters come from PrepareDeleteParameters, which reads the values from an object
        /// instance.
        /// </summary>
        public virtual string GetDeleteSql<T>()
        {
            var sqlCreator = this.GetSqlCreator<T>();
            var sql = sqlCreator.CreateDeleteSql();
            return sql;
        }

        /// <summary>
        /// Collects every literal operand in the criteria tree by breadth-first traversal with a
        /// queue. Binary sides are read Left then Right, Between operands A, B, C, and In values in
        /// list order; And/Or children, the Not's hosted criteria and a non-null Exists inner
        /// criteria are queued for later. Example: And(x=v1, Or(y=v2), z=v3) yields v1, v3, v2. A
        /// null root, or any criteria type not listed, matches no branch and contributes nothing.
        /// An operand referenced twice is added twice.
        /// </summary>
        public virtual IEnumerable<OperandValue> GetOperandValues(BaseCriteria criteria)
        {
            var list = new List<OperandValue>();

            var queue = new Queue<BaseCriteria>();
            queue.Enqueue(criteria);

            while (queue.Count() > 0)
            {
                var current = queue.Dequeue();

                if (current is BinaryCriteria)
                {
                    var bicriteria = current as BinaryCriteria;

                    if (bicriteria.Left is OperandValue)
                    {
                        list.Add(bicriteria.Left as OperandValue);
                    }

                    // A decorator wraps an operand; only its InnerOperandValue becomes a
                    // parameter, and a decorator without one contributes nothing.
                    if (bicriteria.Left is OperandDecorator && ((bicriteria.Left) as OperandDecorator).InnerOperandValue != null)
                    {
                        list.Add(((bicriteria.Left) as OperandDecorator).InnerOperandValue);
                    }

                    if (bicriteria.Right is OperandValue)
                    {
                        list.Add(bicriteria.Right as OperandValue);
                    }

                    if (bicriteria.Right is OperandDecorator && ((bicriteria.Right) as OperandDecorator).InnerOperandValue != null)
                    {
                        list.Add(((bicriteria.Right) as OperandDecorator).InnerOperandValue);
                    }
                }

                else if (current is BetweenCriteria)
                {
                    var bicriteria = current as BetweenCriteria;

                    if (bicriteria.A is OperandValue)
                    {
                        list.Add(bicriteria.A as OperandValue);
                    }

                    if (bicriteria.A is OperandDecorator && ((bicriteria.A) as OperandDecorator).InnerOperandValue != null)
                    {
                        list.Add(((bicriteria.A) as OperandDecorator).InnerOperandValue);
                    }

                    if (bicriteria.B is OperandValue)
                    {
                        list.Add(bicriteria.B as OperandValue);
                    }

                    if (bicriteria.B is OperandDecorator && ((bicriteria.B) as OperandDecorator).InnerOperandValue != null)
                    {
                        list.Add(((bicriteria.B) as OperandDecorator).InnerOperandValue);
                    }

                    if (bicriteria.C is OperandValue)
                    {
                        list.Add(bicriteria.C as OperandValue);
                    }

                    if (bicriteria.C is OperandDecorator && ((bicriteria.C) as OperandDecorator).InnerOperandValue != null)
                    {
                        list.Add(((bicriteria.C) as OperandDecorator).InnerOperandValue);
                    }
                }

                else if (current is InCriteria)
                {
                    // PropertyName In (OperandValue, OperandValue, ...)
                    var incriteria = current as InCriteria;
                    foreach (var op in incriteria.Values)
                    {
                        if (op is OperandValue)
                        {
                            list.Add(op as OperandValue);
                        }

                        if (op is OperandDecorator && ((op) as OperandDecorator).InnerOperandValue != null)
                        {
                            list.Add(((op) as OperandDecorator).InnerOperandValue);
                        }
                    }
                }

                else if (current is AndCriteria)
                {
                    var comcriteria = current as AndCriteria;
                    // and
                    foreach (var criteria0 in comcriteria.CriteriaList)
                    {
                        queue.Enqueue(criteria0);
                    }
                }
                else if (current is OrCriteria)
                {
                    var comcriteria = current as OrCriteria;
                    // or
                    foreach (var criteria0 in comcriteria.CriteriaList)
                    {
                        queue.Enqueue(criteria0);
                    }
                }
                else if (current is NotCriteria)
                {
                    var comcriteria = current as NotCriteria;

                    // A null HostedCriteria is still queued, but when dequeued it matches no
                    // branch and is skipped.
                    queue.Enqueue(comcriteria.HostedCriteria);
                }
                else if (current is ExistsCriteria)
                {
                    var escriteria = current as ExistsCriteria;

                    if (escriteria.InnerCriteria != null)
                    {
                        queue.Enqueue(escriteria.InnerCriteria);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns one parameter per operand value in GetOperandValues order, or an empty list when
        /// criteria is null.
        /// </summary>
        public virtual IEnumerable<IDataParameter> PrepareCriteriaParameters<T>(BaseCriteria criteria)
        {
            var list = new List<IDataParameter>();

            if (criteria != null)
            {

                var mainTable = this.SchemaHelper.CreateTable<T>();
                var cc = this.GetCriteriaCreator(mainTable);

                var values = GetOperandValues(criteria);

                foreach (var value in values)
                {
                    var dp = this.CreateParameter();

                    // The name must equal the placeholder the SQL creator wrote for this operand,
                    // which is why both sides use NamingPattern.
                    dp.ParameterName = this.NamingPattern.GetOperandValueParameterName(value);
                    dp.Value = value.Value;
                    // DbType is set only for non-null values; a null becomes DBNull.Value below
                    // and keeps the provider's default DbType.
                    if (value.Value != null)
                    {
                        dp.DbType = DataPattern.GetDbType(value.Value.GetType());
                    }

                    // Validate replaces null with DBNull.Value and raises a DateTime earlier than
                    // the minimum (1970-01-01 in the base pattern) to that minimum.
                    dp.Value = this.DataPattern.Validate(dp.Value);

                    list.Add(dp);
                }
            }

            return list;
        }

        /// <summary>
        /// Supplies only the key column's value, using the save-parameter naming, for the query
        /// from GetIsExistingSql.
        /// </summary>
        public virtual void PrepareExistingParameters<T>(IDbCommand command, T obj)
        {
            var mainTable = this.SchemaHelper.CreateTable<T>();
            var sql = command.CommandText;
            var pk = CreateSaveParameter(mainTable.KeyColumn, obj);

            // The name is searched as a substring of the command text, so the parameter is added
            // only when the generated SQL refers to it.
            if (sql.IndexOf(pk.ParameterName) >= 0)
            {
                command.Parameters.Add(pk);
            }
        }

        /// <summary>
        /// CommandText must already be set; only parameters whose names occur in it are added.
        /// </summary>
        public virtual void PrepareSaveParameters<T>(IDbCommand command, T obj)
        {
            var mainTable = this.SchemaHelper.CreateTable<T>();

            var sql = command.CommandText;

            var pk = CreateSaveParameter(mainTable.KeyColumn, obj);
            // InputOutput lets the provider write a value back into the key parameter after
            // execution, while the object's current key is still sent in.
            pk.Direction = ParameterDirection.InputOutput;

            if (sql.IndexOf(pk.ParameterName) >= 0)
            {
                command.Parameters.Add(pk);
            }

            // Each mapped column gets a parameter built from obj, then it is dropped if the SQL
            // does not use that name.
            foreach (var column in mainTable.ColumnList)
            {
                var p = CreateSaveParameter(column, obj);

                if (sql.IndexOf(p.ParameterName) >= 0)
                {
                    command.Parameters.Add(p);
                }
            }
        }

        /// <summary>
        /// Unlike the save path, each name is tested against the SQL before the parameter is built,
        /// so property values are read only for columns the statement uses.
        /// </summary>
        public virtual void PrepareDeleteParameters<T>(IDbCommand command, T obj)
        {
            var mainTable = this.SchemaHelper.CreateTable<T>();

            var sql = command.CommandText;

            var key = NamingPattern.GetDeleteParameterName(mainTable.KeyColumn);

            if (sql.IndexOf(key) >= 0)
            {
                var pk = CreateDeleteParameter(mainTable.KeyColumn, obj);
                command.Parameters.Add(pk);
            }

            foreach (var column in mainTable.ColumnList)
            {
                key = NamingPattern.GetDeleteParameterName(column);

                if (sql.IndexOf(key) >= 0)
                {
                    var p = CreateDeleteParameter(column, obj);
                    command.Parameters.Add(p);
                }
            }
        }

        /// <summary>
        /// The value is taken in one of three ways. For a foreign-key column it is the referenced
        /// object's key: with Order.Customer referring to a Customer whose Id is 42, the parameter
        /// is 42, typed by the Id property. A column with a convertor uses PersistFrom and the
        /// convertor's DbType. Otherwise the raw property value is used, typed by the property's
        /// CLR type.
        /// </summary>
        public virtual IDataParameter CreateSaveParameter(Column column, object obj)
        {
            var p = CreateParameter();
            p.ParameterName = NamingPattern.GetSaveParameterName(column);

            object value;

            if (column.IsForeignKeyColumn)
            {
                value = column.Property.GetValue(obj);
                // A null reference yields a null value, which Validate turns into DBNull.Value.
                p.Value = value == null ? null : column.ForeignTable.KeyColumn.Property.GetValue(value);
                p.DbType = DataPattern.GetDbType(column.ForeignTable.KeyColumn.Property.PropertyType);
            }
            else
            {
                if (column.Convertor != null)
                {
                    value = column.Property.GetValue(obj);
                    p.Value = column.Convertor.PersistFrom(value);
                    p.DbType = column.Convertor.GetDbType();
                }
                else
                {
                    p.Value = column.Property.GetValue(obj);
                    p.DbType = DataPattern.GetDbType(column.Property.PropertyType);
                }
            }

            p.Value = this.DataPattern.Validate(p.Value);

            return p;
        }

        /// <summary>
        /// Reads values exactly as CreateSaveParameter does; only the parameter name comes from
        /// GetDeleteParameterName.
        /// </summary>
        public virtual IDataParameter CreateDeleteParameter(Column column, object obj)
        {
            var p = CreateParameter();
            p.ParameterName = NamingPattern.GetDeleteParameterName(column);

            object value;

            if (column.IsForeignKeyColumn)
            {
                value = column.Property.GetValue(obj);
                p.Value = value == null ? null : column.ForeignTable.KeyColumn.Property.GetValue(value);
                p.DbType = DataPattern.GetDbType(column.ForeignTable.KeyColumn.Property.PropertyType);
            }
            else
            {

                if (column.Convertor != null)
                {
                    value = column.Property.GetValue(obj);
                    p.Value = column.Convertor.PersistFrom(value);
                    p.DbType = column.Convertor.GetDbType();
                }
                else
                {
                    p.Value = column.Property.GetValue(obj);
                    p.DbType = DataPattern.GetDbType(column.Property.PropertyType);
                }
            }

            p.Value = this.DataPattern.Validate(p.Value);

            return p;
        }
    }
}
