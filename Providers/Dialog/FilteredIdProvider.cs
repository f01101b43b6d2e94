/*
 * Finds the ids of table rows in which any searchable visible column matches a free-text filter.
 * Enum columns are matched on their value names in memory and then queried by numeric value.
 * Lookup columns are matched on their lookup objects' display text and queried by GID. Remaining
 * columns, except point and geometry ones, are queried with a %filter% LIKE. All of these tests
 * are OR-ed inside one nested group, which is AND-ed with a non-null id and, when given, the
 * selected ids, with separate clause forms for SQL Server and PostgreSQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Core.Internal;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.Utils.Sql.SqlKata;
using SqlKata;

namespace Garrolor.CH.GeosProServicesApi.Providers.Dialog
{
    public sealed class FilteredIdProvider : IFilteredIdProvider
    {
        /// <summary>
        /// Set once in the constructor and used to start every query.
        /// </summary>
        private readonly IQueryFactory _queryFactory;

        public FilteredIdProvider(IQueryFactory queryFactory)
        {
            _queryFactory = queryFactory;
        }

        /// <summary>
        /// Gets a list of record ids from a table using the provided filter text.
        /// </summary>
        /// <param name="tableName">The table name.</param>
        /// <param name="idColumn">The id column name.</param>
        /// <param name="visibleColumns">The columns to filter on.</param>
        /// <param name="filterText">The filter text.</param>
        /// <param name="selectedIds">The ids to search among; all ids of the table if empty.</param>
        /// <param name="lookups">The dictionary of lookups for the columns.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <returns>A list of record ids from a table.</returns>
        public ISet<string> GetFilteredIdsFromTable(
            string tableName,
            string idColumn,
            ISet<ColumnSchema> visibleColumns,
            string filterText,
            ISet<string> selectedIds,
            IDictionary<string, IEnumerable<LookupObject>> lookups)
        {
            // check arguments
            if (visibleColumns.IsNullOrEmpty())
                throw new ArgumentNullException(nameof(visibleColumns));
            // Unlike visibleColumns, which IsNullOrEmpty also rejects when empty, an empty
            // selectedIds is allowed and means the whole table is searched.
            if (selectedIds == null)
                throw new ArgumentNullException(nameof(selectedIds));
            if (lookups == null)
                throw new ArgumentNullException(nameof(lookups));

            // split the columns in enum columns and text columns
            List<ColumnSchema> enumColumns = visibleColumns.Where(column => column.IsEnum).ToList();
            // A column can be both an enum and a lookup column; it is then matched both ways but
            // never by plain text.
            List<string> lookupColumns = visibleColumns.Where(column => lookups.ContainsKey(column.Name))
                .Select(x => x.Name).ToList();
            // Point and geometry columns are never searched, and enum and lookup columns are
            // matched by value rather than by their raw text.
            List<ColumnSchema> otherColumns = visibleColumns
                .Where(column =>
                    !column.IsEnum &&
                    column.EPoint == null &&
                    column.EGeometry == null &&
                    lookupColumns.All(x => x != column.Name))
                .ToList();

            // get the enum values matching the filter text
            IList<(string, int)> matchingEnumValues = GetMatchingEnumValues(enumColumns, filterText);

            // get the lookup values matching the filter text
            Dictionary<string, IEnumerable<LookupObject>> filteredLookups = lookups
                .Where(x => lookupColumns.Contains(x.Key))
                .ToDictionary(x => x.Key, y => y.Value);
            // Only lookups of visible columns are searched; e.g. filter "ber" against lookup texts
            // "Bern" (GID g1) and "Basel" (GID g2) for column city yields just (city, g1).
            IList<(string, string)> matchingLookupValues = GetMatchingLookupValues(filteredLookups, filterText);

            // Declared outside the try so that the catch can quote the SQL.
            SqlResult sqlQuery = null;
            try
            {
                // create and execute query
                IQuery query = _queryFactory.Query(tableName)
                    .Select(idColumn)
                    .WhereNotNull(idColumn)
                    .Where(nestedCondition =>
                    {
                        // Each text column adds one OR clause; the PostgreSQL form casts the
                        // column to varchar and lowercases both sides, so non-text columns and
                        // mixed case still match.
                        nestedCondition = otherColumns.Aggregate(nestedCondition,
                            (current, column) => current.ForSqlServer(sqlServerQuery =>
                                    sqlServerQuery.OrWhereLike(column.Name, $"%{filterText}%"))
                                .ForPostgreSql(pgQuery =>
                                    pgQuery.OrWhereRaw(
                                        $"lower([{column.Name}]::varchar) like lower(?)", $"%{filterText}%")));

                        // Enum matches compare the stored number; on PostgreSQL the column text is
                        // compared with the number's string, e.g. value 2 becomes "2".
                        nestedCondition = matchingEnumValues.Aggregate(nestedCondition,
                            (current, matchingEnum) => current.ForSqlServer(sqlServerQuery =>
                                        sqlServerQuery.OrWhere(matchingEnum.Item1, matchingEnum.Item2))
                                    .ForPostgreSql(pgQuery =>
                                        pgQuery.OrWhereRaw(
                                            $"lower([{matchingEnum.Item1}]::varchar) = ?", matchingEnum.Item2.ToString())));

                        // Lookup matches compare the column with the GID of each lookup object
                        // whose text matched.
                        nestedCondition = matchingLookupValues.Aggregate(nestedCondition,
                            (current, matchingLookup) => current.ForSqlServer(sqlServerQuery =>
                                        sqlServerQuery.OrWhere(matchingLookup.Item1, matchingLookup.Item2))
                                    .ForPostgreSql(pgQuery =>
                                        pgQuery.OrWhereRaw(
                                            $"lower([{matchingLookup.Item1}]::varchar) = ?", matchingLookup.Item2)));

                        // Returning the group keeps all ORs inside one nested condition, so they
                        // narrow the not-null and id filters instead of widening them.
                        return nestedCondition;
                    });

                // An empty selectedIds adds no restriction.
                if (selectedIds.Any())
                    query = query.WhereIn(idColumn, selectedIds);

                // Compiled before execution so the error message can include the SQL; if building
                // fails earlier, the message shows no SQL.
                sqlQuery = query.CompileQueryForLog(_queryFactory);

                // Ids become strings, and repeated ids collapse into one entry of the set.
                return query.Get().Cast<IDictionary<string, object>>()
                    .Select(record => record[idColumn].ToString()).ToHashSet();
            }
            catch (Exception exception)
            {
                // Any failure, including one from argument handling inside the try, is rethrown
                // wrapped with the SQL text.
                throw new Exception($"id list query {sqlQuery?.Sql} failed", exception);
            }
        }

        /// <summary>
        /// Case-insensitive substring match on enum value names; e.g. filter "act" with Active=1
        /// and Inactive=2 returns both (col, 1) and (col, 2).
        /// </summary>
        private static IList<(string, int)> GetMatchingEnumValues(
            IList<ColumnSchema> enumColumns, string filterText)
        {
            return enumColumns.SelectMany(enumColumn => enumColumn.EnumValues
                    .Where(enumValue =>
                        enumValue.Name.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) > -1)
                    .Select(enumValue => (enumColumn.Name, enumValue.Value)))
                .ToList();
        }

        /// <summary>
        /// Same scheme for lookups: matches ValueString and yields the GID that the query compares
        /// the column against.
        /// </summary>
        private static IList<(string, string)> GetMatchingLookupValues(
            Dictionary<string, IEnumerable<LookupObject>> lookups, string filterText)
        {
            return lookups.SelectMany<KeyValuePair<string, IEnumerable<LookupObject>>, (string, string)>(column => column.Value
                    .Where(lookupObject =>
                        lookupObject.ValueString.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) > -1)
                    .Select(lookupObject => (column.Key, lookupObject.GID)))
                .ToList();
        }
    }
}
