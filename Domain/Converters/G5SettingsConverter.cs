/*
 * Turns database rows of key, value and user columns into a G5TableSettings object, then regroups
 * those settings into a nested dictionary. Column names come from G5SettingsConstants built for
 * the database type given to the constructor. Each key is split at its last delimiter: the part
 * after it is the field and the part before it is the setting name.
 */
using Castle.Core.Internal;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters
{
    public sealed class G5SettingsConverter : IG5SettingsConverter
    {
        private readonly DatabaseType _databaseType;
        private readonly G5SettingsConstants _g5SettingsConstants;

        public G5SettingsConverter(DatabaseType databaseType)
        {
            _databaseType = databaseType;
            _g5SettingsConstants = new G5SettingsConstants(databaseType);
        }

        public G5TableSettings CreateG5TableSettings(IList<IDictionary<string, object>> result)
        {
            // With no rows there is nothing for First() to read, so a default-constructed object
            // is returned instead.
            if (result.IsNullOrEmpty())
                return new G5TableSettings();
            // The id and table name come only from the first row, so every row is expected to
            // carry the same ones.
            var firstRow = result.First();
            return new G5TableSettings(
                Convert.ToInt32(firstRow[_g5SettingsConstants.IdColumn], System.Globalization.CultureInfo.InvariantCulture),
                firstRow[_g5SettingsConstants.TableNameColumn]?.ToString(),
                result.Select(row => new G5Setting
                {
                    Key = row[G5SettingsConstants.GetKeyColumn(_databaseType)]?.ToString(),
                    Value = row[_g5SettingsConstants.ValueColumn]?.ToString(),
                    User = row[_g5SettingsConstants.UserColumn]?.ToString()
                }).ToList());

        }

        public static IDictionary<string, Dictionary<string, G5Setting>> TableSettingsToDictionary(G5TableSettings tableSettings)
        {
            // Settings are grouped by field, then by setting name within each field. If two
            // settings share both parts, only the first in list order is kept.
            return tableSettings.SettingsList.GroupBy(GetFieldName).ToDictionary(g => g.Key, g => g.GroupBy(GetSettingsName).ToDictionary(s => s.Key, s => s.First()));
        }

        public static string GetSettingsName(G5Setting setting)
        {
            return G5SettingsUtils.GetSubstringBeforeLastOccurrenceOfDelimiter(setting.Key, G5SettingsConstants.SettingsKeyDelimiter);
        }

        private static string GetFieldName(G5Setting setting)
        {
            return G5SettingsUtils.GetSubstringAfterLastOccurrenceOfDelimiter(setting.Key, G5SettingsConstants.SettingsKeyDelimiter);
        }
    }
}
