/*
 * Declares reads of G5TableSettings for a topic and table, or for a subtable named under them.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;

namespace Garrolor.CH.GeosProServicesApi.Providers.Settings
{
    public interface IDialogSettingsProvider
    {
        G5TableSettings GetSettings(string topic, string table);

        G5TableSettings GetSubtableSettings(string topic, string table, string subtable);
    }
}
