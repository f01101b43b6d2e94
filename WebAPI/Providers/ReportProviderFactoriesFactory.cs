/*
 * Pairs a data model provider factory with a report data provider factory, so report code can
 * reach both through one object. Both are stored as given, with no null checks, and each getter
 * returns that same instance.
 */
using Garrolor.CH.GeosProServicesApi.Providers.Factories;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Report;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Providers
{
	public class ReportProviderFactoriesFactory : IReportProviderFactoriesFactory, IDataProviderFactoriesFactory
	{
		private readonly IDataModelProviderFactory _dataModelProviderFactory;
		private readonly IReportDataProviderFactory _reportDataProviderFactory;

		public ReportProviderFactoriesFactory(IDataModelProviderFactory dataModelProviderFactory, IReportDataProviderFactory reportDataProviderFactory)
		{
			_dataModelProviderFactory = dataModelProviderFactory;
			_reportDataProviderFactory = reportDataProviderFactory;
		}

		public IDataModelProviderFactory GetDataModelProviderFactory()
		{
			return _dataModelProviderFactory;
		}

		public IReportDataProviderFactory GetReportDataProviderFactory()
		{
			return _reportDataProviderFactory;
		}
	}
}
