/*
 * Declares one parameterless call that returns a single G5TableSettings instance.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;

namespace Garrolor.CH.GeosProServicesApi.Providers.Settings
{
    public interface IReportSettingsProvider
    {
        G5TableSettings GetSettings();
    }
}
