/*
 * Declares how report sources are built from a report alias, a table prefix, the database type and
 * the Interlis model version.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.GeosPro.InterlisModel;

namespace Garrolor.CH.GeosProServicesApi.Domain.ReportSources.Factories {
    public interface IReportSourcesFactory
    {
        IReportSources CreateReportSources(string reportAlias, string tablePrefix, DatabaseType databaseType, InterlisModelVersion interlisModelVersion);
    }
}
