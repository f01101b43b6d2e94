/*
 * A database's entry for one service; listed entries default to enabled.
 */
namespace Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Services
{
	public class ServiceConfiguration
	{
		public ServiceType Type { get; set; }

		public bool Enabled { get; set; } = true;

		public bool AllowDigitizeGeometry { get; set; }
	}
}
