using PersistentObject.Common;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Schema;
using PersistentObject.Common.Sorts;

namespace PersistentObject.MySql
{
    /// <summary>
    /// MySQL pages with limit, and reads the saved key with a plain select.
    /// </summary>
    public class SqlCreatorForMySql : BaseSqlCreator
    {
        public SqlCreatorForMySql(Table mainTable, BaseDialect dialect)
            : base(mainTable, dialect)
        {
        }

        public override string CreateSelectSql(BaseCriteria criteria, OrderBy[] orderBys, int pageSize, int pageIndex)
        {
            string sql = this.CreateSelectSql(criteria, orderBys);
            // Appended with no separator, so the base sql must end in whitespace; e.g. page size
            // 5, index 1 gives limit 5, 5, rows 6 to 10.
            return sql + string.Format("limit {0}, {1}", pageIndex * pageSize, pageSize);
        }

        /// <summary>
        /// The base ends the insert with T-SQL's "select @key = cast(scope_identity() as int);".
        /// </summary>
        public override string CreateInsertSql()
        {
            string idParameterName = this.Dialect.NamingPattern.GetSaveParameterName(this.MainTable.KeyColumn);
            string tsql = string.Format("select {0} = cast(scope_identity() as int);", idParameterName);
            // An exact text match: if the base wording changes, Replace does nothing and the T-SQL
            // reaches MySQL.
            return base.CreateInsertSql().Replace(tsql, "select last_insert_id();");
        }

        /// <summary>
        /// The base ends the update with T-SQL's "select @key = key from ...": here the key is selected as it is.
        /// </summary>
        public override string CreateUpdateSql()
        {
            string idParameterName = this.Dialect.NamingPattern.GetSaveParameterName(this.MainTable.KeyColumn);
            // The key then comes back as a result row for RetrieveKeyValue.
            return base.CreateUpdateSql().Replace(string.Format("select {0} = ", idParameterName), "select ");
        }
    }
}
