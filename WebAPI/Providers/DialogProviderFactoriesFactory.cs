/*
 * Bundles the four provider factories a dialog request needs (data model, dialog settings,
 * permission settings and dialog data) into one object built through the constructor. Each getter
 * returns the instance it was given, so every caller shares the same factory objects for as long
 * as this object lives. The constructor does no null checks, so a missing factory only shows up
 * when a caller uses what a getter returns.
 */
using Garrolor.CH.GeosProServicesApi.Providers.Factories;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Dialog;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Settings;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Providers
{
	public class DialogProviderFactoriesFactory : IDialogProviderFactoriesFactory, IDataProviderFactoriesFactory
	{
		private readonly IDataModelProviderFactory _dataModelProviderFactory;
		private readonly IDialogSettingsProviderFactory _dialogSettingsProviderFactory;
		private readonly IPermissionSettingsProviderFactory _permissionSettingsProviderFactory;
		private readonly IDialogDataProviderFactory _dialogDataProviderFactory;

		/// <summary>
		/// Stores each factory as given; none is copied or wrapped.
		/// </summary>
		public DialogProviderFactoriesFactory(IDataModelProviderFactory dataModelProviderFactory, IDialogSettingsProviderFactory dialogSettingsProviderFactory, IPermissionSettingsProviderFactory permissionSettingsProviderFactory, IDialogDataProviderFactory dialogDataProviderFactory)
		{
			_dataModelProviderFactory = dataModelProviderFactory;
			_dialogSettingsProviderFactory = dialogSettingsProviderFactory;
			_permissionSettingsProviderFactory = permissionSettingsProviderFactory;
			_dialogDataProviderFactory = dialogDataProviderFactory;
		}

		public IDataModelProviderFactory GetDataModelProviderFactory()
		{
			return _dataModelProviderFactory;
		}

		public IDialogSettingsProviderFactory GetDialogSettingsProviderFactory()
		{
			return _dialogSettingsProviderFactory;
		}

		public IPermissionSettingsProviderFactory GetPermissionSettingsProviderFactory()
		{
			return _permissionSettingsProviderFactory;
		}

		public IDialogDataProviderFactory GetDialogDataProviderFactory()
		{
			return _dialogDataProviderFactory;
		}
	}
}
