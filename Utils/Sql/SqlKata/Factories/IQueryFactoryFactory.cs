using System.Data.Common;
using SqlKata.Compilers;
using SqlKata.Execution;

namespace Garrolor.CH.Utils.Sql.SqlKata.Factories
{
    /// <summary>
    /// Builds the connection and the matching SqlKata compiler from one invariant name, so both
    /// always target the same database engine.
    /// </summary>
    public interface IQueryFactoryFactory
    {
        /// <summary>
        /// Creates a <see cref="IQueryFactory"/> using the specified <paramref name="invariantName"/> and <paramref name="connectionString"/>
        /// for finding then <see cref="DbConnection"/> and <see cref="Compiler"/>
        /// </summary>
        /// <param name="invariantName">The invariant name. (i.e. "System.Data.SqlClient"</param>
        IQueryFactory CreateQueryFactory(string invariantName, string connectionString);
    }
}
