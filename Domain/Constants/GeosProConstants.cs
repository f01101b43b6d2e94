/*
 * Holds GeosPro type-name strings and a static map from those names to CLR types, plus instance
 * column names and suffixes converted for the configured DatabaseType through the inherited
 * ITableNameUtils.
 */
using System;
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Constants
{
    public class GeosProConstants : ConstantsBase
    {
        public const string GeometryType = "eGeometry";
        public const string PointType = "ePoint";
        public const string TopoPoly = "eTopoPoly";
        public const string TopoSurface = "eTopoSurface";
        public const string TopoArea = "eTopoArea";

        public static readonly int MaxAllowedHierarchyDepth = 4;

        public GeosProConstants(DatabaseType databaseType) : base(databaseType)
        {
        }

        public string IDColumn => TableNameUtils.MakeDatabaseConform("ID");
        public string GIDColumn => TableNameUtils.MakeDatabaseConform("GID");
        /// <summary>
        /// Converted by the same call as whole names, so a fragment such as "_SPA" or "G5_GID_" is
        /// adjusted on its own before any caller joins it to another name.
        /// </summary>
        public string SpaPostfix => TableNameUtils.MakeDatabaseConform("_SPA");
        public string G5Gid => TableNameUtils.MakeDatabaseConform("G5_GID_");
        public string G5Lnum => TableNameUtils.MakeDatabaseConform("G5_LNUM");
        public string Geometry => TableNameUtils.MakeDatabaseConform("Geometrie");

        /// <summary>
        /// Keys use the default case-sensitive comparer; date types map to string, eFixed and eEnum
        /// to int. A name missing from the map makes the indexer throw KeyNotFoundException, so use
        /// TryGetValue to probe. The dictionary is static and mutable, so a change by any caller is
        /// seen by all.
        /// </summary>
        public static IDictionary<string, Type> TypeLookup { get; } = new Dictionary<string, Type>
        {
            { "eText", typeof(string) },
            { "eMText", typeof(string) },

            { "eDate", typeof(string) },
            { "eDate1", typeof(string) },
            { "eDate2", typeof(string) },

            { "eFixed", typeof(int) },
            { "eEnum", typeof(int) },

            { "eFloat", typeof(double) },
            { "eAngle", typeof(double) },
            {GeometryType, typeof(string)},
            {PointType, typeof(string)},
        };
    }
}
