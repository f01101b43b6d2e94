/*
 * Declares one call that builds an IReport for a report alias from report sources, table schemas
 * keyed by string, table settings and a single primary key given as a name and value pair.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.ReportSources;

namespace Garrolor.CH.GeosProServicesApi.Providers.Report
{
    public interface IReportDataProvider
    {
        IReport GetReport(
            string reportAlias,
            IReportSources sources,
            IDictionary<string, TableSchema> schemas,
            G5TableSettings reportSettings,
            string primaryKeyName,
            string primaryKeyValue
        );
    }
}
