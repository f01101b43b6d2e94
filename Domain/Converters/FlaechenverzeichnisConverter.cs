/*
 * Part of a report converter that holds an injected report-source provider and a constants object
 * built for one database type, both set once in the constructor.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.ReportSources;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters
{
    public partial class FlaechenverzeichnisConverter : IReportConverter
    {
        private readonly IReportSources _sources;

        private readonly FlaechenverzeichnisConstants _flaechenverzeichnisConstants;

        public FlaechenverzeichnisConverter(
            IReportSources sources,
            DatabaseType databaseType)
        {
            _sources = sources;
            // The constants are built only here from the given database type, so each converter
            // instance stays tied to that single database type.
            _flaechenverzeichnisConstants = new FlaechenverzeichnisConstants(databaseType);
        }
    }
}
