/*
 * Declares how a report converter is obtained for a report alias, built from that report's sources
 * and the database type.
 */
using Garrolor.CH.GeosProServicesApi.Domain.ReportSources;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters.Factories {
    public interface IReportConverterFactory
    {
        IReportConverter CreateReportConverter(string reportAlias, IReportSources sources, DatabaseType databaseType);
    }
}
