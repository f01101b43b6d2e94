/*
 * Adds three dialog-related factories to the inherited data model provider factory: dialog
 * settings, permission settings and dialog data providers.
 */
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Dialog;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Settings;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Providers
{
	public interface IDialogProviderFactoriesFactory : IDataProviderFactoriesFactory
	{
		IDialogSettingsProviderFactory GetDialogSettingsProviderFactory();

		IPermissionSettingsProviderFactory GetPermissionSettingsProviderFactory();

		IDialogDataProviderFactory GetDialogDataProviderFactory();
	}
}
