/*
 * Orders a set of root row ids by a sort column that can live in the root table itself or in a
 * table reached through foreign keys. When the sort column is on the root table, one provider call
 * fetches the sort values and they are ordered directly. Otherwise the foreign-key graph is walked
 * depth-first from the root schema, recording a relation model per table. When the walk reaches
 * the sort table, the fetched sort values are carried back up the recorded parent chain, re-keyed
 * at each level, until they are keyed by root ids. The results are then ordered the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Providers.Dialog;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Services;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.GeosProServicesApi.WebAPI.Models;
using Garrolor.CH.Utils.Extensions;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services
{
    /// <summary>
    /// Keeps no per-request state: the relation models and the collected sort values are built
    /// fresh in each call and passed down the recursion explicitly.
    /// </summary>
    public class SortDataService : ISortDataService
    {
        private readonly ISortedIdProviderFactory _sortedIdProviderFactory;
        private readonly IIdProviderFactory _idProviderFactory;

        #region Constructor

        public SortDataService(ISortedIdProviderFactory sortedIdProviderFactory, IIdProviderFactory idProviderFactory)
        {
            _sortedIdProviderFactory = sortedIdProviderFactory ?? throw new ArgumentNullException(nameof(sortedIdProviderFactory));
            _idProviderFactory = idProviderFactory ?? throw new ArgumentNullException(nameof(idProviderFactory));
        }

        #endregion

        #region ISortDataService

        /// <summary>
        /// Returns the ids in sort order; the ids are the keys of the collected id-to-sort-value
        /// map, so each id appears at most once.
        /// </summary>
        public IList<string> SortValuesBySortColumn(DatabaseConfiguration databaseConfiguration, TableSchema schema, DialogRequestArguments args, ISet<string> selectedIds, IVisibleColumnsService visibleColumnsService)
        {
            if (databaseConfiguration == null) { throw new ArgumentNullException(nameof(databaseConfiguration)); }
            if (schema == null) { throw new ArgumentNullException(nameof(schema)); }
            if (args == null) { throw new ArgumentNullException(nameof(args)); }

            var sortTableName = args.SortTable;
            var sortedIdProvider = _sortedIdProviderFactory.CreateProvider(args.DatabaseAlias);

            IList<string> sortedViewObjects;

            // Sort column is on the root table, so no foreign-key walk is needed and the sort
            // values are already keyed by root id.
            if (sortTableName == schema.TableName)
            {
                var sortedList = sortedIdProvider.GetSortValuesByIdFromTable(sortTableName, args.IdColumn, args.SortColumn, selectedIds);
                // Only the exact string "desc" sorts descending; null, "DESC" or any other value
                // sorts ascending. Values are compared as objects, so a null value sorts first;
                // for example {x:3, y:1, z:null} gives z, y, x ascending and x, y, z for "desc".
                sortedViewObjects = args.SortDirection == "desc" ? 
                    sortedList.OrderByDescending(id => id.Value).Select(id => id.Key).ToImmutableList() : 
                    sortedList.OrderBy(id => id.Value).Select(id => id.Key).ToImmutableList();
            }
            else
            {
                // Relation models keyed by table name; the SortForeignTables walk adds an entry
                // per visited table and the upward pass reads parents from it.
                var tableModel = new Dictionary<string, TableRelationModel>();
                // A null parent marks the root, which is how GetRootIdsForSortedForeignTables
                // knows to stop climbing; only the root uses the caller's id column.
                var rootModel = new TableRelationModel {ParentTableName = null, TableName = schema.TableName, IdColumn = args.IdColumn};
                var geosproConstants = new GeosProConstants(databaseConfiguration.Type);
                var gidColumn = geosproConstants.GIDColumn;
                // The root's only foreign key column is the GID column, and its key values are the
                // selected ids.
                rootModel.ForeignKeyColumns.Add(gidColumn);
                rootModel.ForeignKeyValues.AddRange(selectedIds);
                tableModel.Add(schema.TableName, rootModel);

                var idProvider = _idProviderFactory.CreateProvider(args.DatabaseAlias);
                // Filled by GetRootIdsForSortedForeignTables with root id to sort value; entries
                // are written by indexer, so a later value for the same id replaces an earlier
                // one.
                var sortedList = new Dictionary<string, object>();
                SortForeignTables(schema, sortTableName, idProvider, sortedIdProvider, tableModel, sortedList, gidColumn, args.IdColumn, args.SortColumn, selectedIds);

                sortedViewObjects = args.SortDirection == "desc" ?
                    sortedList.OrderByDescending(id => id.Value).Select(id => id.Key).ToImmutableList() : 
                    sortedList.OrderBy(id => id.Value).Select(id => id.Key).ToImmutableList();
            }

            return sortedViewObjects;
        }

        /// <summary>
        /// Depth-first walk over every foreign table of every foreign key of the parent schema,
        /// narrowing the id filter at each step and recursing until the sort table is met on a
        /// branch. Branches that never reach the sort table stop once a schema has no foreign keys
        /// and contribute nothing to sortedList.
        /// </summary>
        private void SortForeignTables(
            TableSchema parentSchema, 
            string sortTableName, 
            IIdProvider idProvider, 
            ISortedIdProvider sortedIdProvider, 
            IDictionary<string, TableRelationModel> tableModel, 
            IDictionary<string, object> sortedList, 
            string gidColumn, 
            string idColumn, 
            string sortColumn, 
            ISet<string> filterValues)
        {
            foreach (var foreignKey in parentSchema.ForeignKeyList)
            {
                foreach (var foreignTable in foreignKey.ForeignTables)
                {
                    // With an empty filter the set stays empty and is passed down unchanged, so
                    // every deeper table on this branch also gets an empty filter.
                    ISet<string> foreignTableFilteredIds = new HashSet<string>();
                    if (filterValues.Any())
                    {
                        // Filter gid list for sorting
                        foreignTableFilteredIds = idProvider.GetColumnFilteredByIdsIfAny(parentSchema.TableName, foreignKey.KeyColumn.Name, idColumn, filterValues).ToImmutableHashSet();
                    }

                    var foreignTableGidColumnName = foreignKey.KeyColumn.Name;
                    // A table reached again through another key keeps the parent and id column of
                    // its first visit; only the extra key column and its ids are appended.
                    if (tableModel.ContainsKey(foreignTable.TableName))
                    {
                        tableModel[foreignTable.TableName].ForeignKeyColumns.Add(foreignTableGidColumnName);
                        tableModel[foreignTable.TableName].ForeignKeyValues.AddRange(foreignTableFilteredIds);
                    }
                    else
                    {
                        // Below the root every table is identified by the GID column, which is
                        // also why the recursion passes gidColumn as the id column.
                        var relationModel = new TableRelationModel {ParentTableName = parentSchema.TableName, TableName = foreignTable.TableName, IdColumn = gidColumn};
                        relationModel.ForeignKeyColumns.Add(foreignTableGidColumnName);
                        relationModel.ForeignKeyValues.AddRange(foreignTableFilteredIds);
                        tableModel.Add(foreignTable.TableName, relationModel);
                    }

                    // Recurse with the foreign table as the new parent and the narrowed id set as
                    // its filter.
                    if (sortTableName != foreignTable.TableName)
                    {
                        SortForeignTables(foreignTable, sortTableName, idProvider, sortedIdProvider, tableModel, sortedList, gidColumn, gidColumn, sortColumn, foreignTableFilteredIds);
                    }
                    else
                    {
                        // Sort values here are keyed by the sort table's GID; they are then
                        // re-keyed level by level up to the root ids.
                        var sortedTableList = sortedIdProvider.GetSortValuesByIdFromTable(sortTableName, gidColumn, sortColumn, foreignTableFilteredIds);
                        GetRootIdsForSortedForeignTables(foreignTable.TableName, tableModel, idProvider, sortedTableList, sortedList);
                    }
                }
            }
        }

        /// <summary>
        /// Climbs from tableName to the root via ParentTableName. At each non-root level, the
        /// provider returns pairs whose Key becomes the new id and whose Value, as a string, is
        /// looked up in refSortedList; the resulting map is the reference for the parent. At the
        /// root, the final pairs are written into sortedList. A value missing from refSortedList
        /// yields null.
        /// </summary>
        private void GetRootIdsForSortedForeignTables(string tableName, IDictionary<string, TableRelationModel> tableModel, IIdProvider idProvider, IDictionary<string, object> refSortedList, IDictionary<string, object> sortedList)
        {
            var currentTable = tableModel[tableName];
            // An empty or null parent name identifies the root model created in
            // SortValuesBySortColumn.
            if (string.IsNullOrEmpty(currentTable.ParentTableName))
            {
                foreach (var foreignKeyColumn in currentTable.ForeignKeyColumns)
                {
                    var mappedIds = idProvider.GetColumnByIdFilteredById(currentTable.TableName, foreignKeyColumn, currentTable.IdColumn, currentTable.ForeignKeyValues).ToList();
                    foreach (var mappedId in mappedIds)
                    {
                        sortedList[mappedId.Key] = refSortedList.GetValueOrDefault(mappedId.Value.ToString());
                    }
                }
            }
            else
            {
                foreach (var foreignKeyColumn in currentTable.ForeignKeyColumns)
                {
                    var mappedIds = idProvider.GetColumnByIdFilteredByValue(currentTable.ParentTableName, currentTable.IdColumn, foreignKeyColumn, currentTable.ForeignKeyValues).ToList();
                    // ToDictionary throws if the provider returns the same key twice.
                    var mappedIdsDict = mappedIds.ToDictionary(pair => pair.Key, pair => refSortedList.GetValueOrDefault(pair.Value.ToString()));
                    tableModel[currentTable.ParentTableName].ForeignTableIds.AddRange(sortedList.Keys);
                    // One recursive climb happens per foreign key column, so a table registered
                    // with several key columns sends several passes up to the root.
                    GetRootIdsForSortedForeignTables(currentTable.ParentTableName, tableModel, idProvider, mappedIdsDict, sortedList);
                }
            }
        }

        #endregion
    }
}
