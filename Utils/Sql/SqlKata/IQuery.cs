/*
 * Defines the query surface that callers build and run. Builder methods return an IQuery so calls
 * can be chained. The Query property exposes the underlying SqlKata query so one query can be
 * nested in another. Get, First, FirstOrDefault, Update and Insert execute it.
 */
using System;
using System.Collections.Generic;
using SqlKata;

namespace Garrolor.CH.Utils.Sql.SqlKata
{
    /// <summary>
    /// Query object returned from "Query" calls managed by <see cref="IQueryFactory"/>,
    /// This enables SQL Kata to manage database paging. 
    /// </summary>
    public interface IQuery
    {
        /// <summary>
        /// QueryWrapper always returns false here.
        /// </summary>
        bool IsMock { get; }
        
        Query Query { get; }
        IQuery FromRaw(string sql, params object[] bindings);
        /// <summary>
        /// ForPostgreSql, ForSqlServer and ForOracle add clauses that take effect only when the
        /// query is compiled for that engine. One query can therefore carry dialect-specific parts.
        /// </summary>
        IQuery ForPostgreSql(Func<IQuery, IQuery> callback);
        IQuery ForSqlServer(Func<IQuery, IQuery> callback);
        IQuery ForOracle(Func<IQuery, IQuery> callback);
        IQuery Select(params string[] columns);
        IQuery SelectRaw(string sql, params object[] bindings);
        IQuery Where(string column, object value);
        IQuery Where(IReadOnlyDictionary<string, object> values);
        IQuery Where(Func<IQuery, IQuery> callback);
        IQuery WhereLike(string column, string value);
        IQuery WhereIn(string column, IEnumerable<string> values);
        IQuery WhereIn(string column, IQuery query);
        IQuery WhereNotNull(string column);
        IQuery OrWhere(string column, object value);
        IQuery OrWhere(Func<IQuery, IQuery> callback);
        IQuery OrWhereLike(string column, object value, bool caseSensitive = false);
        IQuery OrWhereRaw(string sql, params object[] bindings);
        
        IQuery Join(string table, string first, string second);
        IQuery LeftJoin(string table, string first, string second);
        IQuery LeftJoin(string table, Func<Join, Join> callback);
        IQuery RightJoin(string table, string first, string second);
        IQuery CrossJoin(string table);
        IQuery As(string alias);

        IEnumerable<object> Get();
        IEnumerable<T> Get<T>();
        int Update(IReadOnlyDictionary<string, object> values);
        int Update(object data);
        int Insert(IReadOnlyDictionary<string, object> values);
        object First();
        T First<T>();
        object FirstOrDefault();
        T FirstOrDefault<T>();
    }
}
