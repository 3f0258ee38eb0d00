/*
 * Turns OrderBy descriptions into ORDER BY clause fragments for a main table, using the dialect's
 * naming pattern. A property ordering is resolved to a mapped column, quoted with its table alias,
 * wrapped in the ordering's Decoration format and followed by ASC or DESC. Expression orderings
 * and any other OrderBy subtype throw NotImplementedException.
 */
using System;
using PersistentObject.Common.Schema;
using PersistentObject.Common.Exceptions;

namespace PersistentObject.Common.Sorts
{
    public class BaseOrderByCreator
    {
        public Schema.Table MainTable { get; set; }
        public BaseDialect Dialect { get; set; }

        public BaseOrderByCreator(Table mainTable, BaseDialect dialect)
        {
            this.MainTable = mainTable;
            this.Dialect = dialect;
        }

        /// <summary>
        /// Chooses the overload by runtime type, since callers hold orderings as the base OrderBy
        /// type.
        /// </summary>
        public string GetOrderByClause(OrderBy orderby)
        {
            if (orderby is OrderByProperty)
            {
                return GetOrderByClause(orderby as OrderByProperty);
            }
            else if (orderby is OrderByExpression)
            {
                return GetOrderByClause(orderby as OrderByExpression);
            }

            throw new NotImplementedException();
        }

        public string GetOrderByClause(OrderByProperty orderby)
        {
            var column = this.MainTable.GetMappingColumn(orderby.PropertyName);

            if (column == null)
            {
                // A property with no mapped column on the main table is rejected here, before any
                // SQL is built.
                throw new UnknownPropertyNameException(string.Format("Unknown property name {0} for the type {1}", orderby.PropertyName, this.MainTable.TableName));
            }

            var type = Dialect.NamingPattern.GetOrderByTypeClause(orderby.Type);

            // Decoration is a format string in which {0} becomes the quoted column. "LOWER({0})"
            // with column Name and DESC gives "LOWER([Order__0].[Name]) DESC".
            var columnName = string.Format(orderby.Decoration, Dialect.NamingPattern.GetColumnNameWithTableAliasInQuote(column));
            var clause = string.Format("{0} {1}", columnName, type);

            return clause;
        }

        public string GetOrderByClause(OrderByExpression orderby)
        {
            throw new NotImplementedException();
        }
    }
}
