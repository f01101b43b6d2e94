using System.Collections.Generic;
using System.Linq;

namespace Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Services
{
	public class ServiceConfigurations : List<ServiceConfiguration>
	{
		/// <summary>The configuration of the service, null when the database does not list it.</summary>
		public ServiceConfiguration Get(ServiceType type)
		{
			return this.FirstOrDefault(service => service.Type == type);
		}
	}
}
