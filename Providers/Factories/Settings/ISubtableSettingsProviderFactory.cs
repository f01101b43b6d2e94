/*
 * Declares creation of an ISubtableSettingsProvider from a database alias string.
 */
using Garrolor.CH.GeosProServicesApi.Providers.Settings;

namespace Garrolor.CH.GeosProServicesApi.Providers.Factories.Settings
{
    public interface ISubtableSettingsProviderFactory
    {
        ISubtableSettingsProvider CreateProvider(string databaseAlias);
    }
}
