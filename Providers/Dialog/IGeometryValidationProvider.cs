/*
 * Declares geometry validity checks and overlap tests against a table's geometry column.
 */
namespace Garrolor.CH.GeosProServicesApi.Providers.Dialog
{
    public interface IGeometryValidationProvider
    {
        bool IsValidGeometry(string wkt, int epsg);
        bool HasOverlap(string table, string geomFieldName, string wkt, int epsg, double tolerance);
    }
}
