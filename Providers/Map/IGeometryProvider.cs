/*
 * Declares one call that returns, for a list of string keys, geometries as pairs of GeoJson and
 * Wkt strings.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Providers.Map
{
    public interface IGeometryProvider
    {
        IList<(string GeoJson, string Wkt)> GetGeometries(
            string tableName,
            string geomColumn,
            string idColumn,
            IList<string> ids
        );
    }
}
