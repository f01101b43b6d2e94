/*
 * Declares creation of an IReportDataProvider from a database alias string.
 */
using Garrolor.CH.GeosProServicesApi.Providers.Report;

namespace Garrolor.CH.GeosProServicesApi.Providers.Factories.Report
{
    public interface IReportDataProviderFactory
    {
        IReportDataProvider CreateProvider(string databaseAlias);
    }
}
