/*
 * Renders a binary criterion as Oracle SQL text of the form (left operator right). The operand
 * text comes from GetOperandClause and the operator keyword from GetComparisonScript in the base
 * creator. The pattern comparisons wrap the right operand in '%' wildcards joined with Oracle's ||
 * concatenation, so the database adds the wildcards around whatever the operand evaluates to, such
 * as a bound parameter. Every other comparison passes both operands through unchanged.
 */
using System;
using PersistentObject.Common;
using PersistentObject.Common.Schema;
using PersistentObject.Common.Criteria;

namespace PersistentObject.Oracle11GR2 {
  public class CriteriaCreatorForOracle : BaseCriteriaCreator {
    #region Constructors

    public CriteriaCreatorForOracle(Table mainTable, BaseDialect dialect)
      : base(mainTable, dialect) {

    }

    #endregion
    public override string GetCriteriaClause(BinaryCriteria criteria) {
      switch (criteria.Comparison) {
        // Both comparisons match anywhere in the text, so a right operand :p becomes '%' || :p ||
        // '%'.
        case BinaryComparison.Like:
        case BinaryComparison.NotLike: {
            return string.Format(
              "({0} {1} {2})",
              this.GetOperandClause(criteria.Left),
              this.GetComparisonScript(criteria.Comparison),
              "'%' || " + this.GetOperandClause(criteria.Right) + " || '%'"
            );
          }
        // Only a trailing wildcard is added, so :p becomes :p || '%'.
        case BinaryComparison.BeginWith: {
            return string.Format(
              "({0} {1} {2})",
              this.GetOperandClause(criteria.Left),
              this.GetComparisonScript(criteria.Comparison),
              this.GetOperandClause(criteria.Right) + " || '%'"
            );
          }
        // Only a leading wildcard is added, so :p becomes '%' || :p.
        case BinaryComparison.EndWith: {
            return string.Format(
              "({0} {1} {2})",
              this.GetOperandClause(criteria.Left),
              this.GetComparisonScript(criteria.Comparison),
              "'%' || " + this.GetOperandClause(criteria.Right)
            );
          }
        default: {
            return string.Format(
              "({0} {1} {2})",
              this.GetOperandClause(criteria.Left),
              this.GetComparisonScript(criteria.Comparison),
              this.GetOperandClause(criteria.Right)
            );
          }
      }
    }
  }
}
