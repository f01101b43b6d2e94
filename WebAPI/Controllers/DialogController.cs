/*
 * Exposes a REST endpoint set for reading, permission-checking, validating, updating and inserting
 * dialog data for tables of a configured database, selected per request by a database alias. Every
 * action first checks that the alias is configured and that the dialog service is enabled for it;
 * after those checks, the read actions resolve table info, schema and dialog settings through
 * providers built by injected factories. Read actions hand the actual data work to the injected
 * dialog and subtable services. Write actions validate the whole view object tree, including
 * subtable rows, before touching the database, and run all writes of a request inside a single
 * TransactionScope. Inserts additionally generate a new GID and copy it into the subtable rows'
 * foreign key fields before inserting the main row.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Transactions;
using System.Web.Http;
using Castle.Core.Internal;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Providers;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Services;
using Garrolor.CH.GeosProServicesApi.Providers;
using Garrolor.CH.GeosProServicesApi.Providers.Dialog;
using Garrolor.CH.GeosProServicesApi.Providers.Factories;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Dialog;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Settings;
using Garrolor.CH.GeosProServicesApi.Providers.Settings;
using Garrolor.CH.GeosProServicesApi.Validation;
using Garrolor.CH.GeosProServicesApi.Validation.Validators;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Common;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Spatial;
using Garrolor.CH.Utils.Result;
using Garrolor.CH.GeosProServicesApi.WebAPI.Licensing.Filter;
using Garrolor.CH.GeosProServicesApi.WebAPI.Providers;
using Garrolor.CH.GeosProServicesApi.WebAPI.Properties;
using Garrolor.CH.GeosProServicesApi.WebAPI.Services;
using log4net;
using Garrolor.CH.Utils.GeosPro.Oid;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Controllers
{
  [LicenseCheckFilter(true)]
  [RoutePrefix("api/Dialog")]
  public class DialogController : ApiController
  {
    /// <summary>
    /// Per-alias providers are created from these factories on each request; the controller keeps
    /// no per-database state itself.
    /// </summary>
    private readonly IDataModelProviderFactory _dataModelProviderFactory;
    private readonly IDialogSettingsProviderFactory _dialogSettingsProviderFactory;
    private readonly IPermissionSettingsProviderFactory _permissionSettingsProviderFactory;
    private readonly IDialogDataProviderFactory _dialogDataProviderFactory;
    private readonly IGeometryValidationProviderFactory _geometryValidationProviderFactory;
    private readonly IDialogDataService _dialogDataService;
    private readonly ISubtableDataService _subtableDataService;

    /// <summary>
    /// Declaring type comes from reflection; the null-conditional lets GetLogger receive null if no
    /// declaring type is available.
    /// </summary>
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
    /// <summary>
    /// Static, so one instance is shared by every request and every controller instance; it answers
    /// IsEnabled per database alias for the GeosProDialogRest service type.
    /// </summary>
    private static readonly ServiceConfigurationProvider ServiceConfigurationProvider = new ServiceConfigurationProvider(ServiceType.GeosProDialogRest, false);

    /// <summary>
    /// All dependencies are required; any null argument aborts construction with
    /// ArgumentNullException.
    /// </summary>
    public DialogController(IDialogProviderFactoriesFactory dialogProviderFactoriesFactory, IGeometryValidationProviderFactory geometryValidationProviderFactory,
      IDialogDataService dialogDataService, ISubtableDataService subtableDataService)
    {
      // Checked explicitly rather than with ?? because its four getters are called before any
      // field assignment; the providers it returns are stored without null checks.
      if (dialogProviderFactoriesFactory == null)
      {
        throw new ArgumentNullException(nameof(dialogProviderFactoriesFactory));
      }
      _dataModelProviderFactory = dialogProviderFactoriesFactory.GetDataModelProviderFactory();
      _dialogSettingsProviderFactory = dialogProviderFactoriesFactory.GetDialogSettingsProviderFactory();
      _permissionSettingsProviderFactory = dialogProviderFactoriesFactory.GetPermissionSettingsProviderFactory();
      _dialogDataProviderFactory = dialogProviderFactoriesFactory.GetDialogDataProviderFactory();
      _geometryValidationProviderFactory = geometryValidationProviderFactory ?? throw new ArgumentNullException(nameof(geometryValidationProviderFactory));
      _dialogDataService = dialogDataService ?? throw new ArgumentNullException(nameof(dialogDataService));
      _subtableDataService = subtableDataService ?? throw new ArgumentNullException(nameof(subtableDataService));
    }

    /// <summary>
    /// Gets a dialog object for a given table containing a row and all child rows
    /// </summary>
    /// <remarks>can be reached with just GET but it needs a json in the body thats why it is a POST</remarks>
    /// <example>can be reached with http://localhost:9081/api/Dialog with a body {"tableName":","idColumn": "GID", "tid": "1" }</example>
    /// <param name="args">data that is needed to process the request GeosPro_BACE_AllBK_V10</param>  
    /// <returns>A json containing all the data needed for the generation of a dialog for a given row</returns>
    /// <response code="200">Returns an object if request was good and matched something</response>
    /// <response code="500">Internal Server Error is returned when there was an error in the api or lower layers</response>
    [HttpPost]
    public IHttpActionResult GetDialog(DialogRequestArguments args)
    {
      // Uses ?. because logging runs before the null check on args.
      Log.Debug(@"get dialog for a table name " + args?.TableName + @" and ids " + args?.Ids);
      if (args == null)
      {
        var errorMessage = Resources.RequestArgumentsNullError;
        Log.Error(errorMessage);
        return BadRequest(errorMessage);
      }
      // Check order decides the response: unconfigured alias gives 400, disabled service gives
      // 403, missing table name or id column gives 400, and provider failures later give 500.
      if (!DatabaseConfigurationProvider.Has(args.DatabaseAlias))
      {
        var errorMessage = Resources.DatabaseNotConfiguredError;
        Log.Error(errorMessage);
        return BadRequest(errorMessage);
      }
      if (!ServiceConfigurationProvider.IsEnabled(args.DatabaseAlias))
      {
        var errorMessage = Resources.ServiceTypeNotActiveError;
        Log.Error(errorMessage);
        return Content(HttpStatusCode.Forbidden, errorMessage);
      }
      // Both values are required; a request with a table name but no id column is rejected here
      // before any database access.
      if (string.IsNullOrEmpty(args.TableName) || string.IsNullOrEmpty(args.IdColumn))
      {
        var errorMessage = @"table name " + args.TableName + " or id column " + args.IdColumn + " must not be null or empty";
        Log.Error(errorMessage);
        return BadRequest(errorMessage);
      }
      // Only reached after Has returned true, so the alias is known to be configured.
      var databaseConfiguration = DatabaseConfigurationProvider.Get(args.DatabaseAlias);
      var dataModelProvider = _dataModelProviderFactory.GetProvider(args.DatabaseAlias);
      // Table info supplies TopicId and InterlisName, which are the keys used below to look up the
      // dialog settings.
      var tableInfoResult = dataModelProvider.GetInfosByTableName(args.TableName);
      if (!tableInfoResult.Success)
      {
        var errorMessage = tableInfoResult.ToPrettyString();
        Log.Error(errorMessage);
        return Content(HttpStatusCode.InternalServerError, errorMessage);
      }
      var tableInfo = tableInfoResult.Value;

      // A failed schema lookup stops the request with 500 even though the table info lookup
      // succeeded.
      var tableSchemaResult = dataModelProvider.GetSchema(args.TableName);
      if (!tableSchemaResult.Success)
      {
        var errorMessage = tableSchemaResult.ToPrettyString();
        Log.Error(errorMessage);
        return Content(HttpStatusCode.InternalServerError, errorMessage);
      }

      var dialogSettingsProvider = _dialogSettingsProviderFactory.CreateProvider(args.DatabaseAlias);
      // Settings are keyed by topic and Interlis name, not by the physical table name.
      G5TableSettings dialogSettings = dialogSettingsProvider.GetSettings(tableInfo.TopicId, tableInfo.InterlisName);

      // Stays an empty set when no ids were sent, so the service is always given a non-null set.
      ISet<string> ids = new HashSet<string>();

      if (!args.Ids.IsNullOrEmpty())
      {
        // Split keeps empty entries and does not trim, and the set drops duplicates: "1,2,2" gives
        // {"1","2"}, "1,,2" gives {"1","","2"} and "1, 2" gives {"1"," 2"}.
        ids = args.Ids.Split(new[] { ',' }).ToImmutableHashSet();
      }
      // The outcome of the service call is returned directly as 200; no Success check is made on
      // it here.
      var data = _dialogDataService.GetSortedAndFilteredViewObjectGroupForDialog(databaseConfiguration, tableSchemaResult.Value, dialogSettings, args, ids);
      
      return Ok(data);
    }

    /// <summary>
    /// Gets an empty dialog object for a given table containing just an empty row
    /// </summary>
    /// <example>can be reached with http://localhost:9081/api/Dialog/insert with a body {"tableName": "table name" }</example>
    /// <param name="args">data that is needed to process the request GeosPro_BACE_AllBK_V10</param>  
    /// <returns>A json containing all the data needed for the generation of a dialog for a given row</returns>
    /// <response code="200">Returns an object if request was good and matched something</response>
    /// <response code="500">Internal Server Error is returned when there was an error in the api or lower layers</response>
    [Route("insert")]
    [HttpPost]
    public IHttpActionResult GetInsertDialog(DialogRequestArguments args)
    {
      // Logs before validation, hence the null-conditional on args.
      Log.Debug(@"get new insert dialog for a table name " + args?.TableName);
      if (args == null)
      {
        var errorMessage = Resources.RequestArgumentsNullError;
        Log.Error(errorMessage);
        return BadRequest(errorMessage);
      }
      if (!DatabaseConfigurationProvider.Has(args.DatabaseAlias))
      {
        var errorMessage = Resources.DatabaseNotConfiguredError;
        Log.Error(errorMessage);
        return BadRequest(errorMessage);
      }
      if (!ServiceConfigurationProvider.IsEnabled(args.DatabaseAlias))
      {
        var errorMessage = Resources.ServiceTypeNotActiveError;
        Log.Error(errorMessage);
        return Content(HttpStatusCode.Forbidden, errorMessage);
      }
      // Same precondition as GetDialog: the id column is required here too, although this method
      // only forwards args to the service.
      if (string.IsNullOrEmpty(args.TableName) || string.IsNullOrEmpty(args.IdColumn))
      {
        var errorMessage = @"table name " + args.TableName + " or id column " + args.IdColumn + " must not be null or empty";
        Log.Error(errorMessage);
        return BadRequest(errorMessage);
      }
      var databaseConfiguration = DatabaseConfigurationProvider.Get(args.DatabaseAlias);
      var dataModelProvider = _dataModelProviderFactory.GetProvider(args.DatabaseAlias);
      var tableInfoResult = dataModelProvider.GetInfosByTableName(args.TableName);
      if (!tableInfoResult.Success)
      {
        var errorMessage = tableInfoResult.ToPrettyString();
        Log.Error(errorMessage);
        return Content(HttpStatusCode.InternalServerError, errorMessage);
      }
      var tableInfo = tableInfoResult.Value;

      var tableSchemaResult = dataModelProvider.GetSchema(args.TableName);
      if (!tableSchemaResult.Success)
      {
        var errorMessage = tableSchemaResult.ToPrettyString();
        Log.Error(errorMessage);
        return Content(HttpStatusCode.InternalServerError, errorMessage);
      }

      // Settings and schema are resolved exactly as in GetDialog; the only difference is the
      // service method that builds the empty row.
      var dialogSettingsProvider = _dialogSettingsProviderFactory.CreateProvider(args.DatabaseAlias);
      G5TableSettings dialogSettings = dialogSettingsProvider.GetSettings(tableInfo.TopicId, tableInfo.InterlisName);

      // No ids are parsed here; the service receives only the request arguments.
      var data = _dialogDataService.GetInsertViewObjectGroupForDialog(databaseConfiguration, tableSchemaResult.Value, dialogSettings, args);

      return Ok(data);
    }

    /// <summary>
    /// Returns the permissions defined for the given table, no matter if it is a dialog 
    /// subtable or not.
    /// </summary>
    /// <param name="databaseAlias">the databasealias</param>
    /// <param name="tableName">the table name</param>
    [HttpGet]
    [Route("permission/{databaseAlias}/{tableName}")]
    public IHttpActionResult GetPermissionForTable(string databaseAlias, string tableName)
    {
      // No body is involved, so the checks start with the alias; tableName is not checked for
      // emptiness and goes straight to the table info lookup.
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
      // Looked up before the table lookup; it supplies DigitizeGeometry, which is a per-database
      // service setting rather than a per-table one.
      var dialogServiceConfiguration = databaseConfiguration.Services.Get(ServiceType.GeosProDialogRest);
      var dataModelProvider = _dataModelProviderFactory.GetProvider(databaseAlias);
      var tableInfoResult = dataModelProvider.GetInfosByTableName(tableName);
      if (!tableInfoResult.Success)
      {
        var errorMessage = tableInfoResult.ToPrettyString();
        Log.Error(errorMessage);
        return Content(HttpStatusCode.InternalServerError, errorMessage);
      }
      var tableInfo = tableInfoResult.Value;
      // Update, insert and delete flags are queried separately by topic id and Interlis name, so
      // each can differ per table.
      var permissionSettingsProvider = _permissionSettingsProviderFactory.CreateProvider(databaseAlias);
      var permissionSet = new PermissionSet
      {
        Update = permissionSettingsProvider.GetIsUpdateEnabled(tableInfo.TopicId, tableInfo.InterlisName),
        Insert = permissionSettingsProvider.GetIsInsertEnabled(tableInfo.TopicId, tableInfo.InterlisName),
        Delete = permissionSettingsProvider.GetIsDeleteEnabled(tableInfo.TopicId, tableInfo.InterlisName),
        DigitizeGeometry = dialogServiceConfiguration.AllowDigitizeGeometry
      };
      // Returned as 200 with four flags; no 500 path exists after the table info lookup succeeds.
      return Ok(permissionSet);
    }

    /// <summary>
    /// Gets a subtable dialog for a given table, gid
    /// </summary>
    /// <param name="databaseAlias">the databasealias</param>
    /// <param name="tableName">the table name</param>
    /// <param name="gid">the gid</param>
    /// <returns>a list of subtable objects containing all viewobjects</returns>
    /// <response code="200">Returns an object if request was good and matched something</response>
    /// <response code="500">Internal Server Error is returned when there was an error in the api or lower layers</response>
    [HttpGet]
    [Route("subtables/{databaseAlias}/{tableName}/{gid}")]
    public IHttpActionResult GetSubtableDialogData(string databaseAlias, string tableName, string gid)
    {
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
      // Table name and gid are passed unchanged to the service; its Result decides between 200
      // with the value and 500 with the formatted error.
      var subtableDialogData = _subtableDataService.GetSubtableDialogData(databaseConfiguration, tableName, gid);
      if (!subtableDialogData.Success)
      {
        var errorMessage = subtableDialogData.ToPrettyString();
        Log.Error(errorMessage);
        return Content(HttpStatusCode.InternalServerError, errorMessage);
      }
      return Ok(subtableDialogData.Value);
    }

    /// <summary>
    /// Stores the dialog data for a given table
    /// </summary>
    /// <param name="databaseAlias">the databasealias</param>
    /// <param name="viewObject">view object</param>
    /// <response code="200">Returns the updated viewObject</response>
    /// <response code="422">Returns http code 422 and list of validation results if one of the validations has failed</response>
    /// <response code="500">Returns http code 500 if unexpected database error occured server side</response>
    [HttpPut]
    [Route("{databaseAlias}")]
    public IHttpActionResult UpdateDialogByTableNameAndId(string databaseAlias, ViewObject viewObject)
    {
      // Logs the table and id before any check, using ?. because viewObject may still be null.
      Log.Debug(@"update data in dialog for table " + databaseAlias + @"." + viewObject?.Name + @" and id " + viewObject?.FieldGroup?.Id);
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
      // Checked after the alias and service checks, so an unconfigured alias yields 400 for the
      // alias even when the body is missing.
      if (viewObject == null)
      {
        var errorMessage = "viewObject must not be null";
        Log.Error(errorMessage);
        return BadRequest(errorMessage);
      }
      var dataModelProvider = _dataModelProviderFactory.GetProvider(databaseAlias);
      var geometryValidationProvider = _geometryValidationProviderFactory.CreateProvider(databaseAlias);
      // Validates the main row and every subtable row; the database is only written if this
      // returns an empty list.
      var validationResults = ValidateViewObject(viewObject, dataModelProvider, geometryValidationProvider);

      //Any errors?
      if (validationResults.Any())
      {
        // All results go back to the client, but only PgError results are written to the error
        // log.
        foreach (var validationMessage in validationResults.Where(result => result.Error == ValidationError.PgError))
        {
          Log.Error(validationMessage.Message);
        }

        // 422 is produced by casting the integer to HttpStatusCode; the body is the complete list
        // of validation results.
        return Content((HttpStatusCode) 422, validationResults);
      }

      var dialogDataProvider = _dialogDataProviderFactory.CreateProvider(databaseAlias);
      // Main row and all subtable rows are updated in one transaction: if any update throws,
      // Complete is never reached and disposing the scope rolls back every update.
      using (TransactionScope transactionScope = new TransactionScope())
      {
        dialogDataProvider.UpdateViewObject(viewObject);
        foreach (var subtable in viewObject.SubTables)
        {
          // Subtable rows are written after the main row, in subtable order and row order.
          subtable.ViewObjects.ForEach(subViewObject => { dialogDataProvider.UpdateViewObject(subViewObject); });
        }

        transactionScope.Complete();
      }

      // Returns the same object that was received; no values are reloaded from the database.
      return Ok(viewObject);
    }

    /// <summary>
    /// Stores the inserted dialog data for a given table
    /// </summary>
    /// <param name="databaseAlias">the databasealias</param>
    /// <param name="viewObject">view object</param>
    /// <response code="200">Returns the inserted viewObject with updated values</response>
    /// <response code="422">Returns http code 422 and list of validation results if one of the validations has failed</response>
    /// <response code="500">Returns http code 500 if unexpected database error occured server side</response>
    [HttpPost]
    [Route("{databaseAlias}")]
    public IHttpActionResult InsertDialogByTableName(string databaseAlias, ViewObject viewObject)
    {
      Log.Debug(@"insert data in dialog for table " + databaseAlias + @"." + viewObject?.Name);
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
      if (viewObject == null)
      {
        var errorMessage = "viewObject must not be null";
        Log.Error(errorMessage);
        return BadRequest(errorMessage);
      }
      var dataModelProvider = _dataModelProviderFactory.GetProvider(databaseAlias);
      var geometryValidationProvider = _geometryValidationProviderFactory.CreateProvider(databaseAlias);
      // Validation runs before OID generation, so a rejected request never consumes a generated
      // OID.
      var validationResults = ValidateViewObject(viewObject, dataModelProvider, geometryValidationProvider);

      //Any errors?
      if (validationResults.Any())
      {
        foreach (var validationMessage in validationResults.Where(result => result.Error == ValidationError.PgError))
        {
          Log.Error(validationMessage.Message);
        }

        return Content((HttpStatusCode) 422, validationResults);
      }

      // Schema is read from the table named in the field group, not from viewObject.Name; it
      // decides the OID kind and supplies the foreign key list used below.
      var tableSchemaResult = dataModelProvider.GetSchema(viewObject.FieldGroup.TableName);
      if (!tableSchemaResult.Success)
      {
        var errorMessage = tableSchemaResult.ToPrettyString();
        Log.Error(errorMessage);
        return Content(HttpStatusCode.InternalServerError, errorMessage);
      }
      var tableSchema = tableSchemaResult.Value;
      Result<string> generateOidResult;
      // OID kind is chosen from Interlis version plus primary key type: Interlis1 with
      // G5SYS_GIDType gives Expli1, Interlis2 with STANDARDOID gives StandardOid, and every other
      // combination falls back to Generic.
      if (tableSchema.InterlisVersion == InterlisVersion.Interlis1 && tableSchema.PrimaryKey.TypeOid == "G5SYS_GIDType")
      {
        generateOidResult = Generator.CreateOid(OidType.Expli1, null);
      }
      else if (tableSchema.InterlisVersion == InterlisVersion.Interlis2 && tableSchema.PrimaryKey.TypeOid == "STANDARDOID")
      {
        // Table info and dialog settings are only needed in this branch, to read the two
        // StandardOid settings.
        var tableInfoResult = dataModelProvider.GetInfosByTableName(viewObject.FieldGroup.TableName);
        if (!tableInfoResult.Success)
        {
          var errorMessage = tableInfoResult.ToPrettyString();
          Log.Error(errorMessage);
          return Content(HttpStatusCode.InternalServerError, errorMessage);
        }
        var tableInfo = tableInfoResult.Value;
        var dialogSettingsProvider = _dialogSettingsProviderFactory.CreateProvider(databaseAlias);
        G5TableSettings dialogSettings = dialogSettingsProvider.GetSettings(tableInfo.TopicId, tableInfo.InterlisName);
        string standardOidPrefix = dialogSettings.Settings["StandardOidPrefix"];
        string standardOidUrl = dialogSettings.Settings["StandardOidUrl"];
        // With StandardOidUrl U and StandardOidPrefix P the request address becomes
        // "U/get?prefix=P,count=1", asking for exactly one OID.
        generateOidResult = Generator.CreateOid(OidType.StandardOid, new Uri(standardOidUrl + "/get?prefix=" + standardOidPrefix + ",count=1"));
      }
      else
      {
        generateOidResult = Generator.CreateOid(OidType.Generic, null);
      }

      // Any generation failure ends the request with 500 before a transaction is opened.
      if (!generateOidResult.Success)
      {
        var errorMessage = generateOidResult.ToPrettyString();
        Log.Error(errorMessage);
        return Content(HttpStatusCode.InternalServerError, errorMessage);
      }
      var gid = generateOidResult.Value;

      // GID is stored on the field group before the transaction, so it is set even if the insert
      // later fails.
      viewObject.FieldGroup.GID = gid;
      var dialogDataProvider = _dialogDataProviderFactory.CreateProvider(databaseAlias);

      using (TransactionScope transactionScope = new TransactionScope())
      {
        var databaseConfiguration = DatabaseConfigurationProvider.Get(databaseAlias);
        var geosProConstants = new GeosProConstants(databaseConfiguration.Type);
        // GID column name depends on the database type; the foreign key propagation below only
        // runs when the main row carries a field with that name.
        var fieldForeignKey = viewObject.FieldGroup.FieldObjects.FirstOrDefault(field => field.DbName == geosProConstants.GIDColumn);
        if (fieldForeignKey != null)
        {
          fieldForeignKey.Value = gid;
          foreach (var subtable in viewObject.SubTables)
          {
            // Every subtable row is linked to the new GID; with GID G, each subtable's ForeignKey
            // and each row's ForeignKeyColumn field both become G.
            subtable.ForeignKey = gid;
            foreach (var subViewObject in subtable.ViewObjects)
            {
              // Single requires exactly one field matching the subtable's foreign key column; zero
              // or several matches throw, which aborts the transaction.
              var fieldGid = subViewObject.FieldGroup.FieldObjects.Single(field => field.DbName == subtable.ForeignKeyColumn);
              fieldGid.Value = gid;
              var isFieldReadOnly = fieldGid.IsReadOnly;
              // Read-only is lifted only for the duration of the update call and then restored, so
              // the returned object keeps each field's original flag.
              fieldGid.IsReadOnly = false;
              // Subtable rows are written with UpdateViewObject before the main row is inserted,
              // inside the same transaction.
              dialogDataProvider.UpdateViewObject(subViewObject);
              fieldGid.IsReadOnly = isFieldReadOnly;
            }
          }
        }

        // Names of every foreign key column of the table; the query is lazy and is re-enumerated
        // by each Contains call below.
        var foreignKeyColumnName = tableSchema.ForeignKeyList.Select(foreignKey => foreignKey.KeyColumn.Name);
        IEnumerable<FieldObject> tableSchemaFieldsOfViewObject =
          viewObject.FieldGroup.FieldObjects.Where(fieldObject => foreignKeyColumnName.Contains(fieldObject.DbName));

        foreach (var fieldObject in tableSchemaFieldsOfViewObject)
        {
          // Unlike the GID field above, these flags are not restored after the insert, so the
          // returned object shows these foreign key fields as writable.
          fieldObject.IsReadOnly = false;
        }


        // Runs after the subtable updates; if it throws, Complete is skipped and the subtable
        // updates are rolled back as well.
        dialogDataProvider.InsertViewObject(viewObject);

        transactionScope.Complete();
      }

      // Returns the received object carrying the new GID and the adjusted field values and flags.
      return Ok(viewObject);
    }

    /// <summary>
    /// Builds one validation service with seven validators in a fixed order and applies it to the
    /// main row and then to every subtable row. Results are concatenated in that order: main row
    /// first, then subtables in order, rows in order. An empty list means the whole tree passed.
    /// Several validators receive the data model provider so they can check values against table
    /// metadata; WktValidator also uses the geometry validation provider.
    /// </summary>
    private static IList<ValidationResult> ValidateViewObject(ViewObject viewObject, IDataModelProvider dataModelProvider,
      IGeometryValidationProvider geometryValidationProvider)
    {
      var validationService = new ValidationService(new List<IValidator>
      {
        new NotNullValidator(),
        new RequiredFieldsValidator(dataModelProvider),
        new DataTypeValidator(),
        new LimitsValidator(dataModelProvider),
        new GeometryTypeValidator(dataModelProvider),
        new WktValidator(dataModelProvider, geometryValidationProvider),
        new EPointValidator(dataModelProvider)
      });
      // Only the main row's own fields are checked here; subtable rows are handled by the loop
      // below.
      IList<ValidationResult> validationResults = validationService.Validate(viewObject);
      foreach (var subtable in viewObject.SubTables)
      {
        foreach (var subViewObject in subtable.ViewObjects)
        {
          IList<ValidationResult> subValidationResults = validationService.Validate(subViewObject);
          // Each concatenation builds a new list, so the list returned by the first Validate call
          // is not modified.
          validationResults = validationResults.Concat(subValidationResults).ToList();
        }
      }

      return validationResults;
    }
  }
}
