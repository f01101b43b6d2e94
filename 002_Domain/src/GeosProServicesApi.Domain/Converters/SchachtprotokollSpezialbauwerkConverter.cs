using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Enums;
using Garrolor.CH.GeosProServicesApi.Domain.Extensions;
using Garrolor.CH.GeosProServicesApi.Domain.ReportSources;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.GeosProServicesApi.Persistence.Database.Repositories;
using Garrolor.CH.GeosProServicesApi.Persistence.Entities;
using Garrolor.CH.GeosProServicesApi.Persistence.Entities.Reports;
using Garrolor.CH.GeosProServicesApi.Persistence.QueryDtos;
using Garrolor.CH.GeosProServicesApi.Persistence.QueryDtos.Enums;
using Garrolor.CH.GeosProServicesApi.Persistence.QueryDtos.Reports;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters
{
    public partial class SchachtprotokollSpezialbauwerkConverter : IReportConverter
    {
        private readonly IReportSources _sources;
        private readonly SchachtprotokollConstants _schachtprotokollConstants;

        public SchachtprotokollSpezialbauwerkConverter(IReportSources sources, DatabaseType databaseType)
        {
            _sources = sources;
            _schachtprotokollConstants = new SchachtprotokollConstants(databaseType);
        }
    }
}
