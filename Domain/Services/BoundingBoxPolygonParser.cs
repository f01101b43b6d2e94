/*
 * Turns a WKT bounding box string into a (minX, minY, maxX, maxY) tuple. Parse picks the polygon
 * or point matcher by the leading keyword. Each matcher reads named regex groups and converts them
 * with the invariant culture, so a dot is expected as the decimal separator whatever the server
 * locale is. Any other keyword is rejected with an exception.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services
{
    public static class BoundingBoxPolygonParser
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        public static (double minX, double minY, double maxX, double maxY) Parse(string boundingBoxWkt)
        {
            Log.Debug($"parse bounding box coordinates from WKT: {boundingBoxWkt}");

            if (Regex.IsMatch(boundingBoxWkt,
                @"^POLYGON.*$"
            ))
            {
                return MatchPolygonCoordinates(boundingBoxWkt);
            }

            if (Regex.IsMatch(boundingBoxWkt,
                @"^POINT.*$"
            ))
            {
                return MatchPointCoordinates(boundingBoxWkt);
            }

            throw new InvalidOperationException("Bounding box WKT must be POLYGON or POINT.");
        }

        private static (double minX, double minY, double maxX, double maxY) MatchPolygonCoordinates(string boundingBoxPolygon)
        {
            // Captures the first and the third coordinate pair. The middle part excludes commas,
            // so it spans exactly one pair, and the trailing .* absorbs any further pairs. For a
            // five-point envelope ring that starts at the lower-left corner, the third pair is the
            // upper-right corner. If nothing matches, indexing [0] throws instead of returning a
            // value.
            var firstMatch = Regex.Matches(
                boundingBoxPolygon,
                //POLYGON((755885.2 233941.37,740587.2 205035.32,755885.2 233941.37))
                @"^POLYGON\s?[\(]{2}(?<minx>-?[0-9]+(?:\.[0-9]*)?) (?<miny>-?[0-9]+(?:\.[0-9]*)?),[-0-9\.\s]*,\s?(?<maxx>-?[0-9]+(?:\.[0-9]*)?) (?<maxy>-?[0-9]+(?:\.[0-9]*)?).*[\)]{2}$")
                [0];

            double minx = GroupToDouble(firstMatch, "minx");
            double miny = GroupToDouble(firstMatch, "miny");
            double maxx = GroupToDouble(firstMatch, "maxx");
            double maxy = GroupToDouble(firstMatch, "maxy");

            return (minx, miny, maxx, maxy);
        }

        private static (double minX, double minY, double maxX, double maxY) MatchPointCoordinates(string boundingBoxPoint)
        {
            // A point gives a box with min equal to max, which has zero size until a border is
            // added around it. A non-matching string throws at [0], as for polygons.
            var firstMatch = Regex.Matches(
                boundingBoxPoint,
                @"^POINT\s?[\(]{1}(?<x>-?[0-9]+(?:\.[0-9]*)?) (?<y>-?[0-9]+(?:\.[0-9]*)?).*[\)]{1}$")
                [0];

            double x = GroupToDouble(firstMatch, "x");
            double y = GroupToDouble(firstMatch, "y");

            return (x, y, x, y);
        }

        private static double GroupToDouble(Match firstMatch, string groupName)
        {
            // Reading with the invariant culture keeps a value like 755885.2 from being read with
            // a comma as the decimal separator.
            return Convert.ToDouble(firstMatch.Groups[groupName].ToString(), CultureInfo.InvariantCulture);
        }
    }
}
