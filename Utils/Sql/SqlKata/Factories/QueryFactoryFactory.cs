using System;
using System.Data.Common;
using SqlKata.Compilers;
using SqlKata.Execution;

namespace Garrolor.CH.Utils.Sql.SqlKata.Factories
{
    /// <summary>
    /// Factory containing all Query factories. Query factories compiles to database queries such as T-SQL and PostgreSQL 
    /// </summary>
    public class QueryFactoryFactory : IQueryFactoryFactory
    {
        private readonly IDbConnectionFactory _dbConnectionFactory;

        /// <summary>
        /// Connection creation is injectable. The parameterless constructor uses the default
        /// DbConnectionFactory.
        /// </summary>
        public QueryFactoryFactory(IDbConnectionFactory factory)
        {
            _dbConnectionFactory = factory;
        }

        public QueryFactoryFactory()
            : this(new DbConnectionFactory())
        {
        }

        /// <summary>
        /// Creates a <see cref="IQueryFactory"/> using the specified <paramref name="invariantName"/> and <paramref name="connectionString"/>
        /// for finding then <see cref="DbConnection"/> and <see cref="Compiler"/>
        /// </summary>
        /// <param name="invariantName">The invariant name. (i.e. "System.Data.SqlClient"</param>
        public IQueryFactory CreateQueryFactory(string invariantName, string connectionString)
        {
            // The same invariant name picks both the connection provider and the SQL dialect, so
            // the two always match.
            var connection = _dbConnectionFactory.CreateDbConnection(invariantName, connectionString);
            var compiler = GetCompiler(invariantName);
            return new QueryFactoryWrapper(new QueryFactory(connection, compiler));
        }
        
        private static Compiler GetCompiler(string invariantName)
        {
            // Both Oracle providers share one compiler. Any name not listed throws, so adding a
            // provider needs a mapping here as well as a registered factory.
            return invariantName switch
                {
                "System.Data.SqlClient" => new SqlServerCompiler(),
                "Npgsql" => new PostgresCompiler(),
                "Oracle.DataAccess.Client" => new OracleCompiler(),
                "Oracle.ManagedDataAccess.Client" => new OracleCompiler(),
                _ => throw new InvalidOperationException($"Invariant name '{invariantName}' not mapped to any query compiler."),
            };
        }
    }
}
