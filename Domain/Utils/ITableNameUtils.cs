/*
 * Declares one operation that turns a raw name into the form a database accepts.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Utils {
    public interface ITableNameUtils {
        string MakeDatabaseConform(string name);
    }
}
