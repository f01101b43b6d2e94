using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Web.Http;
using Microsoft.Owin.Builder;
using Owin;
using Xunit;

namespace Garrolor.CH.GeosProServicesApi.Tests
{
	/// <summary>
	/// The service as the README starts it: GeosProServicesApi.exe under mono, on its own port, with the stand-in
	/// servers (PDF/render and WMS) that fetch the app's pages from it.
	/// </summary>
	public sealed class ServiceHost : IDisposable
	{
		public const string Url = "http://localhost:9181/";
		public const string StubServersUrl = "http://localhost:9090/";

		private readonly Process _process;
		private readonly Process _stubServers;

		public ServiceHost()
		{
			var stubServers = Path.Combine(RepositoryRoot, "stubs", "StubServers", "bin", "Debug", "net48", "StubServers.exe");
			// The stubs get the service URL so they can fetch the app's pages from it.
			_stubServers = Process.Start(new ProcessStartInfo("mono", $"\"{stubServers}\" {Url}") { UseShellExecute = false });
			var exe = Path.Combine(RepositoryRoot, "bin", "Debug", "net48", "GeosProServicesApi.exe");
			_process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {Url}") { UseShellExecute = false, RedirectStandardInput = true });
			Client = new HttpClient { BaseAddress = new Uri(Url) };
			// Up to 120 tries half a second apart, about a minute in all. Until a port listens,
			// .Result throws AggregateException. Any HTTP answer counts as started, even an error
			// status, and both processes must answer.
			for (var attempt = 0; attempt < 120; attempt++)
			{
				try
				{
					Client.GetAsync("api/ProductInfos").Result.Dispose();
					Client.GetAsync(StubServersUrl + "last").Result.Dispose();
					return;
				}
				catch (AggregateException)
				{
					Thread.Sleep(500);
				}
			}
			throw new TimeoutException("the service did not start on " + Url);
		}

		public HttpClient Client { get; }

		public static string RepositoryRoot
		{
			get
			{
				var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
				// Walks up from the test output folder to the project folder.
				while (!File.Exists(Path.Combine(folder.FullName, "GeosProServicesApi.csproj")))
				{
					folder = folder.Parent;
				}
				return folder.FullName;
			}
		}

		public void Dispose()
		{
			Client.Dispose();
			_process.Kill();
			_process.WaitForExit();
			_stubServers.Kill();
			_stubServers.WaitForExit();
		}
	}

	/// <summary>
	/// The name matches the Collection attribute, so one ServiceHost is started for all classes in
	/// the collection and disposed after the last.
	/// </summary>
	[CollectionDefinition(nameof(ServiceHost))]
	public class ServiceHostCollection : ICollectionFixture<ServiceHost>
	{
	}

	/// <summary>Runs Startup.Configuration as the host does and keeps the Web API configuration it builds.</summary>
	public sealed class StartedConfiguration : IAppBuilder
	{
		private readonly AppBuilder _host;

		public StartedConfiguration()
		{
			// Mono swaps in System.Web's configuration when Startup first asks HttpRuntime, and that one finds no
			// application configuration in xunit's AppDomain (the exe's default domain keeps its own): keep the test's.
			var configurationSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
			// Forces the configuration system to exist, so the field read below holds the test's
			// before Startup replaces it.
			ConfigurationManager.GetSection("appSettings");
			var testConfiguration = configurationSystem.GetValue(null);
			_host = new AppBuilder();
			WebAPI.Startup.Configuration(this);
			// Puts the test's configuration back once Startup is done.
			configurationSystem.SetValue(null, testConfiguration);
		}

		public HttpConfiguration Configuration { get; private set; }

		public System.Collections.Generic.IDictionary<string, object> Properties => _host.Properties;

		public IAppBuilder Use(object middleware, params object[] args)
		{
			// Only the HttpServer that Startup registers carries the Web API configuration. Other
			// middleware leaves the one found so far.
			Configuration = (middleware as HttpServer)?.Configuration ?? Configuration;
			return this;
		}

		public T Resolve<T>() where T : ApiController
		{
			var controller = (T)Configuration.DependencyResolver.GetService(typeof(T));
			// A controller resolved outside a request has no request or configuration, so both are
			// given as the pipeline would.
			controller.Request = new HttpRequestMessage();
			controller.Configuration = Configuration;
			return controller;
		}
	}
}
