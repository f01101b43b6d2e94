/*
 * Returns the executing assembly's product and file version, read from the file at its location,
 * together with the licensing service's current IsLicensed and Status values as a ProductInfo
 * object.
 */
using System.Diagnostics;
using System.Reflection;
using System.Web.Http;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Product;
using log4net;
using log4net.Config;
using ProductInfo = Garrolor.CH.GeosProServicesApi.Domain.Dto.Product.ProductInfo;
using Garrolor.CH.GeosProServicesApi.WebAPI.Licensing;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Controllers
{
	[RoutePrefix("api/ProductInfos")]
	public class ProductInfosController : ApiController
	{
		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Has no attribute, so Web API maps it to GET by its name; the license fields are read as
        /// they are, without calling Check.
        /// </summary>
        public IHttpActionResult Get()
		{
			Log.Debug("get product infos");

			Assembly assembly = Assembly.GetExecutingAssembly();
			FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);

			var productInfo = new ProductInfo
			{
				ProductVersion = fileVersionInfo.ProductVersion,
				FileVersion = fileVersionInfo.FileVersion,
				LicenseValid = LicensingService.IsLicensed,
				LicenseStatus = LicensingService.Status
			};
			return Ok(productInfo);
		}
	}
}
