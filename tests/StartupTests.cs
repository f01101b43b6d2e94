/*
 * Checks the running service from the shared ServiceHost collection: the product-info and licence
 * endpoints must report an invalid licence because no licence server can be reached, and
 * api/Dialog must answer 403 while unlicensed. The last test works in-process through
 * StartedConfiguration and checks that the dependency resolver builds every concrete ApiController
 * in the controllers' assembly.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Garrolor.CH.GeosProServicesApi.WebAPI.Controllers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garrolor.CH.GeosProServicesApi.Tests
{
	[Collection(nameof(ServiceHost))]
	public class StartupTests
	{
		private readonly ServiceHost _host;

		public StartupTests(ServiceHost host)
		{
			_host = host;
		}

		private JObject GetJson(string path)
		{
			var response = _host.Client.GetAsync(path).Result;
			// Checks the status before parsing, so a failure shows the status rather than a JSON
			// parse error.
			Assert.Equal(HttpStatusCode.OK, response.StatusCode);
			return JObject.Parse(response.Content.ReadAsStringAsync().Result);
		}

		[Fact]
		public void ProductInfosTellTheVersionAndTheRefusedLicence()
		{
			var productInfo = GetJson("api/ProductInfos");

			Assert.False(string.IsNullOrEmpty((string)productInfo["productVersion"]));
			Assert.False((bool)productInfo["licenseValid"]);
			Assert.Contains("licence server is not available", (string)productInfo["licenseStatus"]);
		}

		[Fact]
		public void LicenseCheckAnswersTheRefusal()
		{
			var licence = GetJson("api/License");

			Assert.False((bool)licence["isLicensed"]);
			Assert.Contains("licence server is not available", (string)licence["status"]);
		}

		[Fact]
		public void DialogIsRefusedWhileUnlicensed()
		{
			var body = new StringContent("{\"databaseAlias\":\"geosconnect\",\"tableName\":\"x\",\"idColumn\":\"gid\"}", Encoding.UTF8, "application/json");

			var response = _host.Client.PostAsync("api/Dialog", body).Result;

			Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
			Assert.Contains("licence server is not available", response.Content.ReadAsStringAsync().Result);
		}

		[Fact]
		public void KernelResolvesEveryController()
		{
			var started = new StartedConfiguration();
			// Finds the controllers by reflection and skips abstract types, which cannot be
			// resolved.
			var controllers = typeof(DialogController).Assembly.GetTypes().Where(type => typeof(ApiController).IsAssignableFrom(type) && !type.IsAbstract).ToList();

			// Makes sure the reflection found controllers at all, so Assert.All cannot pass on an
			// empty list.
			Assert.Contains(typeof(MapController), controllers);
			Assert.All(controllers, controller => Assert.IsAssignableFrom(controller, started.Configuration.DependencyResolver.GetService(controller)));
		}
	}
}
