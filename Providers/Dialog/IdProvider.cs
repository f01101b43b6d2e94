/*
 * Reads sets of column values, or maps from id to value, from a single table. Each public method
 * builds its query with CreateQuery, optionally narrows it with a WHERE or WHERE IN, runs it
 * through ExecuteQuery and converts the rows with GetIdSet or ToDictionary. CreateQuery adds a
 * not-null test for every selected column, so rows with a null in any requested column never
 * appear in a result. Every failure is rethrown wrapped in an Exception that names the kind of
 * query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.Utils.Sql.SqlKata;

namespace Garrolor.CH.GeosProServicesApi.Providers.Dialog
{
    public sealed class IdProvider : IIdProvider
    {
        private readonly IQueryFactory _queryFactory;

        public IdProvider(IQueryFactory queryFactory)
        {
            _queryFactory = queryFactory;
        }

        public ISet<string> GetColumn(
            string tableName,
            string column)
        {
            // execute query
            try
            {
                // The collection expression [column] becomes the params array of CreateQuery.
                IEnumerable<IDictionary<string, object>> queryResult =
                    ExecuteQuery(CreateQuery(tableName, [column]));

                // read ids
                return GetIdSet(column, queryResult);
            }
            catch (Exception exception)
            {
                throw new Exception($"column query failed", exception);
            }
        }

        public ISet<string> GetColumnAWhereColumnBEqualsValue(
            string tableName,
            string columnA,
            string columnB,
            string value)
        {
            // execute query
            try
            {
                // columnB is only filtered on by equality and is not selected.
                IEnumerable<IDictionary<string, object>> queryResult = ExecuteQuery(
                    CreateQuery(tableName, [columnA])
                        .Where(columnB, value));

                // read ids
                return GetIdSet(columnA, queryResult);
            }
            catch (Exception exception)
            {
                throw new Exception($"columnA where columnB equals value query failed", exception);
            }
        }

        /// <summary>
        /// An empty ids set returns the column for the whole table.
        /// </summary>
        public ISet<string> GetColumnFilteredByIdsIfAny(
            string tableName,
            string column,
            string idColumn,
            ISet<string> ids)
        {
            // execute query
            try
            {
                // create query
                IQuery query = CreateQuery(tableName, column);

                // filter by ids if not empty
                if (ids.Any())
                    query = query.WhereIn(idColumn, ids);

                IEnumerable<IDictionary<string, object>> queryResult = ExecuteQuery(query);

                // read ids
                return GetIdSet(column, queryResult);
            }
            catch (Exception exception)
            {
                throw new Exception($"column filtered by ids query failed", exception);
            }
        }
        
        /// <summary>
        /// Returns a map from id to column value for rows where both are non-null; its parameter
        /// order (column, idColumn) differs from that of GetColumnByIdFilteredByValue.
        /// </summary>
        public IDictionary<string, object> GetColumnByIdFilteredById(
            string tableName,
            string column,
            string idColumn,
            List<string> ids)
        {
            // execute query
            try
            {
                // create query
                IQuery query = CreateQuery(tableName, idColumn, column);

                // filter by ids if not empty
                if (ids.Any())
                    query = query.WhereIn(idColumn, ids);

                IEnumerable<IDictionary<string, object>> queryResult = ExecuteQuery(query);

                // ToDictionary throws on a repeated id, and the catch wraps that error; e.g. two
                // rows with id 7 make the call fail.
                return queryResult.ToDictionary(
                        record => record[idColumn].ToString(),
                        record => record[column]);
            }
            catch (Exception exception)
            {
                throw new Exception($"column by id query failed", exception);
            }
        }

        /// <summary>
        /// The filter here is on the value column: values ["A"] keeps the rows whose column equals
        /// A, keyed by their id; an empty list keeps all rows.
        /// </summary>
        public IDictionary<string, object> GetColumnByIdFilteredByValue(
            string tableName,
            string idColumn,
            string column,
            List<string> values)
        {
            // execute query
            try
            {
                // create query
                IQuery query = CreateQuery(tableName, idColumn, column);

                // filter by values if not empty
                if (values.Any())
                    query = query.WhereIn(column, values);

                IEnumerable<IDictionary<string, object>> queryResult = ExecuteQuery(query);

                // Values stay as the database returned them; only the keys are turned into
                // strings.
                return queryResult.ToDictionary(
                    record => record[idColumn].ToString(),
                    record => record[column]);
            }
            catch (Exception exception)
            {
                throw new Exception($"id list query failed", exception);
            }
        }

        /// <summary>
        /// e.g. CreateQuery("t", "id", "name") selects id and name WHERE id IS NOT NULL AND name IS
        /// NOT NULL.
        /// </summary>
        private IQuery CreateQuery(string tableName, params string[] columns)
        {
            IQuery query = _queryFactory.Query(tableName);
            return columns.Aggregate(query,
                (current, column) => current.Select(column).WhereNotNull(column));
        }

        private static IEnumerable<IDictionary<string, object>> ExecuteQuery(
            IQuery query)
        {
            // Each row is exposed as a map from column name to value.
            return query.Get().Cast<IDictionary<string, object>>();
        }

        private static ISet<string> GetIdSet(
            string idColumn,
            IEnumerable<IDictionary<string, object>> queryResult)
        {
            // Repeated values collapse into one entry of the set.
            return queryResult
                .Select(record => record[idColumn].ToString()).ToHashSet();
        }
    }
}
