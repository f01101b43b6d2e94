/*
 * Decides which columns of a graph relation are visible according to G5 table settings. The
 * constructor flattens the settings into a dictionary keyed by field name. GetVisibleColumns
 * derives each column's field name from its name and its per-relation suffix number, then keeps
 * only the columns whose settings carry a Visible entry that FieldIsVisible accepts.
 */
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Converters;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services
{
    public class VisibleColumnsService : IVisibleColumnsService
    {
        private readonly IDictionary<string, Dictionary<string, G5Setting>> _settings;
        private readonly IDictionary<GrivisGraphEdge, Dictionary<ColumnSchema, int>> _columnSuffixesByRelation;
        
        public VisibleColumnsService(G5TableSettings settings, IDictionary<GrivisGraphEdge, Dictionary<ColumnSchema, int>> columnSuffixesByRelation)
        {
            _settings = G5SettingsConverter.TableSettingsToDictionary(settings);
            _columnSuffixesByRelation = columnSuffixesByRelation;
        }
        
        public ISet<ColumnSchema> GetVisibleColumns(GrivisGraphEdge edge)
        {
            // A column is dropped when its derived field name has no settings entry or its
            // settings lack the Visible key, so a column with no settings is hidden. An edge that
            // is not in the map makes the indexer throw KeyNotFoundException.
            return _columnSuffixesByRelation[edge].Select(pair => (pair.Key, G5SettingsUtils.GetFieldName(pair.Key.Name, pair.Value)))
                .Where(tuple => _settings.ContainsKey(tuple.Item2))
                .Select(tuple => (tuple.Item1, _settings[tuple.Item2]))
                .Where(tuple => tuple.Item2.ContainsKey(G5SettingsConstants.Visible) && G5SettingsUtils.FieldIsVisible(tuple.Item2[G5SettingsConstants.Visible]))
                .Select(tuple => tuple.Item1).ToHashSet();
        }
    }
}
