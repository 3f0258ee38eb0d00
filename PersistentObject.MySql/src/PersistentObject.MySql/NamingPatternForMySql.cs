/*
 * Wraps table names, column names and their aliases in MySQL backticks, while the alias text
 * itself comes from GetTableAlias and GetColumnAlias in the base pattern.
 */
using PersistentObject.Common;
using PersistentObject.Common.Schema;

namespace PersistentObject.MySql
{
    /// <summary>
    /// MySQL quotes names with backticks.
    /// </summary>
    public class NamingPatternForMySql : BaseDialectNamingPattern
    {
        /// <summary>
        /// Uses the real table name, not its alias, so table Course and column Code give
        /// `Course`.`Code`.
        /// </summary>
        public override string GetColumnNameWithTableNameInQuote(Column column)
        {
            return string.Format("`{0}`.`{1}`", column.Table.TableName, column.ColumnName);
        }

        /// <summary>
        /// Has the same form as above but is qualified by the table alias, for queries that alias
        /// their tables.
        /// </summary>
        public override string GetColumnNameWithTableAliasInQuote(Column column)
        {
            return string.Format("`{0}`.`{1}`", GetTableAlias(column.Table), column.ColumnName);
        }

        public override string GetColumnNameInQuote(Column column)
        {
            return string.Format("`{0}`", column.ColumnName);
        }

        public override string GetColumnAliasInQuote(Column column)
        {
            return string.Format("`{0}`", GetColumnAlias(column));
        }

        public override string GetTableNameInQuote(Table table)
        {
            return string.Format("`{0}`", table.TableName);
        }

        public override string GetTableAliasInQuote(Table table)
        {
            return string.Format("`{0}`", GetTableAlias(table));
        }
    }
}
