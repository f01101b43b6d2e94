/*
 * Creates a DialogSettingsProvider for a database alias, giving it a query factory from the
 * alias's provider name and connection string, the whole configuration and a G5SettingsConverter
 * built for the database type.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Converters;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Providers;
using Garrolor.CH.GeosProServicesApi.Providers.Settings;
using Garrolor.CH.Utils.Sql.SqlKata;
using Garrolor.CH.Utils.Sql.SqlKata.Factories;

namespace Garrolor.CH.GeosProServicesApi.Providers.Factories.Settings
{
    public class DialogSettingsProviderFactory : IDialogSettingsProviderFactory
    {
        private readonly IQueryFactoryFactory _queryFactoryFactory = new QueryFactoryFactory();

        public IDialogSettingsProvider CreateProvider(string databaseAlias)
        {
            // A new query factory and converter are made on every call.
            var databaseConfiguration = DatabaseConfigurationProvider.Get(databaseAlias);
            IQueryFactory queryFactory = _queryFactoryFactory.CreateQueryFactory(databaseConfiguration.ProviderInvariantName, databaseConfiguration.ConnectionString);
            return new DialogSettingsProvider(queryFactory, databaseConfiguration, new G5SettingsConverter(databaseConfiguration.Type));
        }
    }
}
