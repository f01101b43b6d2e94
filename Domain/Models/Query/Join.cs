/*
 * Builds an inner join between a table and one target of one of its foreign keys, producing
 * qualified column names with optional aliases; subclasses change which side is joined or switch
 * to a left join.
 */
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.Utils.Sql.SqlKata;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Query
{
    public class Join
    {
        public Join(
            TableSchema table,
            string foreignKeyColumn,
            string foreignTableName = null,
            string joinedTableAlias = null,
            string tableAlias = null)
        {
            Table = table ?? throw new System.ArgumentNullException(nameof(table));
            // The key column is looked up case-insensitively in the table's ForeignKeys, and a
            // missing one throws KeyNotFoundException.
            ForeignKey = table.ForeignKeys[foreignKeyColumn];
            ForeignTableName = foreignTableName;
            JoinedTableAlias = joinedTableAlias;
            TableAlias = tableAlias;
        }

        private TableSchema Table { get; }
        public string TableAlias { get; set; }
        private ForeignKey ForeignKey { get; }
        private string ForeignTableName { get; }

        /// <summary>
        /// With no ForeignTableName the first foreign table is used; otherwise the name must match
        /// exactly, and no match makes First throw InvalidOperationException.
        /// </summary>
        protected TableSchema ForeignTable =>
            ForeignKey.ForeignTables.First(foreign =>
                string.IsNullOrEmpty(ForeignTableName) || foreign.TableName == ForeignTableName);

        public string JoinedTableAlias { get; }

        public virtual TableSchema GetTableToJoin()
        {
            return Table;
        }

        public virtual IQuery ApplyJoin(IQuery query)
        {
            return query.Join(GetAliasedNameOfTableToJoin(), GetForeignKeyColumn(), GetPrimaryKeyColumn());
        }

        protected string GetAliasedNameOfTableToJoin()
        {
            var tableName = GetTableToJoin().TableName;
            if (JoinedTableAlias != null)
            {
                // For example, table Haltung with JoinedTableAlias "1" becomes "Haltung AS
                // Haltung1".
                tableName = $"{tableName} AS {tableName}{JoinedTableAlias}";
            }

            return tableName;
        }

        protected string GetForeignKeyColumn()
        {
            // The joined side takes JoinedTableAlias and the other side TableAlias, compared by
            // reference; a null alias concatenates as empty, giving for instance
            // "Haltung1.RohrprofilRef" or "Haltung.RohrprofilRef".
            return $"{Table.TableName + (GetTableToJoin() == Table ? JoinedTableAlias : TableAlias)}.{ForeignKey.KeyColumn.Name}";
        }

        protected string GetPrimaryKeyColumn()
        {
            return $"{ForeignTable.TableName + (GetTableToJoin() == ForeignTable ? JoinedTableAlias : TableAlias)}.{ForeignTable.PrimaryKey.Name}";
        }
    }
}
