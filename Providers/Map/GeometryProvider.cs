using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.Sql.SqlKata;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.Providers.Map
{
    public sealed class GeometryProvider : IGeometryProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IQueryFactory _queryFactory;
        private readonly DatabaseType _databaseType;

        public GeometryProvider(IQueryFactory queryFactory, DatabaseType databaseType)
        {
            _queryFactory = queryFactory;
            _databaseType = databaseType;
        }

        /// <summary>
        /// Gets the geometries of the rows with the given ids, each as the pair the map takes:
        /// first the GeoJSON for the map config, then the WKT for the bounding box.
        /// SQL Server has no GeoJSON function: it gives the WKT twice.
        /// </summary>
        public IList<(string GeoJson, string Wkt)> GetGeometries(
            string tableName,
            string geomColumn,
            string idColumn,
            IList<string> ids)
        {
            Log.Debug($"get geometries '{geomColumn}' from table '{tableName}' for ids '{string.Join(", ", ids)}'");

            var (geoJson, wkt) = _databaseType switch
            {
                DatabaseType.SqlServer => ($"[{geomColumn}].STAsText()", $"[{geomColumn}].STAsText()"),
                DatabaseType.PostGreSQL => ($"ST_AsGeoJSON([{geomColumn}])", $"ST_AsText([{geomColumn}])"),
                _ => throw new InvalidOperationException($"Database type '{_databaseType}' is not mapped to a geometry select.")
            };

            IQuery query = _queryFactory.Query(tableName)
                .SelectRaw($"{geoJson} AS [geojson]")
                .SelectRaw($"{wkt} AS [wkt]")
                .WhereNotNull(geomColumn);

            // PostgreSQL does not compare an integer id column with the text ids
            query = _databaseType == DatabaseType.PostGreSQL
                ? query.Where(inner => inner.OrWhereRaw($"[{idColumn}]::text IN ({string.Join(", ", ids.Select(_ => "?"))})", ids.Cast<object>().ToArray()))
                : query.WhereIn(idColumn, ids);

            return query.Get().Cast<IDictionary<string, object>>()
                .Select(record => (record["geojson"]?.ToString(), record["wkt"]?.ToString()))
                .ToList();
        }
    }
}
