using Castle.Core.Logging;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.ReportSources;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters
{
    public partial class SchachtprotokollNormschachtConverter : IReportConverter
    {
        private readonly IReportSources _sources;
        private readonly SchachtprotokollConstants _schachtprotokollConstants;
        public SchachtprotokollNormschachtConverter(IReportSources sources, DatabaseType databaseType)
        {
            _sources = sources;
            _schachtprotokollConstants = new SchachtprotokollConstants(databaseType);
        }
    }
}
