using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Providers.Map
{
    public interface IGeometryProvider
    {
        IList<(string Id, string Geometry)> GetGeometries(
            string tableName,
            string geomColumn,
            string idColumn,
            IList<string> ids
        );
    }
}
