/*
 * Creates a GeometryProvider from a configuration the caller already holds, so no alias lookup
 * happens here; the query factory comes from its provider name and connection string, and the
 * database type picks the SQL dialect.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.GeosProServicesApi.Providers.Map;
using Garrolor.CH.Utils.Sql.SqlKata;
using Garrolor.CH.Utils.Sql.SqlKata.Factories;

namespace Garrolor.CH.GeosProServicesApi.Providers.Factories.Map
{
    public class GeometryProviderFactory : IGeometryProviderFactory
    {
        private readonly IQueryFactoryFactory _queryFactoryFactory = new QueryFactoryFactory();

        public IGeometryProvider CreateProvider(DatabaseConfiguration databaseConfiguration)
        {
            IQueryFactory queryFactory = _queryFactoryFactory.CreateQueryFactory(databaseConfiguration.ProviderInvariantName, databaseConfiguration.ConnectionString);
            return new GeometryProvider(queryFactory, databaseConfiguration.Type);
        }
    }
}
