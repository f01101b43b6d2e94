/*
 * Base contract that hands out the factory of data model providers.
 */
using Garrolor.CH.GeosProServicesApi.Providers.Factories;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Providers
{
	public interface IDataProviderFactoriesFactory
	{
		IDataModelProviderFactory GetDataModelProviderFactory();
	}
}
