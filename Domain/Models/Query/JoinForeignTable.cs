/*
 * Inner join that joins the foreign table instead of the owning table, so JoinedTableAlias
 * qualifies the primary key side and TableAlias the key column side.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Query
{
    public class JoinForeignTable : Join
    {
        public JoinForeignTable(
            TableSchema table,
            string foreignKeyColumn,
            string foreignTableName = null,
            string joinedTableAlias = null,
            string tableAlias = null)
            : base(table, foreignKeyColumn, foreignTableName, joinedTableAlias, tableAlias)
        {
        }

        public override TableSchema GetTableToJoin()
        {
            return ForeignTable;
        }
    }
}
