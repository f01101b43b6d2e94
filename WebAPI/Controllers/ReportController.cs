/*
 * Serves one GET endpoint that returns a named report's data for one row of a configured database.
 * In order, the action checks that the database alias is configured (400) and that the report
 * service is enabled for it (403). It then reads the data model version, builds the report sources
 * from the alias, table prefix, database type and version, and loads the schema of every report
 * table. Finally it passes these, with the base table's primary key name and the id, to the report
 * data provider for that alias. A failed data model read ends the request with 500 and the
 * result's error text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Web.Http;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.ReportSources;
using Garrolor.CH.GeosProServicesApi.Domain.ReportSources.Factories;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Providers;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Services;
using Garrolor.CH.GeosProServicesApi.Providers.Factories;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Report;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Settings;
using Garrolor.CH.GeosProServicesApi.WebAPI.Properties;
using Garrolor.CH.GeosProServicesApi.WebAPI.Providers;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Controllers
{
  [RoutePrefix("api/Report")]
  public class ReportController : ApiController
  {
    private readonly IDataModelProviderFactory _dataModelProviderFactory;
    private readonly IReportDataProviderFactory _reportDataProviderFactory;
    private readonly IReportSettingsProviderFactory _reportSettingsProviderFactory;
    private readonly IReportSourcesFactory _reportSourcesFactory;

    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
    /// <summary>
    /// Created once per process and shared by all requests; it answers whether the Report service
    /// type is enabled for a database alias.
    /// </summary>
    private static readonly ServiceConfigurationProvider ServiceConfigurationProvider = new ServiceConfigurationProvider(ServiceType.Report, false);

    public ReportController(IReportProviderFactoriesFactory reportProviderFactoriesFactory, IReportSettingsProviderFactory reportSettingsProviderFactory,
      IReportSourcesFactory reportSourcesFactory)
    {
      // This argument is used at once to get the two provider factories, so it is checked with an
      // explicit if before any use.
      if (reportProviderFactoriesFactory == null)
      {
        throw new ArgumentNullException(nameof(reportProviderFactoriesFactory));
      }
      _dataModelProviderFactory = reportProviderFactoriesFactory.GetDataModelProviderFactory();
      _reportDataProviderFactory = reportProviderFactoriesFactory.GetReportDataProviderFactory();
      _reportSettingsProviderFactory = reportSettingsProviderFactory ?? throw new ArgumentNullException(nameof(reportSettingsProviderFactory));
      _reportSourcesFactory = reportSourcesFactory ?? throw new ArgumentNullException(nameof(reportSourcesFactory));
    }

    /// <summary>
    /// Gets the data of a report (flaechenverzeichnis, schachtprotokollNS, schachtprotokollSBW) for a row of the report's base table
    /// </summary>
    /// <example>can be reached with http://localhost:9081/api/Report/flaechenverzeichnis/geosconnect/{gid}</example>
    /// <param name="reportAlias">the report alias</param>
    /// <param name="databaseAlias">the databasealias</param>
    /// <param name="id">the primary key value of the base table's row</param>
    /// <returns>A json containing the report data</returns>
    /// <response code="200">Returns the report, empty if no row has the id</response>
    /// <response code="400">Bad Request is returned when the database alias is not configured or the report alias is unknown</response>
    /// <response code="500">Internal Server Error is returned when there was an error in the api or lower layers</response>
    [HttpGet]
    [Route("{reportAlias}/{databaseAlias}/{id}")]
    public IHttpActionResult GetReport(string reportAlias, string databaseAlias, string id)
    {
      Log.Debug(@"get report " + reportAlias + @" of database " + databaseAlias + @" for id " + id);
      // Has is checked before Get, so Get below is only reached for a configured alias.
      if (!DatabaseConfigurationProvider.Has(databaseAlias))
      {
        var errorMessage = Resources.DatabaseNotConfiguredError;
        Log.Error(errorMessage);
        return BadRequest(errorMessage);
      }
      if (!ServiceConfigurationProvider.IsEnabled(databaseAlias))
      {
        var errorMessage = Resources.ServiceTypeNotActiveError;
        Log.Error(errorMessage);
        return Content(HttpStatusCode.Forbidden, errorMessage);
      }
      var databaseConfiguration = DatabaseConfigurationProvider.Get(databaseAlias);
      var dataModelProvider = _dataModelProviderFactory.GetProvider(databaseAlias);
      // The report sources need the model version, which is why it is read before the sources are
      // built.
      var modelVersionResult = dataModelProvider.GetInterlisModelVersion();
      if (!modelVersionResult.Success)
      {
        var errorMessage = modelVersionResult.ToPrettyString();
        Log.Error(errorMessage);
        return Content(HttpStatusCode.InternalServerError, errorMessage);
      }

      IReportSources sources;
      // Only ArgumentException from the sources factory becomes a 400, such as for an unknown
      // report alias; any other exception is not caught here.
      try
      {
        sources = _reportSourcesFactory.CreateReportSources(reportAlias, databaseConfiguration.TablePrefix, databaseConfiguration.Type, modelVersionResult.Value);
      }
      catch (ArgumentException ex)
      {
        Log.Error(ex.Message);
        return BadRequest(ex.Message);
      }

      // Holds each report table's schema keyed by table name. A table listed twice just overwrites
      // its entry, and the first schema that fails to load ends the request with 500.
      var schemas = new Dictionary<string, TableSchema>();
      foreach (var reportTable in sources.ReportTables)
      {
        var tableSchemaResult = dataModelProvider.GetSchema(reportTable);
        if (!tableSchemaResult.Success)
        {
          var errorMessage = tableSchemaResult.ToPrettyString();
          Log.Error(errorMessage);
          return Content(HttpStatusCode.InternalServerError, errorMessage);
        }
        schemas[reportTable] = tableSchemaResult.Value;
      }

      var reportSettings = _reportSettingsProviderFactory.CreateProvider(databaseAlias).GetSettings();
      var reportDataProvider = _reportDataProviderFactory.CreateProvider(databaseAlias);
      // The base table must be one of the report tables, or this schemas lookup throws
      // KeyNotFoundException.
      var report = reportDataProvider.GetReport(reportAlias, sources, schemas, reportSettings, schemas[sources.BaseTable].PrimaryKey.Name, id);

      return Ok(report);
    }
  }
}
