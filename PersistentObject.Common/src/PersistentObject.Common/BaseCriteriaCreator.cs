/*
 * Turns a tree of criteria objects into SQL condition text for one main table.
 * GetCriteriaClause(BaseCriteria) dispatches on the runtime criteria type, and each overload
 * builds its piece and recurses back through that dispatcher for nested criteria; GetOperandClause
 * does the same for operands. Property operands resolve to quoted columns of MainTable, and value
 * operands become parameter names from the dialect's naming pattern. Exists criteria hand their
 * inner query to a SQL creator that the dialect makes for the inner type. Most pieces come back
 * wrapped in parentheses so callers can combine them.
 */
using System;
using System.Linq;
using System.Text;
using PersistentObject.Common.Schema;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Exceptions;

namespace PersistentObject.Common
{
    public class BaseCriteriaCreator
    {
        /// <summary>
        /// MainTable resolves every property operand and the outer side of exists links; Dialect
        /// supplies naming, schema lookup and inner SQL creators. Neither is checked for null here.
        /// </summary>
        public Table MainTable { get; set; }
        public BaseDialect Dialect { get; set; }

        public BaseCriteriaCreator(Table mainTable, BaseDialect dialect)
        {
            MainTable = mainTable;
            Dialect = dialect;
        }

        /// <summary>
        /// Like, BeginWith and EndWith share one operator because the wildcard placement is added
        /// by GetCriteriaClause(BinaryCriteria); any other unlisted comparison throws.
        /// </summary>
        protected virtual string GetComparisonScript(BinaryComparison compare)
        {
            switch (compare)
            {
                case BinaryComparison.Equal:
                    return "=";
                case BinaryComparison.NotEqual:
                    return "!=";
                case BinaryComparison.GreaterThan:
                    return ">";
                case BinaryComparison.GreaterThanOrEqual:
                    return ">=";
                case BinaryComparison.LessThan:
                    return "<";
                case BinaryComparison.LessThanOrEqual:
                    return "<=";
                case BinaryComparison.Like:
                case BinaryComparison.BeginWith:
                case BinaryComparison.EndWith:
                    return "like";
                case BinaryComparison.NotLike:
                    return "not like";
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Dispatches on the runtime operand type, checked in this order; any operand outside the
        /// three handled kinds throws NotImplementedException.
        /// </summary>
        protected virtual string GetOperandClause(Operand operand)
        {
            if (operand is OperandValue) return GetOperandClause(operand as OperandValue);
            else if (operand is OperandProperty) return GetOperandClause(operand as OperandProperty);
            else if (operand is OperandDecorator) return GetOperandClause(operand as OperandDecorator);
            else throw new NotImplementedException();
        }

        /// <summary>
        /// Only the parameter name is written into the text, never the operand's value itself.
        /// </summary>
        protected virtual string GetOperandClause(OperandValue operand)
        {
            string parName = Dialect.NamingPattern.GetOperandValueParameterName(operand);

            return parName;
        }

        /// <summary>
        /// The property name is always looked up on MainTable, so property operands can only refer
        /// to the main table's columns.
        /// </summary>
        protected virtual string GetOperandClause(OperandProperty operand)
        {
            Column col = MainTable.GetMappingColumn(operand.PropertyName);
            string colName = Dialect.NamingPattern.GetColumnNameWithTableAliasInQuote(col);

            return colName;
        }

        /// <summary>
        /// The inner operand's clause is substituted into the pattern, e.g. pattern "upper({0})"
        /// around a column gives "upper(" + column + ")"; decorators can nest because the inner
        /// call dispatches again.
        /// </summary>
        protected virtual string GetOperandClause(OperandDecorator operand)
        {
            string script = String.Format(operand.Pattern, GetOperandClause(operand.Value));
            return script;
        }

        /// <summary>
        /// Wildcards are concatenated in SQL with '+': Like and NotLike wrap the right operand in
        /// '%' on both sides, BeginWith appends one, EndWith prepends one. E.g. BeginWith on
        /// property Name and value parameter p gives "(name-column like p + '%')".
        /// </summary>
        public virtual string GetCriteriaClause(BinaryCriteria criteria)
        {
            switch (criteria.Comparison)
            {
                case BinaryComparison.Like:
                case BinaryComparison.NotLike:
                    return String.Format("({0} {1} {2})", GetOperandClause(criteria.Left), GetComparisonScript(criteria.Comparison), "'%' + " + GetOperandClause(criteria.Right) + " + '%'");
                case BinaryComparison.BeginWith:
                    return String.Format("({0} {1} {2})", GetOperandClause(criteria.Left), GetComparisonScript(criteria.Comparison), GetOperandClause(criteria.Right) + " + '%'");
                case BinaryComparison.EndWith:
                    return String.Format("({0} {1} {2})", GetOperandClause(criteria.Left), GetComparisonScript(criteria.Comparison), "'%' + " + GetOperandClause(criteria.Right));
                default:
                    return String.Format("({0} {1} {2})", GetOperandClause(criteria.Left), GetComparisonScript(criteria.Comparison), GetOperandClause(criteria.Right));
            }
        }

        /// <summary>
        /// Renders "(A between B and C)", with each operand resolved through the operand
        /// dispatcher.
        /// </summary>
        public virtual string GetCriteriaClause(BetweenCriteria criteria)
        {
            return String.Format("({0} between {1} and {2})", GetOperandClause(criteria.A), GetOperandClause(criteria.B), GetOperandClause(criteria.C));
        }

        public virtual string GetCriteriaClause(NotCriteria criteria)
        {
            return String.Format("(not {0})", GetCriteriaClause(criteria.HostedCriteria));
        }

        public virtual string GetCriteriaClause(NullCriteria criteria)
        {
            return String.Format("({0} is null)", GetOperandClause(criteria.Property));
        }

        /// <summary>
        /// Shared filter for And/Or children: drops null entries and criteria that report
        /// themselves empty.
        /// </summary>
        static Predicate<BaseCriteria> criteriaNotEmpty = a => a != null && !a.IsEmpty;

        /// <summary>
        /// After filtering, no children gives an empty string and one child gives that child's
        /// clause alone; more are joined, e.g. children a, b, c give "(a and b and c)". Callers
        /// must therefore allow an empty result.
        /// </summary>
        public virtual string GetCriteriaClause(AndCriteria criteria)
        {
            var list = criteria.CriteriaList.FindAll(criteriaNotEmpty);

            if (list.Count() == 0)
            {
                return "";
            }

            if (list.Count() == 1)
            {
                return GetCriteriaClause(list[0]);
            }

            StringBuilder terms = new StringBuilder();

            terms.Append("(")
                .Append(GetCriteriaClause(list[0]));

            for (int i = 1; i < list.Count; i++)
            {
                terms.Append(" and ").Append(GetCriteriaClause(list[i]));
            }

            terms.Append(")");

            return terms.ToString();
        }

        /// <summary>
        /// Same shape as the And overload, joined with " or " instead; empty and single-child cases
        /// behave the same way.
        /// </summary>
        public virtual string GetCriteriaClause(OrCriteria criteria)
        {
            var list = criteria.CriteriaList.FindAll(criteriaNotEmpty);

            if (list.Count() == 0)
            {
                return "";
            }

            if (list.Count() == 1)
            {
                return GetCriteriaClause(list[0]);
            }

            StringBuilder terms = new StringBuilder();

            terms.Append("(")
                .Append(GetCriteriaClause(list[0]));

            for (int i = 1; i < list.Count; i++)
            {
                terms.Append(" or ").Append(GetCriteriaClause(list[i]));
            }

            terms.Append(")");

            return terms.ToString();
        }

        /// <summary>
        /// An empty value list yields "1=0", a condition no row satisfies, without parentheses. Two
        /// values give "(field in (v1, v2))", each value rendered as an operand.
        /// </summary>
        public virtual string GetCriteriaClause(InCriteria criteria)
        {
            if (criteria.Values.Count() == 0)
            {
                return "1=0";
            }

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("({0} in (", GetOperandClause(criteria.Field));
            for (int i = 0; i < criteria.Values.Count; i++)
            {
                if (i > 0) { sb.Append(", "); }
                sb.Append(GetOperandClause(criteria.Values[i]));
            }
            sb.Append("))");

            return sb.ToString();
        }

        /// <summary>
        /// The inner SQL comes from a creator built for a table of InnerType, given only
        /// InnerCriteria. Each link then equates a MainTable column with an inner-table column, one
        /// per line. The first link is preceded by "where" when InnerCriteria is null and by "and"
        /// otherwise. E.g. two links give "where m.A = s.B" then "and m.C = s.D".
        /// </summary>
        public virtual string GetCriteriaClause(ExistsCriteria criteria)
        {
            Table subTable = Dialect.SchemaHelper.CreateInnerTable(criteria.InnerType);
            BaseSqlCreator subCreator = Dialect.GetSqlCreator(subTable);

            StringBuilder sb = new StringBuilder();

            sb.Append("(exists (");

            var innerSql = subCreator.CreateInnerExistsSql(criteria.InnerCriteria);
            sb.Append(innerSql).AppendLine();
            if (criteria.Links != null && criteria.Links.Count() > 0)
            {
                if (criteria.InnerCriteria == null) { sb.Append("where "); }
                else { sb.Append("and "); }
                for (int j = 0; j < criteria.Links.Count(); j++)
                {
                    Column col1 = this.MainTable.GetMappingColumn(criteria.Links[j].MainTableProperty);
                    Column col2 = subTable.GetMappingColumn(criteria.Links[j].InnerTableProperty);
                    if (j != 0) { sb.Append("and "); }

                    var left = Dialect.NamingPattern.GetColumnNameWithTableAliasInQuote(col1);
                    var right = Dialect.NamingPattern.GetColumnNameWithTableAliasInQuote(col2);

                    var clause = String.Format("{0} = {1}", left, right);
                    sb.Append(clause)
                        .AppendLine();
                }
            }

            sb.Append("))");

            return sb.ToString();
        }

        /// <summary>
        /// Central dispatcher used by every composite overload; each check uses "is", so a subclass
        /// goes to the first base type it matches. Unhandled types throw UnknownCriteriaException
        /// naming the runtime type.
        /// </summary>
        public virtual string GetCriteriaClause(BaseCriteria criteria)
        {
            if (criteria is BinaryCriteria) return GetCriteriaClause(criteria as BinaryCriteria);
            else if (criteria is BetweenCriteria) return GetCriteriaClause(criteria as BetweenCriteria);
            else if (criteria is NotCriteria) return GetCriteriaClause(criteria as NotCriteria);
            else if (criteria is NullCriteria) return GetCriteriaClause(criteria as NullCriteria);
            else if (criteria is AndCriteria) return GetCriteriaClause(criteria as AndCriteria);
            else if (criteria is OrCriteria) return GetCriteriaClause(criteria as OrCriteria);
            else if (criteria is InCriteria) return GetCriteriaClause(criteria as InCriteria);
            else if (criteria is ExistsCriteria) return GetCriteriaClause(criteria as ExistsCriteria);
            else throw new UnknownCriteriaException(String.Format("Unknown criteria type {0}", criteria.GetType()));
        }
    }
}
