using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Web.Http;
using Microsoft.Owin.Builder;
using Owin;
using Xunit;

namespace Garrolor.CH.GeosProServicesApi.Tests
{
	/// <summary>The service as the README starts it: GeosProServicesApi.exe under mono, on its own port.</summary>
	public sealed class ServiceHost : IDisposable
	{
		public const string Url = "http://localhost:9181/";

		private readonly Process _process;

		public ServiceHost()
		{
			var exe = Path.Combine(RepositoryRoot, "bin", "Debug", "net48", "GeosProServicesApi.exe");
			_process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {Url}") { UseShellExecute = false, RedirectStandardInput = true });
			Client = new HttpClient { BaseAddress = new Uri(Url) };
			for (var attempt = 0; attempt < 120; attempt++)
			{
				try
				{
					Client.GetAsync("api/ProductInfos").Result.Dispose();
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
		}
	}

	[CollectionDefinition(nameof(ServiceHost))]
	public class ServiceHostCollection : ICollectionFixture<ServiceHost>
	{
	}

	/// <summary>Runs Startup.Configuration as the host does and keeps the Web API configuration it builds.</summary>
	public sealed class StartedConfiguration : IAppBuilder
	{
		private readonly AppBuilder _host = new AppBuilder();

		public StartedConfiguration()
		{
			WebAPI.Startup.Configuration(this);
		}

		public HttpConfiguration Configuration { get; private set; }

		public System.Collections.Generic.IDictionary<string, object> Properties => _host.Properties;

		public IAppBuilder Use(object middleware, params object[] args)
		{
			Configuration = (middleware as HttpServer)?.Configuration ?? Configuration;
			return this;
		}

		public T Resolve<T>() where T : ApiController
		{
			var controller = (T)Configuration.DependencyResolver.GetService(typeof(T));
			controller.Request = new HttpRequestMessage();
			controller.Configuration = Configuration;
			return controller;
		}
	}
}
