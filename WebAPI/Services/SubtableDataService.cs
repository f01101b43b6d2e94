/*
 * Builds the subtables shown under one parent row in a dialog. The parent table's topic and
 * Interlis name select the configured subtables. Each subtable is resolved to a real table whose
 * foreign key points at the parent, and its rows referencing the given gid are loaded through the
 * dialog data service. Any lookup failure aborts the whole call with an error result. Subtables
 * with no foreign key to the parent are left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Providers;
using Garrolor.CH.GeosProServicesApi.Providers.Factories;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Dialog;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Settings;
using Garrolor.CH.GeosProServicesApi.Providers.Settings;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.Result;
using log4net;
using log4net.Core;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services
{
    /// <summary>
    /// Holds only injected providers and services; providers are created per call from the database
    /// alias.
    /// </summary>
    public class SubtableDataService : ISubtableDataService
    {
        private readonly IDataModelProviderFactory _dataModelProviderFactory;
        private readonly IDialogSettingsProviderFactory _dialogSettingsProviderFactory;
        private readonly ISubtableSettingsProviderFactory _subtableSettingsProviderFactory;
        private readonly IIdProviderFactory _idProviderFactory;
        private readonly IDialogDataService _dialogDataService;

        #region Constructor

        public SubtableDataService(IDataModelProviderFactory dataModelProviderFactory, IDialogSettingsProviderFactory dialogSettingsProviderFactory, ISubtableSettingsProviderFactory subtableSettingsProviderFactory, IIdProviderFactory idProviderFactory, IDialogDataService dialogDataService)
        {
            _dataModelProviderFactory = dataModelProviderFactory ?? throw new ArgumentNullException(nameof(dataModelProviderFactory));
            _dialogSettingsProviderFactory = dialogSettingsProviderFactory ?? throw new ArgumentNullException(nameof(dialogSettingsProviderFactory));
            _subtableSettingsProviderFactory = subtableSettingsProviderFactory ?? throw new ArgumentNullException(nameof(subtableSettingsProviderFactory));
            _idProviderFactory = idProviderFactory ?? throw new ArgumentNullException(nameof(idProviderFactory));
            _dialogDataService = dialogDataService ?? throw new ArgumentNullException(nameof(dialogDataService));
        }

        #endregion
        #region ISubtableDataService
        
        /// <summary>
        /// gid is the parent row's id; it is both stored as each subtable's ForeignKey and used to
        /// find that subtable's child rows.
        /// </summary>
        public Result<IList<Subtable>> GetSubtableDialogData(DatabaseConfiguration databaseConfiguration, string tableName, string gid)
        {
            var alias = databaseConfiguration.Alias;
            var dataModelProvider = _dataModelProviderFactory.GetProvider(alias);
            var parentTableInfo = dataModelProvider.GetInfosByTableName(tableName);
            // Without parent info there is no topic or Interlis name to look up subtables, so the
            // error is returned at once.
            if (!parentTableInfo.Success)
            {
                return Result<IList<Subtable>>.FromError(parentTableInfo.ToPrettyString());
            }

            var tableTopicId = parentTableInfo.Value.TopicId;
            var tableInterlisName = parentTableInfo.Value.InterlisName;

            var geosproConstants = new GeosProConstants(databaseConfiguration.Type);
            var idProvider = _idProviderFactory.CreateProvider(alias);
                
            var subtableSettingsProvider = _subtableSettingsProviderFactory.CreateProvider(alias);
            var subtableInfos = subtableSettingsProvider.GetSubtableInfos(tableTopicId, tableInterlisName);

            var subtables = new List<Subtable>();
            // Each entry pairs a subtable's Interlis name with its open flag; output order follows
            // this sequence.
            foreach (var (subtableInterlisName, isOpen) in subtableInfos)
            {
                var tableInfo = dataModelProvider.GetInfosByInterlisName(subtableInterlisName);
                // One unresolvable subtable fails the whole request; subtables built so far are
                // discarded.
                if (!tableInfo.Success)
                {
                    return Result<IList<Subtable>>.FromError(tableInfo.ToPrettyString());
                }
                var subtableTableName = tableInfo.Value.TableName;
                
                var tableSchemaResult = dataModelProvider.GetSchema(subtableTableName);
                if (!tableSchemaResult.Success)
                {
                    return Result<IList<Subtable>>.FromError(tableSchemaResult.ToPrettyString());
                }
                var tableSchema = tableSchemaResult.Value;
                // Picks the first foreign key that references the parent table by name; other keys
                // to the same parent are ignored.
                var foreignKey = tableSchema.ForeignKeyList.FirstOrDefault(fk => fk.ForeignTablesByName.ContainsKey(parentTableInfo.Value.TableName));

                // Subtables that cannot be linked to the parent are skipped silently rather than
                // reported as errors.
                if (foreignKey == null) {continue;}
                
                var foreignKeyColumn = foreignKey.KeyColumn.Name;


                // Display name is the last colon-separated segment, e.g. "Topic:Class" gives
                // "Class"; a name without a colon is kept whole.
                var subtableName = subtableInterlisName.Split(':').Last();
                var subtable = new Subtable
                {
                    Name = subtableName,
                    IsOpen = isOpen,
                    TableName = subtableTableName,
                    ForeignKey = gid,
                    ForeignKeyColumn = foreignKeyColumn,
                };

                // Collects the subtable's GID values for rows whose foreign key column equals gid.
                var foreignIds = idProvider.GetColumnAWhereColumnBEqualsValue(subtableTableName, geosproConstants.GIDColumn, foreignKeyColumn, gid);
                // Settings and view objects are loaded only when child rows exist; otherwise the
                // subtable is still added, with IsList false and no view objects added here.
                if (foreignIds.Any())
                {
                    var dialogSettingsProvider = _dialogSettingsProviderFactory.CreateProvider(alias);
                    var settings = dialogSettingsProvider.GetSubtableSettings(tableTopicId, tableInterlisName, subtableInterlisName);
                    // List view is chosen only when an "Ansicht" setting exists with the exact
                    // value "Liste"; a missing setting gives false.
                    subtable.IsList = settings.SettingsList.FirstOrDefault(s => s.Key == "Ansicht")?.Value == "Liste";

                    // The request identifies the subtable by GID; the matching ids from foreignIds
                    // are passed separately to restrict the loaded rows.
                    var requestArguments = new DialogRequestArguments { DatabaseAlias = alias, TableName = subtableTableName, IdColumn = geosproConstants.GIDColumn };
                    var dataForSubtable = _dialogDataService.GetSortedAndFilteredViewObjectGroupForSubtable(databaseConfiguration, tableSchema, settings, requestArguments, foreignIds);

                    var viewObjects = dataForSubtable.ViewObjects;
                    subtable.ViewObjects.AddRange(viewObjects);
                }

                subtables.Add(subtable);
            }

            return Result<IList<Subtable>>.FromValue(subtables);
        }

        #endregion

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
    }
}
