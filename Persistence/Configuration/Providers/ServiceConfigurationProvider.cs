using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Services;

namespace Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Providers
{
	/// <summary>
	/// Whether a database offers one service; a database that does not list the service answers the given default.
	/// </summary>
	public class ServiceConfigurationProvider
	{
		private readonly ServiceType _serviceType;
		private readonly bool _enabledWhenNotListed;

		public ServiceConfigurationProvider(ServiceType serviceType, bool enabledWhenNotListed)
		{
			_serviceType = serviceType;
			_enabledWhenNotListed = enabledWhenNotListed;
		}

		public bool IsEnabled(string alias)
		{
			if (!DatabaseConfigurationProvider.Has(alias))
			{
				return false;
			}

			var service = DatabaseConfigurationProvider.Get(alias).Services.Get(_serviceType);
			return service?.Enabled ?? _enabledWhenNotListed;
		}
	}
}
