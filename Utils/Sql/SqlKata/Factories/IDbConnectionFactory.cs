using System;
using System.Data.Common;

namespace Garrolor.CH.Utils.Sql.SqlKata.Factories
{
    /// <summary>
    /// Factory used to create DB connections.
    /// </summary>
    public interface IDbConnectionFactory
    {
        /// <summary>
        /// Creates a <see cref="DbConnection"/> from the specified <paramref name="providerInvariantName"/> and
        /// the specified <paramref name="connectionString"/>.
        /// </summary>
        /// <param name="providerInvariantName">The invariant name of provider. (i.e. "System.Data.SqlClient", "Npgsql", "Oracle.ManagedDataAccess.Client")</param>
        /// <param name="connectionString">The DB connection string.</param>
        /// <returns>The DB connection instance.</returns>
        /// <exception cref="InvalidOperationException">Provider did not produce a valid <see cref="DbConnection"/> instance.</exception>
        DbConnection CreateDbConnection(string providerInvariantName, string connectionString);
    }
}
