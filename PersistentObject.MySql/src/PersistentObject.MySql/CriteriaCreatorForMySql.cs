/*
 * Builds MySQL where-clauses for the pattern comparisons by wrapping the right operand in concat()
 * to add % wildcards, and leaves every other comparison to the base creator.
 */
using System;
using PersistentObject.Common;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Schema;

namespace PersistentObject.MySql
{
    /// <summary>
    /// In MySQL '+' is arithmetic: the like patterns are joined with concat().
    /// </summary>
    public class CriteriaCreatorForMySql : BaseCriteriaCreator
    {
        public CriteriaCreatorForMySql(Table mainTable, BaseDialect dialect)
            : base(mainTable, dialect)
        {
        }

        /// <summary>
        /// For example, a Like renders as (left op concat('%', right, '%')), where left and right
        /// are the operand clauses and op comes from GetComparisonScript.
        /// </summary>
        public override string GetCriteriaClause(BinaryCriteria criteria)
        {
            string pattern;
            switch (criteria.Comparison)
            {
                case BinaryComparison.Like:
                // NotLike shares the Like pattern, and only GetComparisonScript tells the two
                // apart.
                case BinaryComparison.NotLike:
                    pattern = "concat('%', {0}, '%')";
                    break;
                case BinaryComparison.BeginWith:
                    pattern = "concat({0}, '%')";
                    break;
                case BinaryComparison.EndWith:
                    pattern = "concat('%', {0})";
                    break;
                default:
                    return base.GetCriteriaClause(criteria);
            }
            string right = String.Format(pattern, GetOperandClause(criteria.Right));
            return String.Format("({0} {1} {2})", GetOperandClause(criteria.Left), GetComparisonScript(criteria.Comparison), right);
        }
    }
}
