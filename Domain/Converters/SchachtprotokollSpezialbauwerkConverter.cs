/*
 * Turns query results into a report by handing the injected report sources and database-type
 * constants to the static SchachtprotokollConverter.ConvertReport together with the table schemas.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Dto;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.ReportSources;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters
{
    public partial class SchachtprotokollSpezialbauwerkConverter : IReportConverter
    {
        private readonly IReportSources _sources;
        private readonly SchachtprotokollConstants _schachtprotokollConstants;

        public SchachtprotokollSpezialbauwerkConverter(IReportSources sources, DatabaseType databaseType)
        {
            _sources = sources;
            // The constants are built once here from the database type, so every ConvertReport
            // call on this instance uses the same set.
            _schachtprotokollConstants = new SchachtprotokollConstants(databaseType);
        }

        public IReport ConvertReport(IDictionary<string, TableSchema> schemas, G5TableSettings reportSettings, IList<dynamic> queryResult)
        {
            // The report comes entirely from the shared static conversion, which receives the
            // sources and constants held since construction.
            return SchachtprotokollConverter.ConvertReport(_sources, _schachtprotokollConstants, schemas, queryResult);
        }
    }
}
