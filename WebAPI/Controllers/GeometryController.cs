/*
 * Sets up a Web API controller under the api/Geometry route prefix. Its constructor rejects a null
 * factory argument, then takes the data model, dialog data and dialog settings provider factories
 * from that one factory and keeps them in readonly fields.
 */
using System;
using System.Web.Http;
using Garrolor.CH.GeosProServicesApi.Providers.Factories;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Dialog;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Settings;
using Garrolor.CH.GeosProServicesApi.WebAPI.Providers;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Controllers
{
	[RoutePrefix("api/Geometry")]
	public class GeometryController : ApiController
	{
		private readonly IDataModelProviderFactory _dataModelProviderFactory;
		private readonly IDialogDataProviderFactory _dialogDataProviderFactory;
		private readonly IDialogSettingsProviderFactory _dialogSettingsProviderFactory;

		public GeometryController(IDialogProviderFactoriesFactory dialogProviderFactoriesFactory)
		{
			if (dialogProviderFactoriesFactory == null) throw new ArgumentNullException(nameof(dialogProviderFactoriesFactory));
			
			// Each of the three factories is requested once per controller instance and kept for
			// that instance's lifetime.
			_dataModelProviderFactory = dialogProviderFactoriesFactory.GetDataModelProviderFactory();
			_dialogDataProviderFactory = dialogProviderFactoriesFactory.GetDialogDataProviderFactory();
			_dialogSettingsProviderFactory = dialogProviderFactoriesFactory.GetDialogSettingsProviderFactory();
		}
	}
}
