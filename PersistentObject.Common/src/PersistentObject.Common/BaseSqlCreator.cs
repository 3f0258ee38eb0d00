/*
 * Turns one mapped table into SQL text for counting, selecting (plain or paged), exists
 * subqueries, inserting, updating, key existence checks and deleting. Construction stores the
 * table and dialect, then collects every foreign key column reachable from the table,
 * breadth-first. The select and from builders walk that list in the same order, so each reached
 * table adds its columns to the select list and one left join to the from list. The dialect's
 * naming pattern supplies quoted names, aliases and parameter names, and its criteria creator
 * turns a criteria tree into the where text. Paging, bracketed aliases and scope_identity() follow
 * T-SQL syntax.
 */
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Schema;
using PersistentObject.Common.Sorts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PersistentObject.Common
{
    /// <summary>
    /// The constructors set MainTable, Dialect and ForeignColumnList, and the Create methods only
    /// read them, so one instance can produce any number of statements for the same table.
    /// </summary>
    public class BaseSqlCreator
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the main table.
        /// </summary>
        /// <value>The main table.</value>
        public Table MainTable { get; protected set; }

        /// <summary>
        /// Gets or sets the dialect.
        /// </summary>
        /// <value>The dialect.</value>
        public BaseDialect Dialect { get; protected set; }

        /// <summary>
        /// Gets or sets the foreign column list.
        /// </summary>
        /// <value>The foreign column list.</value>
        public List<Column> ForeignColumnList { get; protected set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseSqlCreator"/> class.
        /// </summary>
        /// <param name="mainTable">The main table.</param>
        /// <param name="dialect">The dialect.</param>
        public BaseSqlCreator(Table mainTable, BaseDialect dialect)
        {
            this.MainTable = mainTable;
            this.Dialect = dialect;
            // Must run after MainTable is assigned, because the walk starts from
            // MainTable.ColumnList.
            this.RetrieveForeignColumnList();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseSqlCreator"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="dialect">The dialect.</param>
        public BaseSqlCreator(Type type, BaseDialect dialect)
        {
            // The table schema is built from the type by the dialect's schema helper before the
            // dialect itself is stored.
            this.MainTable = dialect.SchemaHelper.CreateTable(type);
            this.Dialect = dialect;
            this.RetrieveForeignColumnList();
        }

        #endregion Constructors

        #region Select

        /// <summary>
        /// Creates the count sql.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <returns>System.String.</returns>
        public virtual string CreateCountSql(BaseCriteria criteria)
        {
            StringBuilder sql = new StringBuilder();

            // The from lines include a left join for every foreign table, so the count runs over
            // the joined rows and criteria may refer to columns of those tables.
            sql.Append("select count(1) from").AppendLine();

            string fromClauseLines = this.GetFromClauseLines();
            sql.Append(fromClauseLines).AppendLine();

            // Only null skips the where block; any non-null criteria always emits "where" followed
            // by the criteria creator's text.
            if (criteria != null)
            {
                BaseCriteriaCreator criteriaCreator = this.Dialect.GetCriteriaCreator(this.MainTable);
                string criteriaClause = criteriaCreator.GetCriteriaClause(criteria);
                sql.Append("where ").AppendLine();
                sql.Append(criteriaClause).AppendLine();
            }

            string result = sql.ToString();
            return result;
        }

        /// <summary>
        /// Creates the select sql.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <param name="orderBys">The order bys.</param>
        /// <returns>System.String.</returns>
        public virtual string CreateSelectSql(BaseCriteria criteria, OrderBy[] orderBys)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("select").AppendLine();

            string selectClauseLines = this.GetSelectClauseLines();
            // The select lines already end in newlines and carry their own commas, so nothing is
            // appended after them.
            sql.Append(selectClauseLines);

            sql.Append("from").AppendLine();
            string fromClauseLines = this.GetFromClauseLines();
            sql.Append(fromClauseLines).AppendLine();

            if (criteria != null)
            {
                BaseCriteriaCreator criteriaCreator = this.Dialect.GetCriteriaCreator(this.MainTable);
                string criteriaClause = criteriaCreator.GetCriteriaClause(criteria);
                sql.Append("where ").AppendLine();
                sql.Append(criteriaClause).AppendLine();
            }

            // Each ordering item is rendered by the order-by creator and joined with commas, e.g.
            // two items give "order by", a newline, then "a,b".
            if (orderBys != null && orderBys.Count() > 0)
            {
                BaseOrderByCreator orderByCreator = new BaseOrderByCreator(this.MainTable, this.Dialect);
                sql.Append("order by ").AppendLine();
                for (int i = 0; i < orderBys.Count(); i++)
                {
                    var orderBy = orderBys[i];
                    string orderByClause = orderByCreator.GetOrderByClause(orderBy);
                    if (i > 0)
                    {
                        sql.Append(",");
                    }
                    sql.Append(orderByClause);
                }
                sql.AppendLine();
            }

            string result = sql.ToString();
            return result;
        }

        /// <summary>
        /// Creates the select sql.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <param name="orderBys">The order bys.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns>System.String.</returns>
        public virtual string CreateSelectSql(BaseCriteria criteria, OrderBy[] orderBys, int pageSize, int pageIndex)
        {
            StringBuilder sql = new StringBuilder();

            // The full select becomes a derived table, so the row number computed inside can be
            // filtered by the outer where.
            sql.Append("select * from (").AppendLine();
            sql.Append("select").AppendLine();

            string selectClauseLines = this.GetSelectClauseLines();
            sql.Append(selectClauseLines);

            // Starts with a comma because the last select line is written without one.
            sql.Append(",row_number() over (order by ");
            if (orderBys != null && orderBys.Count() > 0)
            {
                BaseOrderByCreator orderByCreator = new BaseOrderByCreator(this.MainTable, this.Dialect);
                for (int i = 0; i < orderBys.Count(); i++)
                {
                    var orderBy = orderBys[i];
                    string orderByClause = orderByCreator.GetOrderByClause(orderBy);
                    if (i > 0)
                    {
                        sql.Append(",");
                    }
                    sql.Append(orderByClause);
                }
                sql.AppendLine();
            }
            else
            {
                // row_number() needs an order by, so a constant subquery is used when no ordering
                // is given, which leaves the row order unspecified.
                sql.Append("(select 1)").AppendLine();
            }

            sql.Append(") as [__PAGING__]").AppendLine();

            sql.Append("from").AppendLine();
            string fromClauseLines = this.GetFromClauseLines();
            // The from lines already end in a newline, so no extra line break is added before the
            // optional where.
            sql.Append(fromClauseLines);

            if (criteria != null)
            {
                BaseCriteriaCreator criteriaCreator = this.Dialect.GetCriteriaCreator(this.MainTable);
                string criteriaClause = criteriaCreator.GetCriteriaClause(criteria);
                sql.Append("where ").AppendLine();
                sql.Append(criteriaClause).AppendLine();
            }

            // Closes the derived table and names it X, since a derived table needs an alias.
            sql.Append(")X").AppendLine();

            // pageIndex is zero-based and both bounds are inclusive, e.g. pageIndex 2 with
            // pageSize 10 gives "between 21 and 30", and pageIndex 0 gives 1 to pageSize.
            var pagingClause = string.Format("where [__PAGING__] between {0} and {1}", (pageIndex * pageSize) + 1, (pageIndex + 1) * pageSize);
            sql.Append(pagingClause).AppendLine();

            string result = sql.ToString();
            return result;
        }

        /// <summary>
        /// Builds "select 1" with the joined from lines and an optional where, so the text can
        /// serve as the body of an exists test.
        /// </summary>
        public virtual string CreateInnerExistsSql(BaseCriteria criteria)
        {
            var sql = new StringBuilder();
            sql.Append("select 1").AppendLine();
            sql.Append("from").AppendLine();
            string fromClauseLines = this.GetFromClauseLines();
            sql.Append(fromClauseLines).AppendLine();
            if (criteria != null)
            {
                BaseCriteriaCreator criteriaCreator = this.Dialect.GetCriteriaCreator(this.MainTable);
                var criteriaClause = criteriaCreator.GetCriteriaClause(criteria);
                sql.Append("where ").AppendLine();
                sql.Append(criteriaClause).AppendLine();
            }
            var result = sql.ToString();
            return result;

        }

        /// <summary>
        /// Retrieves the foreign column list.
        /// </summary>
        protected virtual void RetrieveForeignColumnList()
        {
            // Breadth-first walk: the main table's foreign key columns are queued first, and each
            // dequeued column queues the foreign key columns of the table it points to. For
            // example, if A points to B and B points to C, the list becomes [A's column to B, B's
            // column to C].
            this.ForeignColumnList = new List<Column>();
            var queue = new Queue<Column>();
            // Only columns flagged IsForeignKeyColumn are followed, and each one found is added to
            // the list in queue order.
            foreach (var item in this.MainTable.ColumnList.FindAll(item => item.IsForeignKeyColumn == true))
            {
                queue.Enqueue(item);
            }
            while (queue.Count() > 0)
            {
                var column = queue.Dequeue();
                this.ForeignColumnList.Add(column);
                var table = column.ForeignTable;
                foreach (var item in table.ColumnList.FindAll(item => item.IsForeignKeyColumn == true))
                {
                    queue.Enqueue(item);
                }
            }
        }

        /// <summary>
        /// Gets the select clause lines.
        /// </summary>
        /// <returns>System.String.</returns>
        protected virtual string GetSelectClauseLines()
        {
            StringBuilder clause = new StringBuilder();

            //main table.
            var mainTableLines = this.GetSingleSelectClauseLinesBySingleTable(this.MainTable, this.ForeignColumnList.Count > 0);
            foreach (var line in mainTableLines)
            {
                clause.Append(line).AppendLine();
            }

            //extra tables.
            for (int i = 0; i < this.ForeignColumnList.Count; i++)
            {
                var column = this.ForeignColumnList[i];
                var table = column.ForeignTable;
                // A foreign table's last column gets a comma unless it is the final foreign table,
                // so every column line except the very last ends with a comma.
                var foreignTableLines = this.GetSingleSelectClauseLinesBySingleTable(table, i < this.ForeignColumnList.Count - 1);
                foreach (var line in foreignTableLines)
                {
                    clause.Append(line).AppendLine();
                }
            }

            var result = clause.ToString();
            return result;
        }

        /// <summary>
        /// Gets the single select clause lines by single table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="hasExtraForeignTable">if set to <c>true</c> [has extra foreign table].</param>
        /// <returns>IEnumerable&lt;System.String&gt;.</returns>
        protected virtual IEnumerable<string> GetSingleSelectClauseLinesBySingleTable(Table table, bool hasExtraForeignTable)
        {
            List<string> result = new List<string>();
            // Only columns with Load set are listed after the key column, and the key column is
            // always emitted first.
            var loadColumnList = table.ColumnList.FindAll(item => item.Load);

            string keyColumnLine = this.GetSingleSelectClauseLine(table.KeyColumn);
            // The key line is left without a comma only when it is the last line of the whole
            // list, that is, when the table has no Load columns and no table follows.
            bool hasSplit = (!hasExtraForeignTable) && (loadColumnList.Count == 0);
            if (!hasSplit)
            {
                keyColumnLine += ",";
            }
            result.Add(keyColumnLine);

            for (int i = 0; i < loadColumnList.Count; i++)
            {
                var column = loadColumnList[i];
                string columnLine = this.GetSingleSelectClauseLine(column);
                // Example: two Load columns and no following table give "key,", "c1," and "c2".
                hasSplit = (!hasExtraForeignTable) && (i == loadColumnList.Count - 1);
                if (!hasSplit)
                {
                    columnLine += ",";
                }
                result.Add(columnLine);
            }

            return result;

        }

        /// <summary>
        /// Gets the single select clause line.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>System.String.</returns>
        protected virtual string GetSingleSelectClauseLine(Column column)
        {
            // Each line has the form "<alias-qualified column> as <column alias>", both strings
            // coming from the naming pattern.
            string columnName = this.Dialect.NamingPattern.GetColumnNameWithTableAliasInQuote(column);
            string columnAlias = this.Dialect.NamingPattern.GetColumnAliasInQuote(column);

            string result = string.Format("{0} as {1}", columnName, columnAlias);
            return result;
        }

        /// <summary>
        /// Gets from clause lines.
        /// </summary>
        /// <returns>System.String.</returns>
        protected virtual string GetFromClauseLines()
        {
            StringBuilder clause = new StringBuilder();

            //main table.
            var firstLine = this.GetMainFromClauseLine();
            clause.Append(firstLine).AppendLine();

            //extra tables.
            for (int i = 0; i < this.ForeignColumnList.Count; i++)
            {
                var column = this.ForeignColumnList[i];
                var nextLine = this.GetForeignFromClauseLine(column);
                clause.Append(nextLine).AppendLine();
            }

            var result = clause.ToString();
            return result;
        }

        /// <summary>
        /// Gets the main from clause line.
        /// </summary>
        /// <returns>System.String.</returns>
        protected virtual string GetMainFromClauseLine()
        {
            //xxx.table_name as aliase
            string tableName = this.Dialect.NamingPattern.GetTableNameInQuote(this.MainTable);
            string tableAlias = this.Dialect.NamingPattern.GetTableAliasInQuote(this.MainTable);

            // The main table is written as "name alias", with no "as" keyword.
            string result = string.Format("{0} {1}", tableName, tableAlias);
            return result;
        }

        /// <summary>
        /// Gets the foreign from clause line.
        /// </summary>
        /// <param name="foreignColumn">The foreign column.</param>
        /// <returns>System.String.</returns>
        protected virtual string GetForeignFromClauseLine(Column foreignColumn)
        {
            var thisTable = foreignColumn.Table;
            var otherTable = foreignColumn.ForeignTable;

            //left join dbo.table2 table2Alias on table2Alias.table2Id = table1Alias.id1
            string otherTableName = this.Dialect.NamingPattern.GetTableNameInQuote(otherTable);
            string otherTableAlias = this.Dialect.NamingPattern.GetTableAliasInQuote(otherTable);
            string otherColumnName = this.Dialect.NamingPattern.GetColumnNameWithTableAliasInQuote(otherTable.KeyColumn);
            string thisColumnName = this.Dialect.NamingPattern.GetColumnNameWithTableAliasInQuote(foreignColumn);

            // A left join keeps main table rows whose foreign key has no matching row; the joined
            // table's key is compared with the foreign key column.
            string result = string.Format("left join {0} {1} on {2} = {3}", otherTableName, otherTableAlias, otherColumnName, thisColumnName);
            return result;
        }

        #endregion Select

        #region Insert

        /// <summary>
        /// Creates the insert sql.
        /// </summary>
        /// <returns>System.String.</returns>
        public virtual string CreateInsertSql()
        {
            string idParameterName = this.Dialect.NamingPattern.GetSaveParameterName(this.MainTable.KeyColumn);
            var saveColumnList = this.MainTable.ColumnList.FindAll(item => item.Save);

            StringBuilder sql = new StringBuilder();

            string tableNameInQuote = this.Dialect.NamingPattern.GetTableNameInQuote(this.MainTable);
            sql.Append(string.Format("insert into {0}", tableNameInQuote));

            //columns
            sql.Append("(");
            if (!this.MainTable.KeyColumn.IsAutoGenerated)
            {
                string idColumnName = this.Dialect.NamingPattern.GetColumnNameInQuote(this.MainTable.KeyColumn);
                sql.Append(string.Format("{0}", idColumnName));
                if (saveColumnList.Count() > 0)
                {
                    sql.Append(",");
                }
            }

            // Only columns with Save set are written, using unqualified names because the insert
            // has no table alias; the values list below repeats the same order.
            for (int i = 0; i < saveColumnList.Count(); i++)
            {
                var column = saveColumnList[i];
                string columnName = this.Dialect.NamingPattern.GetColumnNameInQuote(column);
                if (i != 0)
                {
                    sql.Append(",");
                }
                sql.Append(string.Format("{0}", columnName));
            }
            sql.Append(")").AppendLine();

            sql.Append("values(");
            if (!this.MainTable.KeyColumn.IsAutoGenerated)
            {
                sql.Append(idParameterName);
                if (saveColumnList.Count() > 0)
                {
                    sql.Append(",");
                }
            }

            for (int i = 0; i < saveColumnList.Count(); i++)
            {
                var column = saveColumnList[i];
                string saveParameterName = this.Dialect.NamingPattern.GetSaveParameterName(column);
                if (i != 0)
                {
                    sql.Append(",");
                }
                sql.Append(saveParameterName);
            }
            sql.Append(");").AppendLine();

            // For an identity key, the T-SQL assignment stores the value generated by this insert,
            // cast to int, into the key parameter.
            if (this.MainTable.KeyColumn.IsAutoGenerated)
            {
                sql.Append(string.Format("select {0} = cast(scope_identity() as int);", idParameterName));
            }
            sql.AppendLine();

            var result = sql.ToString();
            return result;
        }

        #endregion Insert

        #region Update

        /// <summary>
        /// Creates the update sql.
        /// </summary>
        /// <returns>System.String.</returns>
        public virtual string CreateUpdateSql()
        {
            string idParameterName = this.Dialect.NamingPattern.GetSaveParameterName(this.MainTable.KeyColumn);
            string tableNameInQuote = this.Dialect.NamingPattern.GetTableNameInQuote(this.MainTable);
            var saveColumnList = this.MainTable.ColumnList.FindAll(item => item.Save);

            StringBuilder sql = new StringBuilder();

            // Every Save column becomes a "column = parameter" line, separated by a comma and a
            // newline; the key column is not in the set list.
            sql.Append(string.Format("update {0} set", tableNameInQuote)).AppendLine();

            for (int i = 0; i < saveColumnList.Count(); i++)
            {
                if (i != 0)
                {
                    sql.Append(",").AppendLine();
                }
                var column = saveColumnList[i];
                string saveParameterName = this.Dialect.NamingPattern.GetSaveParameterName(column);
                string columnNameInQuote = this.Dialect.NamingPattern.GetColumnNameInQuote(column);
                string updateSetColumn = string.Format("{0} = {1}", columnNameInQuote, saveParameterName);

                sql.Append(updateSetColumn);
            }
            sql.AppendLine();

            string keyColumnNameInQuote = this.Dialect.NamingPattern.GetColumnNameInQuote(this.MainTable.KeyColumn);
            sql.Append(string.Format("where {0} = {1};", keyColumnNameInQuote, idParameterName));
            sql.AppendLine();

            // Assigns the matched row's key back to the key parameter; in T-SQL, if no row
            // matches, the assignment does not happen and the parameter keeps its value.
            sql.Append(string.Format("select {2} = {0} from {1} where {0} = {2};", keyColumnNameInQuote, tableNameInQuote, idParameterName));

            var result = sql.ToString();
            return result;
        }

        #endregion Update

        #region Count
        /// <summary>
        /// Creates the is existing sql.
        /// </summary>
        /// <returns>System.String.</returns>
        public virtual string CreateIsExistingSql()
        {
            string idParameterName = this.Dialect.NamingPattern.GetSaveParameterName(this.MainTable.KeyColumn);
            string tableNameInQuote = this.Dialect.NamingPattern.GetTableNameInQuote(this.MainTable);
            string keyColumnNameInQuote = this.Dialect.NamingPattern.GetColumnNameInQuote(this.MainTable.KeyColumn);

            StringBuilder sql = new StringBuilder();

            // Counts the rows of the main table alone, with no joins, whose key equals the key
            // parameter.
            sql.Append("select count(1)").AppendLine();
            sql.Append(string.Format("from {0}", tableNameInQuote)).AppendLine();
            sql.Append(string.Format("where {0} = {1}", keyColumnNameInQuote, idParameterName)).AppendLine();

            var result = sql.ToString();
            return result;
        }

        #endregion Count

        #region Delete
        /// <summary>
        /// Creates the delete sql.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <returns>System.String.</returns>
        public virtual string CreateDeleteSql(BaseCriteria criteria)
        {
            if (criteria == null)
            {
                // A null criteria falls back to deleting the single row identified by the key
                // parameter.
                return this.CreateDeleteSql();
            }

            string tableNameInQuote = this.Dialect.NamingPattern.GetTableNameInQuote(this.MainTable);
            string tableAliasInQuote = this.Dialect.NamingPattern.GetTableAliasInQuote(this.MainTable);

            StringBuilder sql = new StringBuilder();
            // T-SQL "delete alias from" form: the joins let the criteria use foreign table
            // columns, but rows are removed only from the main table named by the alias.
            sql.Append(string.Format("delete {0}", tableAliasInQuote)).AppendLine();
            sql.Append("from").AppendLine();

            string fromClauseLines = this.GetFromClauseLines();
            sql.Append(fromClauseLines);

            BaseCriteriaCreator criteriaCreator = this.Dialect.GetCriteriaCreator(this.MainTable);
            string criteriaClause = criteriaCreator.GetCriteriaClause(criteria);
            sql.Append("where ").AppendLine();
            sql.Append(criteriaClause).AppendLine();

            var result = sql.ToString();
            return result;
        }

        /// <summary>
        /// Creates the delete sql.
        /// </summary>
        /// <returns>System.String.</returns>
        public virtual string CreateDeleteSql()
        {
            string idParameterName = this.Dialect.NamingPattern.GetSaveParameterName(this.MainTable.KeyColumn);
            string tableNameInQuote = this.Dialect.NamingPattern.GetTableNameInQuote(this.MainTable);
            string tableAliasInQuote = this.Dialect.NamingPattern.GetTableAliasInQuote(this.MainTable);
            // The key is qualified by the table alias here, unlike in update and the existence
            // check, because the from lines may join other tables.
            string keyColumnNameInQuote = this.Dialect.NamingPattern.GetColumnNameWithTableAliasInQuote(this.MainTable.KeyColumn);

            StringBuilder sql = new StringBuilder();
            sql.Append(string.Format("delete {0}", tableAliasInQuote)).AppendLine();
            sql.Append("from").AppendLine();
            string fromClauseLines = this.GetFromClauseLines();
            sql.Append(fromClauseLines);
            sql.Append(string.Format("where {0} = {1}", keyColumnNameInQuote, idParameterName)).AppendLine();

            var result = sql.ToString();
            return result;
        }
        #endregion
    }
}
