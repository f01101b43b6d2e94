/*
 * Turns a provider invariant name and connection string into a DbConnection without opening it.
 * The name is looked up through DbProviderFactories, the registered factory builds the connection,
 * and the connection string is assigned afterwards.
 */
using System;
using System.Data.Common;

namespace Garrolor.CH.Utils.Sql.SqlKata.Factories
{
    public class DbConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateDbConnection(string providerInvariantName, string connectionString)
        {
            var factory = GetDbProviderFactory(providerInvariantName);
            // A provider factory can return null from CreateConnection. That case becomes an
            // InvalidOperationException naming the provider, instead of a failure later when
            // ConnectionString is assigned.
            var connection = TryCreateDbConnection(providerInvariantName, factory);
            connection.ConnectionString = connectionString;
            return connection;
        }

        private static DbProviderFactory GetDbProviderFactory(string providerInvariantName)
        {
            return DbProviderFactories.GetFactory(providerInvariantName);
        }

        private static DbConnection TryCreateDbConnection(string providerInvariantName, DbProviderFactory factory)
        {
            var connection = factory.CreateConnection();
            if (connection == null)
            {
                throw new InvalidOperationException($"Connection returned by provider factory '{providerInvariantName}' was null.");
            }

            return connection;
        }
    }
}
