using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Licensing.Filter
{
	/// <summary>
	/// Refuses the request with 403 Forbidden while the product is not licensed (when the check is enabled).
	/// </summary>
	public class LicenseCheckFilterAttribute : ActionFilterAttribute
	{
		/// <summary>
		/// Fixed when the filter is created. With false, every request passes.
		/// </summary>
		private readonly bool _enabled;

		public LicenseCheckFilterAttribute(bool enabled)
		{
			_enabled = enabled;
		}

		public override void OnActionExecuting(HttpActionContext actionContext)
		{
			if (_enabled && !LicensingService.IsLicensed)
			{
				// Setting Response short-circuits the action. The body carries the current licence
				// status text.
				actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Forbidden, LicensingService.Status);
			}
		}
	}
}
