/*
 * Maps a report alias to the report-source object that supplies that report's tables and joins.
 * Only the three aliases in the switch are accepted, matched case-sensitively; the
 * Flaechenverzeichnis source takes no model version, while both Schachtprotokoll sources receive
 * it.
 */
using System;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.GeosPro.InterlisModel;

namespace Garrolor.CH.GeosProServicesApi.Domain.ReportSources.Factories { 

    public class ReportSourcesFactory : IReportSourcesFactory
    {
        public IReportSources CreateReportSources(String reportAlias, String tablePrefix,
            DatabaseType databaseType, InterlisModelVersion interlisModelVersion)
        {
            switch (reportAlias)
            {
                case "flaechenverzeichnis":
                    return new FlaechenverzeichnisSources(tablePrefix, databaseType);
                case "schachtprotokollNS":
                    return new SchachtprotokollNormschachtSources(tablePrefix, databaseType, interlisModelVersion);
                case "schachtprotokollSBW":
                    return new SchachtprotokollSpezialbauwerkSources(tablePrefix, databaseType, interlisModelVersion);
              
                default:
                    // Any other alias, null included, ends here, so a new report needs its own
                    // case; the exception names the reportAlias parameter.
                    throw new ArgumentException($"report alias {reportAlias} not mapped to any IReportSources", nameof(reportAlias));
            }
        }
    }
}
