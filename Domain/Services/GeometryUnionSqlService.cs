/*
 * Builds one SQL statement that unions a set of WKT geometries and returns the text of their
 * envelope in the column named by BoundingBoxAttribute. The SQL dialect is fixed at construction
 * from the configured database type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services
{
    public class GeometryUnionSqlService
    {
        private readonly DatabaseType _databaseType;

        public GeometryUnionSqlService(DatabaseConfiguration databaseConfiguration)
        {
            _databaseType = databaseConfiguration.Type;
        }

        public string GetCalculateBoundingBoxStatement(IEnumerable<string> wkts)
        {
            // Single quotes are doubled so each WKT stays inside its SQL string literal.
            IEnumerable<string> escapedWkts = wkts?.Select(wkt => wkt?.Replace("'", "''"));
            string statement;
            switch (_databaseType)
            {
                case DatabaseType.SqlServer:
                    // SQL Server: the WKTs are joined with ';' into one literal and split again by
                    // STRING_SPLIT, so a WKT must not contain ';'. The geometries are parsed with
                    // SRID 0, unioned, and their envelope is returned as text.
                    statement = $"WITH Source (Wkt) AS (SELECT * FROM STRING_SPLIT('{string.Join(";", escapedWkts)}',';')), " +
                                $"Geoms (Geom) AS (SELECT geometry::STGeomFromText(Wkt, 0) FROM Source), " +
                                $"GeomUnions (GeomUnion) AS (SELECT geometry::UnionAggregate(Geom) FROM Geoms)" +
                                $" SELECT GeomUnion.STEnvelope().STAsText() AS {BoundingBoxConstants.BoundingBoxAttribute} FROM GeomUnions;";
                    break;
                case DatabaseType.PostGreSQL:
                    // PostgreSQL: each WKT becomes its own array element. The union is embedded as
                    // a scalar subquery, ST_Extent takes its extent, and ST_AsText renders it.
                    string geoms = $"(with source as (select j from unnest(ARRAY ['{string.Join("','", escapedWkts)}']) as j), geoms as (select ST_GeomFromText(j) as g from source) select ST_Union(g) from geoms)";
                    statement = $"select ST_AsText(ST_Extent({geoms})) as {BoundingBoxConstants.BoundingBoxAttribute};";
                    break;
                default:
                    // Any other database type fails here and produces no SQL.
                    throw new InvalidOperationException($"Database type '{_databaseType}' is not mapped to a geometry union statement.");
            }
            return statement;
        }
    }
}
