/*
 * Left-join variant of Join that keeps the owning table as the joined table and its alias rules,
 * but emits the clause through query.LeftJoin instead of query.Join.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.Utils.Sql.SqlKata;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Query
{
    public class LeftJoin : Join
    {
        public LeftJoin(
            TableSchema table,
            string foreignKeyColumn,
            string foreignTableName = null,
            string joinedTableAlias = null,
            string tableAlias = null)
            : base(table, foreignKeyColumn, foreignTableName, joinedTableAlias, tableAlias)
        {
        }

        public override IQuery ApplyJoin(IQuery query)
        {
            return query.LeftJoin(GetAliasedNameOfTableToJoin(), GetForeignKeyColumn(), GetPrimaryKeyColumn());
        }
    }
}
