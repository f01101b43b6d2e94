/*
 * Maps a report alias to the converter for that report and passes the report sources and database
 * type through to it. The alias must match exactly, including case.
 */
using System;
using Garrolor.CH.GeosProServicesApi.Domain.ReportSources;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters.Factories
{
    public class ReportConverterFactory : IReportConverterFactory
    {
        public IReportConverter CreateReportConverter(string reportAlias, IReportSources sources,
            DatabaseType databaseType)
        {
            switch (reportAlias)
            {
                case "flaechenverzeichnis":
                    return new FlaechenverzeichnisConverter(sources, databaseType);
                case "schachtprotokollNS":
                    return new SchachtprotokollNormschachtConverter(sources, databaseType);
                case "schachtprotokollSBW":
                    return new SchachtprotokollSpezialbauwerkConverter(sources, databaseType);
                // Any other alias, null included, ends here with an ArgumentException naming the
                // parameter, so each new report needs its own case.
                default:
                    throw new ArgumentException($"Report alias {reportAlias} not mapped to any {nameof(IReportConverter)}.", nameof(reportAlias));
            }
        }
    }
}
