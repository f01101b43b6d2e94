using System.Net.Http;
using Ninject.Modules;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Infrastructure
{
	/// <summary>
	/// The bindings that <see cref="Startup"/> does not make itself.
	/// </summary>
	public class NinjectRegistrations : NinjectModule
	{
		/// <summary>
		/// Singleton scope keeps a single HttpClient and its connection pool for the whole process.
		/// </summary>
		public override void Load()
		{
			// one client for the outgoing requests of MapController and PdfController (PDF service, WMS)
			Bind<HttpClient>().ToSelf().InSingletonScope();
		}
	}
}
