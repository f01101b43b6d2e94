/*
 * Drives the running service over HTTP through the ServiceHost shared by its xUnit collection. It
 * posts JSON map requests to api/Map and checks the returned image's size, type and pixels. It
 * reads back from the helper server at StubServersUrl the render call it received last and the
 * config that call fetched. It also fetches api/Pdf and checks the PDF body, and checks the status
 * code and reason for each refused map request. The "last" and "lastconfig" endpoints reflect
 * whichever request reached the helper server most recently, so the config test reads them
 * straight after its own post.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garrolor.CH.GeosProServicesApi.Tests
{
	/// <summary>
	/// Makes xUnit pass in the one ServiceHost built for the collection, shared with StartupTests,
	/// and keeps the classes of that collection from running in parallel.
	/// </summary>
	[Collection(nameof(ServiceHost))]
	public class MapAndPdfTests
	{
		/// <summary>
		/// Row ids of dlg_einzugsgebiet, sent in the 'ids' field; the config test sends both of
		/// them comma-separated.
		/// </summary>
		private const string Mattenhof = "33333333-0000-4000-8000-000000000001";
		private const string Weissenbuehl = "33333333-0000-4000-8000-000000000002";

		// the stand-in WMS server's plain colour and the fill colour of the default style (data/MapServiceConfig.json)
		private static readonly Color Background = Color.FromArgb(200, 230, 200);
		/// <summary>
		/// Pure red, matching the "#ff0000" fillColor that the config test reads from the default
		/// style.
		/// </summary>
		private static readonly Color Fill = Color.FromArgb(255, 0, 0);

		private readonly ServiceHost _host;

		public MapAndPdfTests(ServiceHost host)
		{
			_host = host;
		}

		/// <summary>
		/// Blocks on Result; the bodies below are single-quoted JSON, and the tests expect the
		/// service to accept them.
		/// </summary>
		private HttpResponseMessage PostMap(string body)
		{
			return _host.Client.PostAsync("api/Map", new StringContent(body, Encoding.UTF8, "application/json")).Result;
		}

		private static void AssertColour(Color expected, Color actual)
		{
			// Compares by the summed absolute RGB differences, ignoring alpha, so lossy JPEG
			// output can still pass; e.g. actual (250,10,5) against Fill gives 5+10+5 = 20 < 40.
			Assert.True(Math.Abs(expected.R - actual.R) + Math.Abs(expected.G - actual.G) + Math.Abs(expected.B - actual.B) < 40, $"{actual} is not {expected}");
		}

		[Theory]
		[InlineData("png", "image/png")]
		[InlineData("jpeg", "image/jpeg")]
		public void MapIsTheBackgroundWithTheRowsGeometryOverIt(string format, string mediaType)
		{
			// The doubled braces are literal braces in the interpolated string; borderWidth 10
			// leaves a margin that should show only background.
			var response = PostMap($"{{'databaseAlias': 'geosconnect', 'tableName': 'dlg_einzugsgebiet', 'idColumn': 'gid', 'ids': '{Mattenhof}', 'backgroundAlias': 'plan', 'width': 200, 'height': 160, 'borderWidth': 10, 'format': '{format}'}}");

			Assert.Equal(HttpStatusCode.OK, response.StatusCode);
			Assert.Equal(mediaType, response.Content.Headers.ContentType.MediaType);
			using (var image = new Bitmap(response.Content.ReadAsStreamAsync().Result))
			{
				Assert.Equal(new Size(200, 160), image.Size);
				// The centre pixel (100,80) must show the row's fill, while (5,5) and (100,5) lie
				// within the 10-pixel top margin and must show the background.
				AssertColour(Fill, image.GetPixel(100, 80));
				AssertColour(Background, image.GetPixel(5, 5));
				AssertColour(Background, image.GetPixel(100, 5));
			}
		}

		[Fact]
		public void MapConfigHoldsTheRowsGeoJsonTheBoundingBoxAndTheStyleUntilTheRenderPageHasReadIt()
		{
			// Two ids, 400 by 300 pixels, no backgroundAlias; only the status is checked here, and
			// the rest is read from the helper server.
			Assert.Equal(HttpStatusCode.OK, PostMap($"{{'databaseAlias': 'geosconnect', 'tableName': 'dlg_einzugsgebiet', 'idColumn': 'gid', 'ids': '{Mattenhof},{Weissenbuehl}', 'width': 400, 'height': 300}}").StatusCode);
			// "last" answers with the URL of the render call; its configGuid query parameter names
			// the stored config.
			var renderUrl = new Uri(_host.Client.GetStringAsync(ServiceHost.StubServersUrl + "last").Result);
			var configGuid = HttpUtility.ParseQueryString(renderUrl.Query)["configGuid"];

			var config = JObject.Parse(_host.Client.GetStringAsync(ServiceHost.StubServersUrl + "lastconfig").Result);

			// The config's geometry array holds GeoJSON as strings, so each item is parsed a
			// second time.
			var geometries = config["geometry"].Select(json => JObject.Parse((string)json)).ToList();
			Assert.Equal(2, geometries.Count);
			Assert.All(geometries, geometry => Assert.Equal("Polygon", (string)geometry["type"]));
			Assert.Equal(2600160, (double)geometries[1]["coordinates"][0][1][0]);
			// The box spans 2600160 - 2600000 = 160 by 1200085 - 1199965 = 120, the same 4:3 ratio
			// as the 400 by 300 request; its third value equals the x coordinate asserted above.
			Assert.Equal("2600000,1199965,2600160,1200085", (string)config["boundingBox"]);
			Assert.True((bool)config["style"]["isDefault"]);
			Assert.Equal("#ff0000", (string)config["style"]["fillColor"]);
			// Once the render page has read the config, fetching it again by its guid must give
			// 410 Gone, so a config can be read only once.
			Assert.Equal(HttpStatusCode.Gone, _host.Client.GetAsync("api/Map/config/" + configGuid).Result.StatusCode);
		}

		[Fact]
		public void PdfIsThePdfServicesAnswerForTheReportHostPage()
		{
			// contentPath decodes to api/ProductInfos and pdfParameters to "&format=A4"; both are
			// URL-encoded so they stay single query values.
			var response = _host.Client.GetAsync("api/Pdf?contentPath=api%2FProductInfos&pdfParameters=%26format%3DA4").Result;

			Assert.Equal(HttpStatusCode.OK, response.StatusCode);
			Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
			var pdf = response.Content.ReadAsStringAsync().Result;
			Assert.StartsWith("%PDF-", pdf);
			// The PDF body must contain the JSON of the page it was made from, which shows the PDF
			// service fetched contentPath from the app.
			Assert.Contains("\"productVersion\":\"3.0.16", pdf);
		}

		/// <summary>
		/// Each case gives a body, the expected status and a substring of the response text; they
		/// run from an empty body through missing fields, unknown names and a row without geometry
		/// to a background source that cannot be reached.
		/// </summary>
		[Theory]
		[InlineData("", HttpStatusCode.BadRequest, "must not be null")]
		[InlineData("{'databaseAlias': 'nowhere', 'tableName': 'dlg_einzugsgebiet', 'idColumn': 'gid', 'ids': '1'}", HttpStatusCode.BadRequest, "not configured")]
		[InlineData("{'databaseAlias': 'geosarchive', 'tableName': 'dlg_einzugsgebiet', 'idColumn': 'gid', 'ids': '1'}", HttpStatusCode.Forbidden, "not active")]
		[InlineData("{'databaseAlias': 'geosconnect', 'idColumn': 'gid', 'ids': '1'}", HttpStatusCode.BadRequest, "table name is missing")]
		[InlineData("{'databaseAlias': 'geosconnect', 'tableName': 'dlg_einzugsgebiet', 'ids': '1'}", HttpStatusCode.BadRequest, "id column is missing")]
		[InlineData("{'databaseAlias': 'geosconnect', 'tableName': 'dlg_einzugsgebiet', 'idColumn': 'gid'}", HttpStatusCode.BadRequest, "list of ids is missing")]
		[InlineData("{'databaseAlias': 'geosconnect', 'tableName': 'dlg_nirgends', 'idColumn': 'gid', 'ids': '1'}", HttpStatusCode.InternalServerError, "No schema information")]
		[InlineData("{'databaseAlias': 'geosconnect', 'tableName': 'dlg_einzugsgebiet', 'idColumn': 'nummer', 'ids': '1'}", HttpStatusCode.BadRequest, "idColumn << nummer >> not found")]
		[InlineData("{'databaseAlias': 'geosconnect', 'tableName': 'dlg_gemeinde', 'idColumn': 'gid', 'ids': '1'}", HttpStatusCode.BadRequest, "no geometry column")]
		[InlineData("{'databaseAlias': 'geosconnect', 'tableName': 'dlg_einzugsgebiet', 'idColumn': 'gid', 'ids': '1'}", HttpStatusCode.BadRequest, "No geometry found")]
		[InlineData("{'databaseAlias': 'geosconnect', 'tableName': 'dlg_einzugsgebiet', 'idColumn': 'gid', 'ids': '" + Mattenhof + "', 'backgroundAlias': 'offline', 'width': 200, 'height': 160}", HttpStatusCode.NotFound, "WMS request error")]
		public void MapRequestsTheCodeRefusesAreAnsweredWithTheReason(string body, HttpStatusCode status, string reason)
		{
			var response = PostMap(body);

			Assert.Equal(status, response.StatusCode);
			Assert.Contains(reason, response.Content.ReadAsStringAsync().Result);
		}
	}
}
