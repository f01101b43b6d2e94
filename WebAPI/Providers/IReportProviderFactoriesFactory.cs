/*
 * Adds the report data provider factory; ReportController takes both its factories from this
 * contract.
 */
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Report;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Providers
{
	public interface IReportProviderFactoriesFactory : IDataProviderFactoriesFactory
	{
		IReportDataProviderFactory GetReportDataProviderFactory();
	}
}
