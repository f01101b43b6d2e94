/*
 * Creates a LookupDataProvider for a database alias over a query factory built from its provider
 * invariant name and connection string, passing the database type on.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Providers;
using Garrolor.CH.GeosProServicesApi.Providers.Dialog;
using Garrolor.CH.Utils.Sql.SqlKata;
using Garrolor.CH.Utils.Sql.SqlKata.Factories;

namespace Garrolor.CH.GeosProServicesApi.Providers.Factories.Dialog
{
    public class LookupDataProviderFactory : ILookupDataProviderFactory
    {
        private readonly IQueryFactoryFactory _queryFactoryFactory = new QueryFactoryFactory();

        public ILookupDataProvider CreateProvider(string databaseAlias)
        {
            // Each call repeats the configuration lookup and builds its own query factory.
            var databaseConfiguration = DatabaseConfigurationProvider.Get(databaseAlias);
            IQueryFactory queryFactory = _queryFactoryFactory.CreateQueryFactory(databaseConfiguration.ProviderInvariantName, databaseConfiguration.ConnectionString);
            return new LookupDataProvider(queryFactory, databaseConfiguration.Type);
        }
    }
}
