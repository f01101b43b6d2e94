/*
 * Declares an empty Web API controller under the api/Proxy route prefix.
 */
using System.Net.Http;
using System.Web.Http;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Controllers
{
    [RoutePrefix("api/Proxy")]
    public class ProxyController : ApiController
    {
    }
}
