/*
 * Builds a filter on one column of a table, checking at construction that the column exists in the
 * schema.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.Utils.Sql.SqlKata;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Query
{
    public class Where
    {
        public Where(TableSchema table, string column, object value)
        {
            Table = table ?? throw new System.ArgumentNullException(nameof(table));

            // Null or empty names and names absent from the schema throw ArgumentException; lookup
            // is case-insensitive, so "status" finds a column stored as "Status".
            if (!string.IsNullOrEmpty(column))
            {
                if (!table.Columns.ContainsKey(column))
                    throw new System.ArgumentException("table schema does not contain column " + column,
                        nameof(column));
                Column = table.Columns[column];
            }
            else
            {
                throw new System.ArgumentException("invalid column name", nameof(column));
            }

            Value = value;
        }

        public TableSchema Table { get; }

        public string TableName => Table.TableName;
        public ColumnSchema Column { get; }
        public string ColumnName => Column.Name;
        public object Value { get; }

        public IQuery ApplyWhere(IQuery query)
        {
            // Qualifies the column with the table name using the schema's spelling, so the example
            // above becomes "Haltung.Status" for a table named Haltung; no alias is applied.
            return query.Where(TableName + "." + ColumnName, Value);
        }
    }
}
