/*
 * Supplies the Oracle spellings of the bind parameter names and identifiers used when SQL is
 * built. Parameter names start with a colon, Oracle's bind-variable prefix. Table and column names
 * are wrapped in double quotes, which makes Oracle match them exactly as written, letter case
 * included. Aliases come from the base pattern's GetTableAlias and GetColumnAlias, so the plain
 * and quoted alias forms stay consistent with each other.
 */
using PersistentObject.Common.Schema;
using PersistentObject.Common;
using PersistentObject.Common.Criteria;

namespace PersistentObject.Oracle11GR2 {
  public class NamingPatternForOracle : BaseDialectNamingPattern  {

    #region Parameter Name

    /// <summary>
    /// Joins the table alias and the column name with a double underscore, so alias T and column
    /// NAME give :T__NAME. RetrieveKeyValue in the dialect looks up the key parameter by this same
    /// name, so the two must stay in step.
    /// </summary>
    public override string GetSaveParameterName(Column column) {

      Table table = column.Table;
      string tableAlias = this.GetTableAlias(table);

      string parameterName = string.Format(":{0}__{1}", tableAlias, column.ColumnName);

      return parameterName;
    }

    public override string GetDeleteParameterName(Column column) {
      string parameterName = ":" + this.GetColumnAlias(column);

      return parameterName;
    }

    /// <summary>
    /// The colon is added here, so a ParameterName of P1 gives :P1.
    /// </summary>
    public override string GetOperandValueParameterName(OperandValue ov) {
      string parameterName = string.Format(":{0}", ov.ParameterName);

      return parameterName;
    }

    #endregion

    #region Column

    /// <summary>
    /// Qualifies the column with the real table name, while the next method qualifies it with the
    /// alias, as in "T"."NAME".
    /// </summary>
    public override string GetColumnNameWithTableNameInQuote(Column column) {
      Table table = column.Table;

      string columnName = string.Format("\"{0}\".\"{1}\"", table.TableName, column.ColumnName);

      return columnName;
    }

    public override string GetColumnNameWithTableAliasInQuote(Column column) {
      Table table = column.Table;
      string tableAlias = this.GetTableAlias(table);
      string columnName = string.Format("\"{0}\".\"{1}\"", tableAlias, column.ColumnName);

      return columnName;
    }

    public override string GetColumnNameInQuote(Column column) {
      string columnName = string.Format("\"{0}\"", column.ColumnName);

      return columnName;
    }

    public override string GetColumnAliasInQuote(Column column) {
      string alias = this.GetColumnAlias(column);
      string columnName = string.Format("\"{0}\"", alias);

      return columnName;
    }

    #endregion

    #region Table

    public override string GetTableNameInQuote(Table table) {
      string tableName = string.Format("\"{0}\"", table.TableName);

      return tableName;
    }

    public override string GetTableAliasInQuote(Table table) {
      string alias = this.GetTableAlias(table);
      string tableName = string.Format("\"{0}\"", alias);

      return tableName;
    }

    #endregion
  }
}
