/*
 * Builds pages of view objects for dialog and subtable screens, and a single blank view object for
 * inserting a record. Both paths first derive a hierarchy tree from the table schema, then column
 * suffixes per relation, visible columns, lookups and a converter, and resolve the lookup records
 * once so every row shares them. The list path gathers ids, filters them in batches sized to the
 * SQL parameter limit, optionally sorts them, cuts out one page, then loads and converts each row.
 * The public methods check their arguments before any provider is created.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Converters;
using Garrolor.CH.GeosProServicesApi.Domain.Converters.Factories;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.Services;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.GeosProServicesApi.Persistence.Services;
using Garrolor.CH.GeosProServicesApi.Providers.Dialog;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Dialog;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using Type = System.Type;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services
{
	public class DialogDataService : IDialogDataService
	{
		private static readonly ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

		private readonly IDialogDataProviderFactory _dialogDataProviderFactory;
		private readonly ILookupDataProviderFactory _lookupDataProviderFactory;
		private readonly IIdProviderFactory _idProviderFactory;

		private readonly IViewObjectConverterFactory _viewObjectConverterFactory;

		private readonly IFilterDataService _filterDataService;
		private readonly ISortDataService _sortDataService;

		/// <summary>
		/// Every dependency is required, so a null one fails here rather than at first use.
		/// </summary>
		public DialogDataService(IDialogDataProviderFactory dialogDataProviderFactory, ILookupDataProviderFactory lookupDataProviderFactory, IIdProviderFactory idProviderFactory, IFilterDataService filterDataService, ISortDataService sortDataService, IViewObjectConverterFactory viewObjectConverterFactory)
		{
			_dialogDataProviderFactory = dialogDataProviderFactory ?? throw new ArgumentNullException(nameof(dialogDataProviderFactory));
			_lookupDataProviderFactory = lookupDataProviderFactory ?? throw new ArgumentNullException(nameof(lookupDataProviderFactory));
			_idProviderFactory = idProviderFactory ?? throw new ArgumentNullException(nameof(idProviderFactory));
			_viewObjectConverterFactory = viewObjectConverterFactory ?? throw new ArgumentNullException(nameof(viewObjectConverterFactory));
			_filterDataService = filterDataService ?? throw new ArgumentNullException(nameof(filterDataService));
			_sortDataService = sortDataService ?? throw new ArgumentNullException(nameof(sortDataService));
		}

		public ViewObjectGroup GetInsertViewObjectGroupForDialog(DatabaseConfiguration databaseConfiguration, TableSchema schema, G5TableSettings tableSettings, DialogRequestArguments args)
		{
			CheckArguments(schema, tableSettings, args);

			return GetInsertViewObjectGroupInternal(databaseConfiguration, schema, tableSettings, args);
		}

		/// <summary>
		/// Passes includeJoinedTables as true, so rows are loaded and converted with their joined
		/// tables; the subtable variant below passes false.
		/// </summary>
		public ViewObjectGroup GetSortedAndFilteredViewObjectGroupForDialog(DatabaseConfiguration databaseConfiguration, TableSchema schema, G5TableSettings tableSettings, DialogRequestArguments args, ISet<string> ids)
		{
			CheckArguments(schema, tableSettings, args, ids);

			return GetSortedAndFilteredViewObjectGroupInternal(databaseConfiguration, schema, tableSettings, args, ids, true);
		}

		public ViewObjectGroup GetSortedAndFilteredViewObjectGroupForSubtable(DatabaseConfiguration databaseConfiguration, TableSchema schema, G5TableSettings tableSettings, DialogRequestArguments args, ISet<string> ids)
		{
			CheckArguments(schema, tableSettings, args, ids);

			return GetSortedAndFilteredViewObjectGroupInternal(databaseConfiguration, schema, tableSettings, args, ids, false);
		}

		/// <summary>
		/// Passes an empty set so the ids check in the full overload always succeeds on the insert
		/// path, which takes no ids.
		/// </summary>
		private static void CheckArguments(TableSchema schema, G5TableSettings tableSettings, DialogRequestArguments args)
		{
			CheckArguments(schema, tableSettings, args, new HashSet<string>());
		}

		private static void CheckArguments(TableSchema schema, G5TableSettings tableSettings, DialogRequestArguments args, ISet<string> ids)
		{
			if (schema == null)
			{
				throw new ArgumentNullException(nameof(schema));
			}

			if (tableSettings == null)
			{
				throw new ArgumentNullException(nameof(tableSettings));
			}

			if (args == null)
			{
				throw new ArgumentNullException(nameof(args));
			}

			if (ids == null)
			{
				throw new ArgumentNullException(nameof(ids));
			}
		}

		/// <summary>
		/// Returns a single page of rows, but TotalLength counts every id left after filtering, so
		/// a client can work out the page count.
		/// </summary>
		private ViewObjectGroup GetSortedAndFilteredViewObjectGroupInternal(DatabaseConfiguration databaseConfiguration, TableSchema schema, G5TableSettings tableSettings, DialogRequestArguments args, ISet<string> ids, bool includeJoinedTables)
		{
			var grivisHierarchyRoot = GrivisHierarchyGraphBuilder.BuildTree(schema);
			var columnSuffixesByRelation = ColumnSuffixesService.GetColumnSuffixesInRelationalHierarchy(grivisHierarchyRoot);

			var visibleColumnsService = new VisibleColumnsService(tableSettings, columnSuffixesByRelation);
			var lookupService = new LookupService(tableSettings, columnSuffixesByRelation);

			var viewObjectConverter = _viewObjectConverterFactory.CreateViewObjectConverter(databaseConfiguration.Type, tableSettings, visibleColumnsService);
			var lookupProvider = _lookupDataProviderFactory.CreateProvider(args.DatabaseAlias);
			var lookups = lookupService.GetLookups(grivisHierarchyRoot);
			// The lookup records are loaded once here and then passed both to the filter service
			// and to each row's conversion.
			var lookupRecords = GetLookupRecords(viewObjectConverter, lookupProvider, lookups);

			// The Columns indexer resolves args.IdColumn, and that column's name keys the id read,
			// every row load and the insert path.
			var idColumn = schema.Columns[args.IdColumn];

			ISet<string> unfilteredAndUnsortedIds;

			// A non-empty set from the caller limits the work to those ids. An empty set means the
			// whole table, so every value of the id column is read. Either way the result is an
			// immutable set, so duplicates collapse and later steps never touch the caller's set.
			if (ids.Any())
			{
				unfilteredAndUnsortedIds = ids.ToImmutableHashSet();
			}
			else
			{
				var idProvider = _idProviderFactory.CreateProvider(args.DatabaseAlias);
				unfilteredAndUnsortedIds = idProvider.GetColumn(schema.TableName, idColumn.Name).ToImmutableHashSet();
			}

			ISet<string> filteredUnsortedIds = new HashSet<string>();
			var hasFilter = !string.IsNullOrEmpty(args.FilterText);
			// Filtering runs in batches, so no single query carries more id parameters than
			// SqlParameterLimitsService.MaxAllowedIdParameters, and the matches from all batches
			// are unioned. With a limit L and 2.5L ids, batchSkip 0, 1 and 2 take L, L and 0.5L
			// ids, and the loop stops once 3L is no longer below 2.5L. Because it is a do-while,
			// it calls the filter once even when there are no ids, with an empty batch.
			if (hasFilter)
			{
				var batchSkip = 0;
				do
				{
					var unfilteredAndUnsortedIdsBatch = unfilteredAndUnsortedIds.Skip(batchSkip * SqlParameterLimitsService.MaxAllowedIdParameters).Take(SqlParameterLimitsService.MaxAllowedIdParameters).ToImmutableHashSet();
					filteredUnsortedIds.UnionWith(_filterDataService.FilterValuesByFilterText(databaseConfiguration, schema, grivisHierarchyRoot, args, unfilteredAndUnsortedIdsBatch, visibleColumnsService, lookupRecords));
					batchSkip += 1;
				} while (batchSkip * SqlParameterLimitsService.MaxAllowedIdParameters < unfilteredAndUnsortedIds.Count);
			}

			// Three outcomes follow. With a sort column, ids are sorted: the filter result is used
			// when a filter is set, and all ids otherwise, but sorting is skipped when a filter
			// matched nothing. With neither filter nor sort, all ids are kept in set order. With a
			// filter but no sort, or with an empty filter result, the filtered set is kept in hash
			// set order.
			IList<string> filteredAndUnsortedIds = filteredUnsortedIds.ToImmutableList();
			if (!string.IsNullOrEmpty(args.SortColumn) && (!hasFilter || filteredUnsortedIds.Any()))
			{
				filteredAndUnsortedIds = _sortDataService.SortValuesBySortColumn(databaseConfiguration, schema, args, hasFilter ? filteredUnsortedIds : unfilteredAndUnsortedIds, visibleColumnsService);
			}
			else if (!hasFilter)
			{
				filteredAndUnsortedIds = unfilteredAndUnsortedIds.ToImmutableList();
			}

			var dataProvider = _dialogDataProviderFactory.CreateProvider(args.DatabaseAlias);
			// Rows are loaded only for the current page, with one provider call per id.
			var idsToFetch = Paginate(args, filteredAndUnsortedIds);
			var viewObjects = idsToFetch.Select(id =>
			{
				var data = dataProvider.GetDialogData(schema, id, idColumn.Name, visibleColumnsService, includeJoinedTables, grivisHierarchyRoot);
				if (data == null)
				{
					// A missing row aborts the whole page. ToList below loads every id before the
					// method returns, so this exception is raised inside this method and not later
					// in the caller.
					throw new Exception("No data found");
				}

				var fieldGroup = viewObjectConverter.CreateFieldGroup(schema, columnSuffixesByRelation, id, data, lookupRecords, includeJoinedTables);
				return viewObjectConverter.CreateViewObject(id, fieldGroup);
			}).ToList();

			var tablePageProperties = new ViewObjectGroup { TotalLength = filteredAndUnsortedIds.Count };
			tablePageProperties.ViewObjects.AddRange(viewObjects);

			return tablePageProperties;
		}

		/// <summary>
		/// Produces one view object with no row data. The converter gets an empty id and default
		/// data, so the fields carry no stored values, and joined tables are left out. The id field
		/// is then given args.Ids, or is added as read-only and required when the converter did not
		/// create it. TotalLength is 1.
		/// </summary>
		private ViewObjectGroup GetInsertViewObjectGroupInternal(DatabaseConfiguration databaseConfiguration, TableSchema schema, G5TableSettings tableSettings, DialogRequestArguments args)
		{
			var grivisHierarchyRoot = GrivisHierarchyGraphBuilder.BuildTree(schema);
			var columnSuffixesByRelation = ColumnSuffixesService.GetColumnSuffixesInRelationalHierarchy(grivisHierarchyRoot);

			var visibleColumnsService = new VisibleColumnsService(tableSettings, columnSuffixesByRelation);
			var lookupService = new LookupService(tableSettings, columnSuffixesByRelation);

			var viewObjectConverter = _viewObjectConverterFactory.CreateViewObjectConverter(databaseConfiguration.Type, tableSettings, visibleColumnsService);
			var lookupProvider = _lookupDataProviderFactory.CreateProvider(args.DatabaseAlias);
			var lookups = lookupService.GetLookups(grivisHierarchyRoot);
			var lookupRecords = GetLookupRecords(viewObjectConverter, lookupProvider, lookups);

			var id = string.Empty;

			var fieldGroup = viewObjectConverter.CreateFieldGroup(schema, columnSuffixesByRelation, id, default, lookupRecords, false);

			var idColumn = schema.Columns[args.IdColumn];
			var idField = fieldGroup.FieldObjects.FirstOrDefault(fieldObject => fieldObject.DbName == idColumn.Name);
			if (idField != default)
			{
				idField.Value = args.Ids;
			}
			else
			{
				// The field's type is looked up in GeosProConstants.TypeLookup by the column's
				// Interlis type. When there is no entry, the runtime type of args.Ids is used,
				// which is null when Ids is null.
				fieldGroup.FieldObjects.Add(new FieldObject
				{
					TableName = schema.TableName,
					DbName = idColumn.Name,
					Label = idColumn.Name,
					Type = GeosProConstants.TypeLookup.TryGetValue(idColumn.Type, out Type geosproType) ? geosproType : args.Ids?.GetType(),
					InterlisType = idColumn.Type,
					Value = args.Ids,
					IsReadOnly = true,
					IsRequired = true,
					Precision = idColumn.Precision,
					SortIndex = default
				});
			}

			var viewObject = viewObjectConverter.CreateViewObject(id, fieldGroup);
			var tablePageProperties = new ViewObjectGroup { TotalLength = 1 };
			tablePageProperties.ViewObjects.AddRange(new List<ViewObject> { viewObject });

			return tablePageProperties;
		}

		/// <summary>
		/// Resolves each lookup through the provider and the converter, and groups the results by
		/// RefFieldName. Lookups that share a RefFieldName have their objects concatenated under
		/// one key, rather than the later one replacing the earlier.
		/// </summary>
		private Dictionary<string, IEnumerable<LookupObject>> GetLookupRecords(IViewObjectConverter viewObjectConverter,
			ILookupDataProvider lookupProvider, IList<Lookup> lookups)
		{
			var lookupRecords = new Dictionary<string, IEnumerable<LookupObject>>();
			foreach (var lookup in lookups)
			{
				Log.Debug($"get lookup record for Interlis reference field {lookup.RefTable.TableName}.{lookup.RefFieldName}");

				var lookupData = lookupProvider.GetLookupData(lookup);
				var lookupObjects = viewObjectConverter.CreateLookupObjects(lookupData, lookup);

				if (lookupRecords.ContainsKey(lookup.RefFieldName))
				{
					lookupRecords[lookup.RefFieldName] = lookupRecords[lookup.RefFieldName].Concat(lookupObjects);
				}
				else
				{
					lookupRecords.Add(lookup.RefFieldName, lookupObjects);
				}
			}
			return lookupRecords;
		}

		/// <summary>
		/// CurrentPage counts from zero, so page 2 with PageSize 10 skips 20 ids and takes the next
		/// 10. If either value is null, all ids are returned unpaged.
		/// </summary>
		private static IEnumerable<string> Paginate(DialogRequestArguments args, IList<string> ids)
		{
			return args.PageSize != null && args.CurrentPage != null ? ids.Skip((int)(args.CurrentPage * args.PageSize)).Take((int)args.PageSize) : ids;
		}
	}
}
