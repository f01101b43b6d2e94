/*
 * Exposes a GET action under api/License that calls LicensingService.Check and then returns its
 * IsLicensed and Status values as a small JSON object.
 */
using System.Web.Http;
using Garrolor.CH.GeosProServicesApi.WebAPI.Licensing;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Controllers
{
    [RoutePrefix("api/License")]
    public class LicenseController : ApiController
    {
        [HttpGet]
        public IHttpActionResult Check()
        {
            LicensingService.Check();

            return Ok(new
            {
                IsLicensed = LicensingService.IsLicensed,
                Status = LicensingService.Status
            });
        }
    }
}
