/*
 * Builds SQL text that writes WKT geometries into tables for SQL Server and PostgreSQL; nothing
 * here runs the SQL. UpdateGeometryFromWkt wraps the expression from UpdateGeometryFieldFromWkt in
 * an UPDATE keyed by a gid value. ConvertPolygonToLineSegments returns a script that replaces a
 * parent's stored line segments with the edges of a polygon. Values placed inside quoted literals
 * pass through EscapeSqlLiteral, while table and column names are inserted as given.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using System;

namespace Garrolor.CH.GeosProServicesApi.Domain.Utils
{
    public class GeometryUtils
    {
        public static string UpdateGeometryFromWkt(DatabaseType databaseType, string table, string geometryColumn, object wkt, string gidColumn, string gidValue)
        {
            switch (databaseType)
            {
                case DatabaseType.SqlServer:
                    // Both branches produce the same statement shape; the database difference lies
                    // only in the geometry expression.
                    return "UPDATE " + table + " SET " + geometryColumn + " = " + UpdateGeometryFieldFromWkt(databaseType, wkt) + " WHERE " + gidColumn + " = '" + EscapeSqlLiteral(gidValue) + "'";
                case DatabaseType.PostGreSQL:
                    return "UPDATE " + table + " SET " + geometryColumn + " = " + UpdateGeometryFieldFromWkt(databaseType, wkt) + " WHERE " + gidColumn + " = '" + EscapeSqlLiteral(gidValue) + "'";
                default:
                    throw new Exception("DB not supported");
            }
        }

        public static string UpdateGeometryFieldFromWkt(DatabaseType databaseType, object wkt)
        {
            // A null or empty WKT becomes the SQL keyword null, so the update clears the column
            // instead of parsing an empty string.
            if (wkt == null || string.IsNullOrEmpty(wkt.ToString()))
            {
                return "null";
            }

            switch (databaseType)
            {
                case DatabaseType.SqlServer:
                    // The parsed geometry is stored with SRID 0.
                    return string.Format("geometry::STGeomFromText('{0}', 0)", EscapeSqlLiteral(wkt.ToString()));
                case DatabaseType.PostGreSQL:
                    // The parsed geometry is forced to three dimensions, with 0 passed as the
                    // value for the added Z coordinate.
                    return $"ST_Force3D(ST_GeometryFromText('{EscapeSqlLiteral(wkt.ToString())}'),0)";
                default:
                    throw new Exception("DB not supported");
            }
        }

        /// <summary>
        /// Returns a T-SQL batch whatever the database. It takes the polygon's boundary and returns
        /// one row of WKT text per boundary part, so a polygon with one hole yields two rows: the
        /// outer ring and the inner ring.
        /// </summary>
        public static string SplitPolygonToLine(string wkt)
        {
            return @"
                DECLARE @g geometry, @g2 geometry;
                DECLARE @n int = 1;
                DECLARE @Table TABLE( Geom geometry );

                SET @g = geometry::STGeomFromText('" + EscapeSqlLiteral(wkt) + @"', 0);  
                SET @g2 =@g.STBoundary();

                WHILE (@n <= @g2.STNumGeometries())
                BEGIN
	                INSERT INTO @Table VALUES(@g2.STGeometryN(@n));
	                SET @n = @n + 1;
                END

                SELECT Geom.ToString() FROM @Table
            ";
        }

        public static string ConvertPolygonToLineSegments(DatabaseType databaseType, string wkt, string table, string parentGid, string refColumn, string seqColumn, string geometryColumn)
        {
            switch (databaseType)
            {
                case DatabaseType.SqlServer:
                    // The script first deletes this parent's rows, so reruns replace the segments
                    // rather than append to them. For each boundary ring it walks the points from
                    // the second onward and builds a two-point line from point n back to point
                    // n-1, using only X and Y, tagged with Seq n-2 and the parent gid. Rows
                    // collect in a table variable and go into the target table in one INSERT, so a
                    // closed square ring of five points gives segments with Seq 0 to 3.
                    return @"
                        Delete FROM " + table + @" WHERE " + refColumn + @"='" + EscapeSqlLiteral(parentGid) + @"';

                        DECLARE @wkt geometry, @wktBounds geometry;
                        DECLARE @iRing int = 1;
                        DECLARE @Table TABLE( Geom geometry, Seq int, Ref varchar(max) );

                        SET @wkt = geometry::STGeomFromText('" + EscapeSqlLiteral(wkt) + @"', 0);  
                        SET @wktBounds =@wkt.STBoundary();

                        WHILE (@iRing <= @wktBounds.STNumGeometries())
                        BEGIN
	                        DECLARE @lines geometry;
	                        DECLARE @iLine int = 1;

	                        set @lines = @wktBounds.STGeometryN(@iRing);

	                        WHILE (@iLine <= @lines.STNumPoints())
	                        BEGIN
		                        if @iLine > 1 
		                        BEGIN
			                        DECLARE @pointStart geometry;
			                        DECLARE @poindEnd geometry;
			                        set @pointStart = @lines.STPointN(@iLine);
			                        set @poindEnd = @lines.STPointN(@iLine-1);
			                        INSERT INTO @Table VALUES(geometry::STGeomFromText('LINESTRING('+CONVERT (VARCHAR(50),@pointStart.STX,3)+' '+CONVERT (VARCHAR(50),@pointStart.STY,3)+','+CONVERT (VARCHAR(50),@poindEnd.STX,3)+' '+CONVERT (VARCHAR(50),@poindEnd.STY,3)+')', 0), @iLine-2, '" + EscapeSqlLiteral(parentGid) + @"');
		                        END

		                        SET @iLine = @iLine + 1;
	                        END

	                        SET @iRing = @iRing + 1;
                        END

                        INSERT INTO " + table + " (" + refColumn + "," + geometryColumn + "," + seqColumn + ") SELECT Ref as " + refColumn + ", Geom as " + geometryColumn + ", Seq as " + seqColumn + @" FROM @Table
                    ";
                case DatabaseType.PostGreSQL:
                    // Runs as an anonymous DO block that deletes the parent's rows and then dumps
                    // the polygon's points, where each point's path is its ring number and then
                    // its point number. Every point after a ring's first is joined to the previous
                    // point into a 3D line stored with seq equal to its point number, so a square
                    // ring's segments get 2 to 5. Skipping each ring's first point keeps lastPoint
                    // from joining one ring to the next.
                    return @"
                        DO $$
                        DECLARE
                            wkt text := '" + EscapeSqlLiteral(wkt) + @"';
                            tableName text := '" + table + @"';
                            parentGid text := '" + EscapeSqlLiteral(parentGid) + @"';
                            refColumn text := '" + refColumn + @"';
                            seqColumn text := '" + seqColumn + @"';
                            geometryColumn text := '" + geometryColumn + @"';
                            polygonGeometry geometry;
                            pointRecord record;
                            lastPoint geometry := NULL;
                        BEGIN
                            EXECUTE 'SELECT ST_GeomFromText(' || quote_literal(wkt) || ')' INTO polygonGeometry;
                            EXECUTE 'DELETE FROM ' || tableName || ' WHERE ' || refColumn || ' = ' || quote_literal(parentGid);

                            FOR pointRecord IN SELECT (ST_DumpPoints(polygonGeometry)).*
                            LOOP
                                IF pointRecord.path[2] > 1 THEN
                                    EXECUTE 'INSERT INTO ' || tableName || '(' || refColumn || ',' || geometryColumn || ', ' || seqColumn || ')
                                    VALUES (' || quote_literal(parentGid) || ',''' || ST_AsText(ST_Force3D(ST_MakeLine(lastPoint, pointRecord.geom))) || ''',' || pointRecord.path[2] || ')';
                                END IF;
                                lastPoint := pointRecord.geom;
                            END LOOP;
                        END $$;
                    ";
                default:
                    throw new Exception("No support for this database");
            }
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote so the value stays inside one quoted SQL literal, so a'b
            // becomes a''b; null stays null.
            return value?.Replace("'", "''");
        }
    }
}
