/*
 * Finds the name of a table's geometry column: the first column in list order whose type is in the
 * supported list, which holds only eGeometry. Returns null when no column matches, and the debug
 * line then shows an empty name.
 */
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services
{
    public static class GeometryFieldService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        private static readonly string[] SupportedGeometryTypes = { "eGeometry" };

        public static string GetGeometryField(TableSchema schema)
        {
            var geometryField = schema.ColumnList.FirstOrDefault(c => SupportedGeometryTypes.Contains(c.Type))?.Name;

            Log.Debug($"Found geometry field '{geometryField}' for table '{schema.TableName}'");

            return geometryField;
        }
    }
}
