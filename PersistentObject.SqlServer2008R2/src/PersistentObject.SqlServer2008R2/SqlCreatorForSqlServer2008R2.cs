/*
 * Builds paged select statements for SQL Server. The inner select adds a row_number() column named
 * [__PAGING__], and an outer select keeps only the rows of the requested page. The column, from,
 * order and where text comes from base-class helpers and from order-by and criteria creators, all
 * built for the same main table and dialect.
 */
using System;
using System.Linq;
using System.Text;
using PersistentObject.Common;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Schema;
using PersistentObject.Common.Sorts;

namespace PersistentObject.SqlServer2008R2
{
    /// <summary>
    ///     檢索資料語法類別
    /// </summary>
    public class SqlCreatorForSqlServer2008R2 : BaseSqlCreator
    {
        public SqlCreatorForSqlServer2008R2(Table mainTable, BaseDialect dialect)
            : base(mainTable, dialect)
        {
        }

        public SqlCreatorForSqlServer2008R2(Type type, BaseDialect dialect)
            : base(type, dialect)
        {
        }

        /// <summary>
        /// pageIndex is zero-based, and criteria and orderBys may each be null.
        /// </summary>
        public override string CreateSelectSql(BaseCriteria criteria, OrderBy[] orderBys, int pageSize, int pageIndex)
        {
            var sb = new StringBuilder();

            sb.Append(@"select * from (").AppendLine();
            sb.Append(@"select").AppendLine();
            var columnLines = GetSelectClauseLines();
            sb.Append(columnLines);

            // The order-by clauses are joined with commas inside row_number's ordering, so page
            // boundaries follow the requested sort.
            sb.Append(",row_number() over (order by ");
            if (orderBys != null && orderBys.Count() > 0)
            {
                var orderByCreator = new BaseOrderByCreator(MainTable, Dialect);
                for (int k = 0; k < orderBys.Count(); k++)
                {
                    var orderBy = orderBys[k];
                    var line = orderByCreator.GetOrderByClause(orderBy);
                    if (k > 0)
                    {
                        sb.Append(",");
                    }

                    sb.Append(line);
                }
                sb.AppendLine();
            }
            else
            {
                // row_number requires an order by, so a constant subquery is used when no sort is
                // given, and the rows on each page are then in no guaranteed order.
                sb.Append(@"(select 1)").AppendLine();
            }
            sb.Append(") as [__PAGING__]").AppendLine();

            sb.Append(@"from").AppendLine();
            var tableLines = GetFromClauseLines();
            sb.Append(tableLines);

            // With no criteria, no where clause is written and every row is numbered.
            if (criteria != null)
            {
                var criteriaCreator = new BaseCriteriaCreator(MainTable, Dialect);
                var criteriaLine = criteriaCreator.GetCriteriaClause(criteria);
                sb.Append("where ").AppendLine();
                sb.Append(criteriaLine).AppendLine();
            }

            sb.Append(@")X").AppendLine();
            // For pageIndex 2 and pageSize 10 this gives between 21 and 30, the third page.
            var pageClause = string.Format("where [__PAGING__] between {0} and {1}", (pageIndex * pageSize + 1).ToString(), ((pageIndex + 1) * pageSize).ToString());
            sb.Append(pageClause).AppendLine();

            var sql = sb.ToString();
            return sql;
        }
    }
}
