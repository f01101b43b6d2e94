/*
 * Joins prefixes and a name with underscores, and takes the part after the last underscore back
 * out, so "Parcel" with prefixes ab and cd gives ab_cd_Parcel, and ab_cd_Parcel gives Parcel.
 */
using System.Linq;

namespace Garrolor.CH.GeosProServicesApi.Domain.Utils
{
    public static class TableNameUtilsCommon
    {
        public static string ConstructTableName(string name, params string[] prefixes)
        {
            return string.Join("_", prefixes.Concat(new[] { name }));
        }

        public static string DeconstructTableName(string name)
        {
            // A name without an underscore comes back whole, since LastIndexOf returns -1 and the
            // substring starts at 0; a name that itself contains underscores keeps only its last
            // part.
            return !string.IsNullOrEmpty(name) ? name.Substring(name.LastIndexOf('_') + 1) : name;
        }
    }
}
