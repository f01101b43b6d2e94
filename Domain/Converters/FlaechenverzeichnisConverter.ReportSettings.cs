/*
 * Looks up one report table setting by key, yielding null when the key is absent.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters
{
    public partial class FlaechenverzeichnisConverter : IReportConverter
    {
        private static string GetSettingsValue(G5TableSettings reportSettings, string key)
        {
            string value = reportSettings.Settings.ContainsKey(key) ? reportSettings.Settings[key] : null;
            // A stored value equal to this fixed marker is also returned as null.
            if (value != "C5aEFRk7t56RStt7gE")
            {
                return value;
            }
            return null;
        }
    }
}
