// Stand-in for the Microsoft.Owin.Cors package, which is not served here: CorsOptions.AllowAll as app.UseCors takes it.
// Any origin, method and header is allowed: a preflight (OPTIONS with Access-Control-Request-Method) is answered
// here with 200; other requests go on, and their responses get Access-Control-Allow-Origin (the request's Origin,
// with Access-Control-Allow-Credentials: true, as Katana's AllowAll does; '*' when the request names no origin).
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Owin.Cors;

namespace Microsoft.Owin.Cors
{
	public class CorsOptions
	{
		public static CorsOptions AllowAll => new CorsOptions { AllowAnyOrigin = true, AllowAnyMethod = true, AllowAnyHeader = true, SupportsCredentials = true };

		public bool AllowAnyOrigin { get; set; }
		public bool AllowAnyMethod { get; set; }
		public bool AllowAnyHeader { get; set; }
		public bool SupportsCredentials { get; set; }
	}

	internal sealed class CorsHandler : DelegatingHandler
	{
		private const string Origin = "Origin";
		private const string RequestMethod = "Access-Control-Request-Method";
		private const string RequestHeaders = "Access-Control-Request-Headers";

		private readonly CorsOptions _options;

		public CorsHandler(CorsOptions options)
		{
			_options = options ?? throw new ArgumentNullException(nameof(options));
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			var origin = GetHeader(request, Origin);
			var requestedMethod = GetHeader(request, RequestMethod);

			if (request.Method == HttpMethod.Options && requestedMethod != null)
			{
				var preflight = new HttpResponseMessage(HttpStatusCode.OK) { RequestMessage = request, Content = new ByteArrayContent(new byte[0]) };
				if (_options.AllowAnyMethod)
				{
					preflight.Headers.TryAddWithoutValidation("Access-Control-Allow-Methods", requestedMethod);
				}

				var requestedHeaders = GetHeader(request, RequestHeaders);
				if (_options.AllowAnyHeader && requestedHeaders != null)
				{
					preflight.Headers.TryAddWithoutValidation("Access-Control-Allow-Headers", requestedHeaders);
				}

				AddOriginHeaders(preflight, origin);
				return preflight;
			}

			var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
			AddOriginHeaders(response, origin);
			return response;
		}

		private void AddOriginHeaders(HttpResponseMessage response, string origin)
		{
			if (!_options.AllowAnyOrigin || response == null || response.Headers.Contains("Access-Control-Allow-Origin"))
			{
				return;
			}

			if (origin != null && _options.SupportsCredentials)
			{
				response.Headers.TryAddWithoutValidation("Access-Control-Allow-Origin", origin);
				response.Headers.TryAddWithoutValidation("Access-Control-Allow-Credentials", "true");
				response.Headers.Vary.Add(Origin);
			}
			else
			{
				response.Headers.TryAddWithoutValidation("Access-Control-Allow-Origin", "*");
			}
		}

		private static string GetHeader(HttpRequestMessage request, string name)
		{
			return request.Headers.TryGetValues(name, out var values) ? string.Join(", ", values) : null;
		}
	}
}

namespace Owin
{
	public static class CorsExtensions
	{
		/// <summary>Answers CORS preflights and adds the CORS headers to the responses of the rest of the pipeline.</summary>
		public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
		{
			if (app == null)
			{
				throw new ArgumentNullException(nameof(app));
			}

			return app.Use(new CorsHandler(options));
		}
	}
}
