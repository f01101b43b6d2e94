using System;
using System.Data.Common;

namespace Garrolor.CH.Utils.Sql.SqlKata.Factories
{
    public class DbConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateDbConnection(string providerInvariantName, string connectionString)
        {
            var factory = GetDbProviderFactory(providerInvariantName);
            var factoryFactoryInstance = TryCreateDbConnection(providerInvariantName, factory);
            factoryFactoryInstance.ConnectionString = connectionString;
            return factoryFactoryInstance;
        }

        private static DbProviderFactory GetDbProviderFactory(string providerInvariantName)
        {
            return DbProviderFactories.GetFactory(providerInvariantName);
        }

        private static DbConnection TryCreateDbConnection(string providerInvariantName, DbProviderFactory factory)
        {
            var factoryInstance = factory.CreateConnection();
            if (factoryInstance == null)
            {
                throw new InvalidOperationException($"Connection returned by provider factory '{providerInvariantName}' was null.");
            }

            return factoryInstance;
        }
    }
}
