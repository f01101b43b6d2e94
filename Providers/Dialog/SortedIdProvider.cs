/*
 * Maps row ids to the value of a sort column, so callers can order ids themselves. Only the id
 * column must be non-null, so sort values may be null. An empty ids set returns every row, and a
 * repeated id makes ToDictionary throw, which is rethrown wrapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.Utils.Sql.SqlKata;

namespace Garrolor.CH.GeosProServicesApi.Providers.Dialog
{
    public sealed class SortedIdProvider : ISortedIdProvider
    {
        private readonly IQueryFactory _queryFactory;

        public SortedIdProvider(IQueryFactory queryFactory)
        {
            _queryFactory = queryFactory;
        }

        public IDictionary<string, object> GetSortValuesByIdFromTable(
            string tableName,
            string idColumn,
            string sortColumn,
            ISet<string> ids)
        {
            try
            {
                IQuery query = _queryFactory.Query(tableName).Select(idColumn, sortColumn).WhereNotNull(idColumn);

                if (ids.Any())
                    query = query.WhereIn(idColumn, ids);

                return query.Get().Cast<IDictionary<string, object>>()
                    .ToDictionary(record => record[idColumn].ToString(), record => record[sortColumn]);
            }
            catch (Exception exception)
            {
                throw new Exception("id list query failed", exception);
            }
        }
    }
}
