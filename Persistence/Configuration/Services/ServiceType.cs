/*
 * The services a configured database can list among its Services.
 */
namespace Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Services
{
	public enum ServiceType
	{
		GeosProDialogRest,
		Map,
		Report
	}
}
