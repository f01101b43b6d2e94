// Stand-in for the Owin and System.Web.Http.Owin (Microsoft.AspNet.WebApi.Owin) packages, which are not served here.
// In this stand-in an OWIN "middleware" is an HttpMessageHandler: app.Use adds one to the pipeline, in order.
// A DelegatingHandler without an inner handler passes the request on to the next one; any other handler
// (HttpServer, which app.UseWebApi adds) ends the pipeline. What is left without an end answers 404.
// The app builder also sets the application path that HttpRuntime.AppDomainAppPath and BinDirectory give (see AppBuilder).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Owin;

namespace Owin
{
	public interface IAppBuilder
	{
		IDictionary<string, object> Properties { get; }

		/// <summary>Adds a middleware: here an HttpMessageHandler.</summary>
		IAppBuilder Use(object middleware, params object[] args);
	}

	public static class WebApiAppBuilderExtensions
	{
		/// <summary>Serves the Web API of the configuration (through an HttpServer) at this point of the pipeline.</summary>
		public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
		{
			if (builder == null)
			{
				throw new ArgumentNullException(nameof(builder));
			}

			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			return builder.Use(new HttpServer(configuration));
		}
	}
}

namespace Microsoft.Owin.Builder
{
	/// <summary>The app builder of the host; Build() gives the pipeline as one HttpMessageHandler (also usable in memory with HttpClient).</summary>
	public class AppBuilder : IAppBuilder
	{
		private readonly List<HttpMessageHandler> _middleware = new List<HttpMessageHandler>();

		public AppBuilder()
		{
			PrepareSystemWebPaths();
		}

		public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

		public IAppBuilder Use(object middleware, params object[] args)
		{
			if (!(middleware is HttpMessageHandler handler))
			{
				throw new ArgumentException("This OWIN stand-in takes HttpMessageHandlers as middleware, not " + (middleware?.GetType().FullName ?? "null") + ".", nameof(middleware));
			}

			_middleware.Add(handler);
			return this;
		}

		/// <summary>
		/// Chains the middleware and initializes the Web API configurations in it (HttpConfiguration.EnsureInitialized).
		/// Call it once, after the startup has run.
		/// </summary>
		public HttpMessageHandler Build()
		{
			foreach (var server in _middleware.OfType<HttpServer>())
			{
				server.Configuration.EnsureInitialized();
			}

			HttpMessageHandler next = new NotFoundHandler();
			for (var i = _middleware.Count - 1; i >= 0; i--)
			{
				if (_middleware[i] is DelegatingHandler delegating && delegating.InnerHandler == null)
				{
					delegating.InnerHandler = next;
					next = delegating;
				}
				else
				{
					next = _middleware[i];
				}
			}

			return next;
		}

		/// <summary>
		/// The host plays the part of System.Web's: a startup written for IIS reads HttpRuntime.BinDirectory, which
		/// outside IIS throws under mono (no application path, no private bin path). Both are set to the program's
		/// folder here, unless something has set them already.
		/// </summary>
		private static void PrepareSystemWebPaths()
		{
			var domain = AppDomain.CurrentDomain;
			if (domain.GetData(".appPath") == null)
			{
				domain.SetData(".appPath", domain.BaseDirectory);
			}

			if (string.IsNullOrEmpty(domain.SetupInformation.PrivateBinPath))
			{
#pragma warning disable 618 // AppendPrivatePath is obsolete, and the only way to set the current domain's bin path
				domain.AppendPrivatePath(".");
#pragma warning restore 618
			}
		}

		/// <summary>Disposes the middleware (the HttpServers dispose their configurations).</summary>
		internal void DisposeMiddleware()
		{
			foreach (var handler in _middleware)
			{
				handler.Dispose();
			}
		}

		private sealed class NotFoundHandler : HttpMessageHandler
		{
			protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound) { RequestMessage = request });
			}
		}
	}
}
