/*
 * Finds a column's enum entry by comparing invariant-culture text, so a long 3 and an int 3 both
 * match "3". A null value matches nothing, and more than one match makes SingleOrDefault throw.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.ExportSchema;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using System.Globalization;
using System.Linq;

namespace Garrolor.CH.GeosProServicesApi.Domain.Utils
{
    public static class SchemaUtils
    {
        public static EnumValue ResolveEnum(TableSchema tableSchema, string column, object value)
        {
            return tableSchema.Columns[column].EnumValues.SingleOrDefault(ev => Equals(ev.Value.ToString(CultureInfo.InvariantCulture), ((dynamic)value)?.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
