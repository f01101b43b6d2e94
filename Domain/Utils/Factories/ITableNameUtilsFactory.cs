/*
 * Declares how the ITableNameUtils instance that matches a given database type is obtained.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Utils.Factories {
    public interface ITableNameUtilsFactory {
        ITableNameUtils CreateTableNameUtils(DatabaseType databaseType);
    }
}
