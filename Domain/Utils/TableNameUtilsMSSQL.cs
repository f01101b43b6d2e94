/*
 * SQL Server name conformer that returns every name unchanged.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Utils
{
    public class TableNameUtilsMSSQL : ITableNameUtils
    {
        public string MakeDatabaseConform(string name)
        {
            return name;
        }
    }
}
