/*
 * Creates a BoundingBoxProvider for a database alias over a query factory built from its provider
 * invariant name and connection string.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Providers;
using Garrolor.CH.GeosProServicesApi.Providers.Map;
using Garrolor.CH.Utils.Sql.SqlKata;
using Garrolor.CH.Utils.Sql.SqlKata.Factories;

namespace Garrolor.CH.GeosProServicesApi.Providers.Factories.Map
{
    public class BoundingBoxProviderFactory : IBoundingBoxProviderFactory
    {
        private readonly IQueryFactoryFactory _queryFactoryFactory = new QueryFactoryFactory();

        public IBoundingBoxProvider CreateProvider(string databaseAlias)
        {
            // Only the connection details are used; the provider runs whatever statement its
            // caller hands it.
            var databaseConfiguration = DatabaseConfigurationProvider.Get(databaseAlias);
            IQueryFactory queryFactory = _queryFactoryFactory.CreateQueryFactory(databaseConfiguration.ProviderInvariantName, databaseConfiguration.ConnectionString);
            return new BoundingBoxProvider(queryFactory);
        }
    }
}
