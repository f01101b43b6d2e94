/*
 * PostgreSQL name conformer that lower-cases names using invariant-culture rules, matching how
 * PostgreSQL folds unquoted identifiers.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Utils
{
    public class TableNameUtilsPostGIS : ITableNameUtils
    {
        public string MakeDatabaseConform(string name)
        {
            return name.ToLowerInvariant();
        }
    }
}
