/*
 * Produces the identifiers the dialect uses in SQL: table and column aliases, parameter names,
 * hash keys, ORDER BY and aggregate keywords, and square-bracket-quoted names. Most names build on
 * GetTableAlias, so the SQL text and the parameter names agree only when both come from the same
 * pattern instance. Subclasses override individual methods to change quoting or naming.
 */
using System;

namespace PersistentObject.Common
{
    public class BaseDialectNamingPattern
    {
        /// <summary>
        /// Table Order with Sequence 0 and column Id gives "Order__0__Id".
        /// </summary>
        public virtual string GetColumnAlias(Schema.Column column)
        {
            var table = column.Table;
            var tableAlias = GetTableAlias(table);

            var name = string.Format("{0}__{1}", tableAlias, column.ColumnName);

            return name;
        }

        /// <summary>
        /// The Sequence keeps two uses of the same table apart, and IsInnerExists adds a prefix.
        /// Order with Sequence 1 gives "Order__1", or "inner__Order__1".
        /// </summary>
        public virtual string GetTableAlias(Schema.Table table)
        {
            var name = "";

            if (table.IsInnerExists)
            {
                name = string.Format("inner__{0}__{1}", table.TableName, table.Sequence);
            }
            else
            {
                name = string.Format("{0}__{1}", table.TableName, table.Sequence);
            }

            return name;
        }

        public virtual string GetSaveParameterName(Schema.Column column)
        {
            var table = column.Table;
            var tableAlias = GetTableAlias(table);

            var name = string.Format("@{0}__{1}", tableAlias, column.ColumnName);

            return name;
        }

        public virtual string GetDeleteParameterName(Schema.Column column)
        {
            var param = "@" + GetColumnAlias(column);

            return param;
        }

        /// <summary>
        /// The alias plus a fixed index 0, e.g. "Order__0__Id__0".
        /// </summary>
        public virtual string GetFullHashKey(Schema.Column column)
        {
            var hashHeader = GetColumnAlias(column);
            int sameNameIndex = 0;

            var hashKey = GetColumnHashKey(hashHeader, sameNameIndex);

            return hashKey;
        }

        /// <summary>
        /// Uses the bare column name with the column's Sequence, e.g. "Id__2". The table is not
        /// part of the key, so only Sequence separates columns with the same name.
        /// </summary>
        public virtual string GetSimpleHashKey(Schema.Column column)
        {
            var hashHeader = column.ColumnName;
            int sameNameIndex = column.Sequence;

            var hashKey = GetColumnHashKey(hashHeader, sameNameIndex);

            return hashKey;
        }

        public virtual string GetColumnHashKey(string header, int columnSequence)
        {
            var hashKey = string.Format("{0}__{1}", header, columnSequence);
            return hashKey;
        }

        /// <summary>
        /// Prefixes "@" to the operand's own ParameterName; PrepareCriteriaParameters and the SQL
        /// placeholders both go through here.
        /// </summary>
        public virtual string GetOperandValueParameterName(Criteria.OperandValue ov)
        {
            var p = string.Format("@{0}", ov.ParameterName);
            return p;
        }

        /// <summary>
        /// Any value other than ASC or DESC throws NotImplementedException.
        /// </summary>
        public virtual string GetOrderByTypeClause(OrderByType type)
        {
            switch (type)
            {
                case OrderByType.DESC:
                    return "DESC";

                case OrderByType.ASC:
                    return "ASC";

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Any value other than the five listed throws NotImplementedException.
        /// </summary>
        public virtual string GetAggregateName(AggregateTypes type)
        {
            switch (type)
            {
                case AggregateTypes.Count:
                    return "COUNT";

                case AggregateTypes.Sum:
                    return "SUM";

                case AggregateTypes.Average:
                    return "AVG";

                case AggregateTypes.Max:
                    return "MAX";

                case AggregateTypes.Min:
                    return "MIN";

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Quotes the real table name rather than the alias, giving "[Order].[Id]".
        /// </summary>
        public virtual string GetColumnNameWithTableNameInQuote(Schema.Column column)
        {
            var table = column.Table;

            var cn = string.Format("[{0}].[{1}]", table.TableName, column.ColumnName);

            return cn;
        }

        /// <summary>
        /// Quotes the table alias, giving "[Order__0].[Id]"; ORDER BY clauses use this form.
        /// </summary>
        public virtual string GetColumnNameWithTableAliasInQuote(Schema.Column column)
        {
            var table = column.Table;
            var ta = GetTableAlias(table);

            var cn = string.Format("[{0}].[{1}]", ta, column.ColumnName);

            return cn;
        }

        public virtual string GetColumnNameInQuote(Schema.Column column)
        {
            var cn = string.Format("[{0}]", column.ColumnName);

            return cn;
        }

        public virtual string GetColumnAliasInQuote(Schema.Column column)
        {
            var colAlias = GetColumnAlias(column);
            var ca = string.Format("[{0}]", colAlias);

            return ca;
        }

        public virtual string GetTableNameInQuote(Schema.Table table)
        {
            var ca = string.Format("[{0}]", table.TableName);
            return ca;
        }

        public virtual string GetTableAliasInQuote(Schema.Table table)
        {
            var tableAlias = GetTableAlias(table);
            var ca = string.Format("[{0}]", tableAlias);

            return ca;
        }
    }
}
