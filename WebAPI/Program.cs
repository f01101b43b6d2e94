using System;
using System.Configuration;
using System.IO;
using System.Threading;
using log4net.Config;
using Microsoft.Owin.Hosting;

namespace Garrolor.CH.GeosProServicesApi.WebAPI
{
	/// <summary>
	/// Self-host of the service: starts the OWIN host with <see cref="Startup.Configuration"/> and serves until the process is stopped.
	/// </summary>
	public static class Program
	{
		private const string DefaultUrl = "http://localhost:9081/";

		public static void Main(string[] args)
		{
			// Uses the log4net section of the application config when present, otherwise basic
			// console logging.
			if (ConfigurationManager.GetSection("log4net") != null) XmlConfigurator.Configure(); else BasicConfigurator.Configure();

			// relative paths of the settings (e.g. MapServiceConfigPath) are those of the application's folder
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

			// A first argument overrides the listen URL.
			var url = args.Length > 0 ? args[0] : DefaultUrl;
			using (WebApp.Start(url, Startup.Configuration))
			{
				Console.WriteLine($"GeosPro Services API listening on {url}");
				// Keeps the host running until the process is stopped from outside, since the main
				// thread never wakes.
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
