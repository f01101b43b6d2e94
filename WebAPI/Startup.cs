/*
 * Builds the OWIN pipeline at start-up: it allows CORS from any origin, hosts Web API with a
 * Ninject-backed dependency resolver, registers spatial type support for PostgreSQL and SQL
 * Server, and ends with a licensing check. ConfigureWebApi sets routing, JSON output and exception
 * logging. CreateNinjectDependencyResolver fills one kernel through four binding methods grouped
 * as common, dialog, report and map.
 */
using System;
using System.Net.Http.Formatting;
using System.Reflection;
using System.Web;
using System.Web.Http;
using System.Web.Http.Dependencies;
using System.Web.Http.ExceptionHandling;
using Garrolor.CH.GeosProServicesApi.Domain.Converters.Factories;
using Garrolor.CH.GeosProServicesApi.Domain.ReportSources.Factories;
using Garrolor.CH.GeosProServicesApi.Domain.Utils.Factories;
using Garrolor.CH.GeosProServicesApi.Persistence.SqlServerTypes;
using Garrolor.CH.GeosProServicesApi.Providers.Factories;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Dialog;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Map;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Report;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Settings;
using Garrolor.CH.GeosProServicesApi.WebAPI.Infrastructure;
using Garrolor.CH.GeosProServicesApi.WebAPI.Licensing;
using Garrolor.CH.GeosProServicesApi.WebAPI.Providers;
using Garrolor.CH.GeosProServicesApi.WebAPI.Services;
using Garrolor.CH.GeosProServicesApi.WebAPI.Services.Map;
using Garrolor.CH.GeosProServicesApi.WebAPI.Utils;
using log4net;
using Microsoft.Owin.Cors;
using Npgsql;
using NpgsqlTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Ninject;
using Ninject.Syntax;
using Owin;

namespace Garrolor.CH.GeosProServicesApi.WebAPI
{
	public static class Startup
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

		public static void Configuration(IAppBuilder app)
		{
			Log.Info("starting up GeosPro Services API");

			// OWIN middleware runs in the order it is registered, so CORS is added before Web API
			// to answer requests, including preflight, ahead of it.
			app.UseCors(CorsOptions.AllowAll);

			var ninjectDependencyResolver = CreateNinjectDependencyResolver();

			var config = new HttpConfiguration();
			ConfigureWebApi(config, ninjectDependencyResolver);
			app.UseWebApi(config);

			// A process-wide Npgsql type mapping, so PostgreSQL geometry values map to
			// NetTopologySuite types on every connection opened afterwards.
			NpgsqlConnection.GlobalTypeMapper.UseNetTopologySuite();

			try
			{
				// A load failure is logged and rethrown, so start-up aborts instead of running
				// without the SQL Server spatial types.
				Utilities.LoadNativeAssemblies(HttpRuntime.BinDirectory);
				Log.Debug("SqlServer spatial types loaded");
			}
			catch (Exception ex)
			{
				Log.Error("Failed to load SqlServer spatial types.", ex);
				throw;
			}

			LicensingService.Check();
		}

		private static void ConfigureWebApi(HttpConfiguration config, IDependencyResolver dependencyResolver)
		{
			config.DependencyResolver = dependencyResolver;
			// Attribute routes are mapped before the convention route added below.
			config.MapHttpAttributeRoutes();

			// Without the XML formatter, responses are no longer negotiated to XML.
			config.Formatters.Remove(config.Formatters.XmlFormatter);

			var jsonFormatter = config.Formatters.JsonFormatter;
			// Assigning a new settings object replaces the defaults, so the loop handling and enum
			// converter must be set after this assignment, as they are.
			jsonFormatter.SerializerSettings = new JsonSerializerSettings
			{
				ContractResolver = new CamelCasePropertyNamesContractResolver()
			};
			jsonFormatter.UseDataContractJsonSerializer = false;
			// Ignore skips a property that points back to an object already being serialized,
			// instead of throwing.
			jsonFormatter.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
			// Enums are written as their names rather than as numbers.
			jsonFormatter.SerializerSettings.Converters.Add(new StringEnumConverter());

			// Example: a request to api/x/5 routes to the controller named x with id 5, and api/x
			// reaches it with no id.
			config.Routes.MapHttpRoute(name: "DefaultApi", routeTemplate: "api/{controller}/{id}", defaults: new { id = RouteParameter.Optional });

			// Added alongside any existing exception loggers, so unhandled exceptions also go to
			// log4net.
			config.Services.Add(typeof (IExceptionLogger), new Log4NetExceptionLogger());
		}

