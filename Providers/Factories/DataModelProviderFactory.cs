using System;
using System.Collections.Concurrent;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Providers;

namespace Garrolor.CH.GeosProServicesApi.Providers.Factories
{
    /// <summary>
    /// Keeps one <see cref="DataModelProvider"/> per database alias, each over the alias's Interlis model export XML.
    /// </summary>
    public class DataModelProviderFactory : IDataModelProviderFactory
    {
        private readonly ConcurrentDictionary<string, IDataModelProvider> _providers =
            new ConcurrentDictionary<string, IDataModelProvider>(StringComparer.OrdinalIgnoreCase);

        public IDataModelProvider GetProvider(string databaseAlias)
        {
            return _providers.GetOrAdd(databaseAlias, alias =>
                new DataModelProvider(DatabaseConfigurationProvider.GetFullPath(DatabaseConfigurationProvider.Get(alias).InterlisModelExportPath)));
        }
    }
}
