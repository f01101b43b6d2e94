/*
 * Asks the configured database, SQL Server or PostgreSQL, whether a WKT geometry is valid in an
 * SRID and whether it overlaps a stored geometry of a table. Each method picks its statement by
 * database type, passes the values as parameters and reads one named column of the first result
 * row through GetValue.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.Sql.SqlKata;
using log4net;
using Npgsql;

namespace Garrolor.CH.GeosProServicesApi.Providers.Dialog
{
    public sealed class GeometryValidationProvider : IGeometryValidationProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IQueryFactory _queryFactory;
        private readonly DatabaseType _databaseType;

        public GeometryValidationProvider(IQueryFactory queryFactory, DatabaseType databaseType)
        {
            _queryFactory = queryFactory;
            _databaseType = databaseType;
        }

        /// <summary>
        /// Whether the database accepts the WKT as a valid geometry in the given SRID; WKT it cannot read is not valid.
        /// </summary>
        public bool IsValidGeometry(string wkt, int epsg)
        {
            // Any other database type throws before a query is sent.
            var sql = _databaseType switch
            {
                DatabaseType.SqlServer => "SELECT geometry::STGeomFromText(@wkt, @epsg).STIsValid() AS isvalid",
                DatabaseType.PostGreSQL => "SELECT ST_IsValid(ST_GeomFromText(@wkt, @epsg)) AS isvalid",
                _ => throw new InvalidOperationException($"Database type '{_databaseType}' is not mapped to a geometry validation statement.")
            };

            // Only the errors matched by the filter, PostgreSQL state XX000 and SQL Server number
            // 6522, become false with a debug log; any other exception reaches the caller.
            try
            {
                return Convert.ToBoolean(GetValue(sql, new { wkt, epsg }, "isvalid"));
            }
            catch (Exception exception) when (exception is PostgresException { SqlState: "XX000" } || exception is SqlException { Number: 6522 })
            {
                Log.Debug($"geometry '{wkt}' is not valid: {exception.Message}");
                return false;
            }
        }

        /// <summary>
        /// Whether the WKT, shrunk by the tolerance, overlaps the geometry of a row of the table.
        /// </summary>
        public bool HasOverlap(string table, string geomFieldName, string wkt, int epsg, double tolerance)
        {
            // The stored geometry is given the SRID @epsg and the WKT geometry is shrunk by the
            // tolerance through a negative buffer before the overlap test; the table and column
            // names go into the text as given.
            var sql = _databaseType switch
            {
                DatabaseType.SqlServer => $"SELECT COUNT(*) AS overlapcount FROM {table} WHERE geometry::STGeomFromWKB({geomFieldName}.STAsBinary(), @epsg).STOverlaps(geometry::STGeomFromText(@wkt, @epsg).STBuffer(-@tolerance)) = 1",
                DatabaseType.PostGreSQL => $"SELECT COUNT(*) AS overlapcount FROM {table} WHERE ST_Overlaps(ST_SetSRID({geomFieldName}, @epsg), ST_Buffer(ST_GeomFromText(@wkt, @epsg), -@tolerance))",
                _ => throw new InvalidOperationException($"Database type '{_databaseType}' is not mapped to a geometry overlap statement.")
            };

            // Any matching row makes the result true.
            return Convert.ToInt64(GetValue(sql, new { wkt, epsg, tolerance }, "overlapcount")) > 0;
        }

        private object GetValue(string sql, object parameters, string column)
        {
            // The statement must return a row, as First throws on none; the row is read as a
            // dictionary keyed by column alias.
            var row = (IDictionary<string, object>)_queryFactory.Select(sql, parameters).First();
            return row[column];
        }
    }
}
