/*
 * Forwards print requests to an external PDF service. GetPdfAsync builds a GET request that points
 * the service at a report page on the configured report host, sends it through a static HttpClient
 * shared by all instances, and passes the service's response back to the caller. On failure it
 * returns the service's status code and body text.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Garrolor.CH.GeosProServicesApi.WebAPI.Properties;
using Garrolor.CH.Utils.Extensions;
using log4net;
using log4net.Config;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Controllers
{
	[RoutePrefix("api/Pdf")]
	public class PdfController : ApiController
	{
		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);
        private static readonly Settings Settings = Settings.Default;
        private static HttpClient _httpClient;

		public PdfController()
		{
			// The parameterless constructor creates the shared client only if none exists yet; the
			// other constructor always replaces it.
			if (_httpClient == null) _httpClient = new HttpClient();
		}

		public PdfController(HttpClient httpClient) => _httpClient = httpClient;

    	/// <summary>
    	/// Print source document as PDF
    	/// </summary>
    	/// <param name="contentPath">Source document which should be print (URL encoded)</param>
    	/// <param name="pdfParameters">Additional parameters appended to the PDF service request</param>
    	/// <returns>PDF document</returns>
    	/// <response code="200">OK</response>
    	/// <response code="400">Bad request</response> 
    	/// <response code="500">Internal server error</response>
    	[HttpGet]
		public async Task<IHttpActionResult> GetPdfAsync(string contentPath, string pdfParameters)
		{
			// The request message is disposed when this method returns, after the response has
			// been read.
			using (var requestMessage = GetPdfRequestMessage(contentPath, pdfParameters))
			{
				return await ExecutePdfRequestAsync(requestMessage).ConfigureAwait(false);
			}
		}

		private static HttpRequestMessage GetPdfRequestMessage(string contentPath, string pdfParameters)
		{
			// The report host, a slash and contentPath are joined and URL-encoded as a whole, so
			// the full page address becomes the value of the url parameter.
			var urlToPdf = HttpUtility.UrlEncode(Settings.GeosProServicesReportHost + "/" + contentPath);
			// pdfParameters is appended as it is after the encoded url value, so it must start
			// with "&" to add further parameters, as in "&image=true".
			var pdfRequestUrl = Settings.PdfServiceUrl + "?url=" + urlToPdf + pdfParameters;

			Log.Debug("PDF service url: " + pdfRequestUrl);
			return new HttpRequestMessage(HttpMethod.Get, new Uri(pdfRequestUrl));
		}

		private async Task<IHttpActionResult> ExecutePdfRequestAsync(HttpRequestMessage requestMessage)
		{
			try
			{
				HttpResponseMessage response = await _httpClient.SendAsync(requestMessage).ConfigureAwait(false);

				// On success, the upstream response message is returned unchanged, headers and
				// content included.
				if (response.IsSuccessStatusCode) return ResponseMessage(response);

				// On failure, the body is read as text and returned with the upstream status code;
				// exceptions are logged with their full text and rethrown.
				var error = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				Log.Error("create PDF error: " + error);
				return Content(response.StatusCode, new HttpError(error));
			}
			catch (Exception ex)
			{
				Log.Error($"create PDF exception: {ex}");
				throw;
			}
		}
	}
}
