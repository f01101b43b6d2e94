using System;
using System.Collections.Generic;
using System.Data;
using SqlKata;
using SqlKata.Compilers;

namespace Garrolor.CH.Utils.Sql.SqlKata
{
    /// <summary>
    /// Query and (database) statement factory facilitating a [SQLKata](https://sqlkata.com) environment for turning
    /// database queries into <see cref="IQuery"/> objects and allowing database execution of the query.  
    /// </summary>
    public interface IQueryFactory
    {
        /// <summary>
        /// Creates a query with no table, so a FROM must be added later through FromRaw, FromQuery
        /// or As.
        /// </summary>
        IQuery Query();
        IQuery Query(string tableName);
        IQuery FromQuery(IQuery query);
        int Statement(string sql, object param = null);
        IEnumerable<object> Select(string sql, object param = null);
        Compiler Compiler { get; }
        /// <summary>
        /// Applies to every query this factory executes, not just the next one.
        /// </summary>
        int QueryTimeout { get; set; }
        IDbConnection Connection { get; }
        /// <summary>
        /// Receives each compiled SqlResult before it runs.
        /// </summary>
        Action<SqlResult> Logger { get; set; }
    }
}
