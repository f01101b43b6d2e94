/*
 * Declares lookups of table information by table name or Interlis name, of a table's schema and of
 * the Interlis model version, each returned as a Result.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.Utils.GeosPro.InterlisModel;
using Garrolor.CH.Utils.Result;

namespace Garrolor.CH.GeosProServicesApi.Providers
{
    public interface IDataModelProvider
    {
        Result<TableInfo> GetInfosByTableName(string tableName);
        Result<TableInfo> GetInfosByInterlisName(string interlisName);
        Result<TableSchema> GetSchema(string tableName);
        Result<InterlisModelVersion> GetInterlisModelVersion();
    }
}
