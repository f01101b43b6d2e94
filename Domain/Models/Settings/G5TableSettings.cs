/*
 * Groups a table's settings under its ID and name, keeping the raw list and a key-to-value
 * dictionary built from it once at construction.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Settings
{
    public class G5TableSettings
    {
        public G5TableSettings(int id, string tableName, IList<G5Setting> settingsList)
        {
            ID = id;
            TableName = tableName;
            // A null list becomes empty. When keys repeat, the first setting's value wins and
            // later ones are skipped. Items added to SettingsList afterwards never reach Settings.
            SettingsList = settingsList ?? new List<G5Setting>();
            Settings = new Dictionary<string, string>();
            foreach (var setting in SettingsList)
            {
                if (!Settings.ContainsKey(setting.Key))
                {
                    Settings.Add(setting.Key, setting.Value);
                }
            }
        }

        /// <summary>
        /// Leaves ID at 0 and TableName null, and both are get-only, so they stay that way.
        /// </summary>
        public G5TableSettings()
        {
            SettingsList = new List<G5Setting>();
            Settings = new Dictionary<string, string>();
        }

        public int ID { get; }

        public string TableName { get; }
        public IDictionary<string, string> Settings { get; }
        public IList<G5Setting> SettingsList { get; }
    }
}
