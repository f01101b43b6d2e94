/*
 * Chooses the name normaliser for a database type: SQL Server keeps names as given, and PostgreSQL
 * lower-cases them. Any other DatabaseType value throws ArgumentException naming the databaseType
 * parameter.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using System;

namespace Garrolor.CH.GeosProServicesApi.Domain.Utils.Factories
{
    public class TableNameUtilsFactory : ITableNameUtilsFactory
    {
        public ITableNameUtils CreateTableNameUtils(DatabaseType databaseType)
        {
            switch (databaseType)
            {
                case DatabaseType.SqlServer:
                    return new TableNameUtilsMSSQL();
                case DatabaseType.PostGreSQL:
                    return new TableNameUtilsPostGIS();
                default:
                    throw new ArgumentException($"database type {databaseType} not mapped to any {nameof(ITableNameUtils)}", nameof(databaseType));
            }
        }
    }
}
