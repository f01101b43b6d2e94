using log4net;
using System;
using System.IO;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Domain.Deserializers.InterlisModel;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.Utils.GeosPro.InterlisModel;
using Garrolor.CH.Utils.Result;

namespace Garrolor.CH.GeosProServicesApi.Providers
{
    /// <summary>
    /// Serves table and schema lookups from one Interlis model export that is loaded lazily and
    /// then kept for the life of the instance.
    /// </summary>
    public class DataModelProvider : IDataModelProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IInterlisModelExportDeserializer _interlisModelExportDeserializer;

        private Result<DataModel> _dataModel;

        /// <summary>
        /// Publicly exported constructor for resolution with Castle framework.
        /// Uses InterlisModelExportDeserializer.
        /// </summary>
        public DataModelProvider(string path)
        {
            // A relative path is resolved against the process working directory, so the logged
            // full path shows which file will actually be read.
            Log.Debug($@"data model path is: {Path.GetFullPath(path)}");
            _interlisModelExportDeserializer = new InterlisModelExportDeserializer(path);
        }

        /// <summary>
        /// Constructor for dependency injection.
        /// </summary>
        public DataModelProvider(IInterlisModelExportDeserializer deserializer)
        {
            _interlisModelExportDeserializer = deserializer;
        }

        /// <summary>
        /// Loads on first access and caches the Result, failures included, so a failed load is
        /// never retried and its error is repeated by every later lookup.
        /// </summary>
        private Result<DataModel> DataModel => _dataModel ?? (_dataModel = _interlisModelExportDeserializer.LoadInterlisModelExportSchemaIntoDataModel());

        /// <inheritdoc />
        public Result<TableInfo> GetInfosByTableName(string tableName)
        {
            if (!DataModel.Success)
            {
                return Result<TableInfo>.FromError(DataModel.ToPrettyString());
            }

            DataModel dataModel = DataModel.Value;

            // An unknown key becomes an error Result rather than an exception from the indexer.
            if (!dataModel.InfosByTableName.ContainsKey(tableName))
            {
                return Result<TableInfo>.FromError(GetTableNotFoundError(tableName));
            }

            return Result<TableInfo>.FromValue(dataModel.InfosByTableName[tableName]);
        }

        /// <inheritdoc />
        public Result<TableInfo> GetInfosByInterlisName(string interlisName)
        {
            if (!DataModel.Success)
            {
                return Result<TableInfo>.FromError(DataModel.ToPrettyString());
            }

            DataModel dataModel = DataModel.Value;

            if (!dataModel.InfosByInterlis.ContainsKey(interlisName))
            {
                // The same "table" message is used here, with the Interlis name in place of the
                // table name.
                return Result<TableInfo>.FromError(GetTableNotFoundError(interlisName));
            }

            return Result<TableInfo>.FromValue(dataModel.InfosByInterlis[interlisName]);
        }

        /// <inheritdoc />
        public Result<TableSchema> GetSchema(string tableName)
        {
            if (!DataModel.Success)
            {
                return Result<TableSchema>.FromError(DataModel.ToPrettyString());
            }

            DataModel dataModel = DataModel.Value;

            if (!dataModel.Schemata.ContainsKey(tableName))
            {
                return Result<TableSchema>.FromError(GetTableNotFoundError(tableName));
            }

            return Result<TableSchema>.FromValue(dataModel.Schemata[tableName]);
        }

        /// <inheritdoc />
        public Result<InterlisModelVersion> GetInterlisModelVersion()
        {
            if (!DataModel.Success)
            {
                return Result<InterlisModelVersion>.FromError(DataModel.ToPrettyString());
            }

            return Result<InterlisModelVersion>.FromValue(DataModel.Value.InterlisModel.Version);
        }

        private static string GetTableNotFoundError(string tableName)
        {
            return $"No schema information found for table '{tableName}'. Please make sure the Interlis model export XML contains schema information for table '{tableName}'.";
        }
    }
}
