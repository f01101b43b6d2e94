/*
 * Narrows a set of selected record ids to those that match a filter text, either directly in the
 * root table of a table hierarchy or through rows they reach in linked tables.
 * FilterValuesByFilterText asks a filtered-id provider for the root-table matches. For each
 * remaining selected id, FilterForeignTables then walks the hierarchy along foreign keys and stops
 * at the first linked table whose rows match. Both providers come from factories keyed by the
 * request's database alias.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Services;
using Garrolor.CH.GeosProServicesApi.Providers.Dialog;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Dialog;
using log4net;
using static System.String;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services
{
	public class FilterDataService: IFilterDataService
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

		private readonly IFilteredIdProviderFactory _filteredIdProviderFactory;
		private readonly IIdProviderFactory _idProviderFactory;

		public FilterDataService(IFilteredIdProviderFactory filteredIdProviderFactory, IIdProviderFactory idProviderFactory)
		{
			_filteredIdProviderFactory = filteredIdProviderFactory ?? throw new ArgumentNullException(nameof(filteredIdProviderFactory));
			_idProviderFactory = idProviderFactory ?? throw new ArgumentNullException(nameof(idProviderFactory));
		}

		public ISet<string> FilterValuesByFilterText(DatabaseConfiguration databaseConfiguration, TableSchema schema, GrivisGraphNode grivisHierarchyRoot, DialogRequestArguments args, ISet<string> selectedIds, IVisibleColumnsService visibleColumnsService, Dictionary<string, IEnumerable<LookupObject>> lookups)
		{
			if (databaseConfiguration == null) throw new ArgumentNullException(nameof(databaseConfiguration));
			if (schema == null) throw new ArgumentNullException(nameof(schema));
			if (grivisHierarchyRoot == null) throw new ArgumentNullException(nameof(grivisHierarchyRoot));
			if (args == null) throw new ArgumentNullException(nameof(args));
			if (visibleColumnsService == null) throw new ArgumentNullException(nameof(visibleColumnsService));

			var filterText = args.FilterText;

			var filteredIdProvider = _filteredIdProviderFactory.CreateProvider(args.DatabaseAlias);
			var idProvider = _idProviderFactory.CreateProvider(args.DatabaseAlias);

			var rootTable = grivisHierarchyRoot.Table;
			// Single throws unless the root node has exactly one incoming edge; that edge decides
			// which root columns the filter text is matched against.
			var visibleColumns = visibleColumnsService.GetVisibleColumns(grivisHierarchyRoot.IncomingEdges.Single());

			var directIds = filteredIdProvider.GetFilteredIdsFromTable(rootTable.TableName, rootTable.PrimaryKey.Name, visibleColumns, filterText, selectedIds, lookups);
			// Ids already matched directly are excluded, so the hierarchy walk runs only for the
			// rest, once per id; the Where is lazy and runs when the result below is materialized.
			var indirectIds = selectedIds.Except(directIds).Where((id) => FilterForeignTables(grivisHierarchyRoot, filterText, idProvider, filteredIdProvider, id, visibleColumnsService, lookups));

			// Example: selectedIds {1,2,3} with direct match {1}, where only id 3 reaches a
			// matching linked row, gives {1,3}.
			return directIds.Union(indirectIds).ToImmutableHashSet();
		}

		private bool FilterForeignTables(GrivisGraphNode rootNode, string filterText, IIdProvider idProvider, IFilteredIdProvider filteredIdProvider, string id, IVisibleColumnsService visibleColumnsService, IDictionary<string, IEnumerable<LookupObject>> lookups)
		{
			using (var iter = new GrivisHierarchyIterator(rootNode))
			{
				// Maps a table name to the ids reached in it so far, seeded with the root table
				// holding only the id under test.
				var visited = new Dictionary<string, ISet<string>>
				{
					{rootNode.Table.TableName, new HashSet<string>{id}}
				};

				while (iter.HasNext())
				{
					var currentNode = iter.NextNode();
					var currentTable = currentNode.Table;

					// A table that no path from the id has reached yet has no entry and is
					// skipped, since there are no ids to follow from it.
					if (!visited.TryGetValue(currentTable.TableName, out var currentSelectedIdsInTable))
						continue;

					foreach (var edge in currentNode.OutgoingEdges)
					{
						var visibleColumns = visibleColumnsService.GetVisibleColumns(edge);
						// An edge with no visible columns has nothing to match the filter text
						// against, so its target table is neither searched nor reached through
						// this edge.
						if (!visibleColumns.Any())
							continue;

						var foreignKeyColumnName = edge.ForeignKey.KeyColumn.Name;

						var targetNode = edge.Target;
						var targetTable = targetNode.Table;

						// Reads the current table's foreign key column for the ids reached there,
						// giving ids in the target table; for example, row 7 whose key column
						// holds 3 yields candidate 3.
						var candidateIds = idProvider.GetColumnFilteredByIdsIfAny(currentTable.TableName, foreignKeyColumnName, targetTable.PrimaryKey.Name, currentSelectedIdsInTable).ToList();
						if (!candidateIds.Any())
							continue;

						// When another edge already reached this table, the new ids are merged
						// into the same set object held in visited, so later steps from this table
						// follow the whole union.
						if (visited.TryGetValue(targetTable.TableName, out var selectedIdsInTargetTable))
						{
							selectedIdsInTargetTable.UnionWith(candidateIds);
							Log.Debug($"visited foreign table '{targetTable}' more than once for filtering");
						}
						else
						{
							selectedIdsInTargetTable = new HashSet<string>(candidateIds);
							visited[targetTable.TableName] = selectedIdsInTargetTable;
						}

						// The filter runs on all ids reached in the target table so far, not only
						// on the new candidates.
						var filteredIdsFromTargetTable = filteredIdProvider.GetFilteredIdsFromTable(targetTable.TableName, targetTable.PrimaryKey.Name, visibleColumns, filterText, selectedIdsInTargetTable, lookups);
						if (filteredIdsFromTargetTable.Any())
						{
							// One match anywhere in the hierarchy is enough to keep the id, so the
							// walk ends early.
							return true;
						}
					}
				}
			}

			// Reached when the iterator is exhausted without a match in any linked table.
			return false;
		}
	}
}
