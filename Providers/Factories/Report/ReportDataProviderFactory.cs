/*
 * Creates a ReportDataProvider for a database alias over a query factory built from its provider
 * invariant name and connection string, together with the database type and a
 * ReportConverterFactory.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Converters.Factories;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Providers;
using Garrolor.CH.GeosProServicesApi.Providers.Report;
using Garrolor.CH.Utils.Sql.SqlKata;
using Garrolor.CH.Utils.Sql.SqlKata.Factories;

namespace Garrolor.CH.GeosProServicesApi.Providers.Factories.Report
{
    public class ReportDataProviderFactory : IReportDataProviderFactory
    {
        private readonly IQueryFactoryFactory _queryFactoryFactory = new QueryFactoryFactory();

        public IReportDataProvider CreateProvider(string databaseAlias)
        {
            // Every call looks the alias up and builds its own query factory and a new converter
            // factory.
            var databaseConfiguration = DatabaseConfigurationProvider.Get(databaseAlias);
            IQueryFactory queryFactory = _queryFactoryFactory.CreateQueryFactory(databaseConfiguration.ProviderInvariantName, databaseConfiguration.ConnectionString);
            return new ReportDataProvider(queryFactory, databaseConfiguration.Type, new ReportConverterFactory());
        }
    }
}