		private static NinjectDependencyResolver CreateNinjectDependencyResolver()
		{
			var ninjectRegistrations = new NinjectRegistrations();
			// Modules passed to the kernel constructor are loaded there, so NinjectRegistrations'
			// bindings exist before the methods below add theirs.
			var kernel = new StandardKernel(ninjectRegistrations);

			SetUpCommonBindings(kernel);
			SetUpDialogBindings(kernel);
			SetUpReportBindings(kernel);
			SetUpMapBindings(kernel);

			return new NinjectDependencyResolver(kernel);
		}

		private static void SetUpCommonBindings(IBindingRoot kernel)
		{
			// These two factories are singletons shared for the kernel's lifetime; bindings
			// without a scope call in the other methods use Ninject's default transient scope,
			// which gives a new instance per resolution.
			kernel.Bind<IDataModelProviderFactory>()
				.To(typeof (DataModelProviderFactory))
				.InSingletonScope();

			kernel.Bind<ITableNameUtilsFactory>()
				.To(typeof (TableNameUtilsFactory))
				.InSingletonScope();
		}

		private static void SetUpDialogBindings(IBindingRoot kernel)
		{
			kernel.Bind<IDialogProviderFactoriesFactory>()
				.To(typeof (DialogProviderFactoriesFactory));

			kernel.Bind<IDialogDataProviderFactory>()
				.To(typeof (DialogDataProviderFactory));

			kernel.Bind<IGeometryValidationProviderFactory>()
				.To(typeof(GeometryValidationProviderFactory));

			kernel.Bind<ILookupDataProviderFactory>()
				.To(typeof (LookupDataProviderFactory));

			kernel.Bind<IIdProviderFactory>()
				.To(typeof(IdProviderFactory));

			kernel.Bind<IFilteredIdProviderFactory>()
				.To(typeof(FilteredIdProviderFactory));

			kernel.Bind<ISortedIdProviderFactory>()
				.To(typeof(SortedIdProviderFactory));

			kernel.Bind<IDialogSettingsProviderFactory>()
				.To(typeof (DialogSettingsProviderFactory));

			kernel.Bind<IPermissionSettingsProviderFactory>()
				.To(typeof (PermissionSettingsProviderFactory));

			kernel.Bind<ISubtableSettingsProviderFactory>()
				.To(typeof (SubtableSettingsProviderFactory));

			// FilterDataService's constructor needs IFilteredIdProviderFactory and
			// IIdProviderFactory, both of which are bound earlier in this method.
			kernel.Bind<IFilterDataService>()
				.To(typeof(FilterDataService));

			kernel.Bind<ISortDataService>()
				.To(typeof(SortDataService));

			kernel.Bind<IDialogDataService>()
				.To(typeof (DialogDataService));

			kernel.Bind<ISubtableDataService>()
				.To(typeof (SubtableDataService));

			kernel.Bind<IViewObjectConverterFactory>()
				.To(typeof (ViewObjectConverterFactory));
		}

		private static void SetUpReportBindings(IBindingRoot kernel)
		{
			kernel.Bind<IReportProviderFactoriesFactory>()
				.To(typeof(ReportProviderFactoriesFactory));

			kernel.Bind<IReportDataProviderFactory>()
				.To(typeof (ReportDataProviderFactory));

			kernel.Bind<IReportSettingsProviderFactory>()
				.To(typeof(ReportSettingsProviderFactory));

			kernel.Bind<IReportSourcesFactory>()
				.To(typeof (ReportSourcesFactory));
		}

		private static void SetUpMapBindings(IBindingRoot kernel)
		{
			kernel.Bind<IBoundingBoxProviderFactory>()
				.To(typeof (BoundingBoxProviderFactory));

			kernel.Bind<IGeometryProviderFactory>()
				.To(typeof (GeometryProviderFactory));

			kernel.Bind<IBoundingBoxService>()
				.To(typeof(BoundingBoxService));

			kernel.Bind<IGeometryService>()
				.To(typeof(GeometryService));
		}
	}
}
