/*
 * Wraps one SqlKata query and forwards each builder call to it. The calls change that query in
 * place and return the same wrapper so they chain. Callback overloads wrap the query SqlKata
 * supplies in a new wrapper, run the caller's function on it, and return the inner query of the
 * function's result, so callers only handle IQuery. Execution methods use SqlKata's execution
 * extensions, which need a query created through a QueryFactory.
 */
using System;
using System.Collections.Generic;
using SqlKata;
using SqlKata.Execution;
using SqlKata.Extensions;

namespace Garrolor.CH.Utils.Sql.SqlKata
{
    /// <summary>
    /// Wrapper for SQL Kata Query
    /// </summary>
    public class QueryWrapper : IQuery
    {
        public QueryWrapper(Query query)
        {
            // The query is stored, not copied. Changes made through this wrapper are seen by
            // anything else holding the same Query.
            Query = query;
        }
        
        public bool IsMock => false;
        
        public Query Query { get; }

        public IQuery FromRaw(string sql, params object[] bindings)
        {
            Query.FromRaw(sql, bindings);
            return this;
        }

        public IQuery ForPostgreSql(Func<IQuery, IQuery> callback)
        {
            // The caller's function gets a new wrapper around the query SqlKata passes in. SqlKata
            // receives the inner query of whatever wrapper the function returns.
            Query.ForPostgreSql(query => callback.Invoke(new QueryWrapper(query)).Query);
            return this;
        }

        public IQuery ForSqlServer(Func<IQuery, IQuery> callback)
        {
            Query.ForSqlServer(query => callback.Invoke(new QueryWrapper(query)).Query);
            return this;
        }

        public IQuery ForOracle(Func<IQuery, IQuery> callback)
        {
            Query.ForOracle(query => callback.Invoke(new QueryWrapper(query)).Query);
            return this;
        }

        public IQuery Select(params string[] columns)
        {
            Query.Select(columns);
            return this;
        }

        public IQuery SelectRaw(string sql, params object[] bindings)
        {
            Query.SelectRaw(sql, bindings);
            return this;
        }

        public IQuery Where(string column, object value)
        {
            Query.Where(column, value);
            return this;
        }

        public IQuery Where(IReadOnlyDictionary<string, object> values)
        {
            Query.Where(values);
            return this;
        }

        public IQuery Where(Func<IQuery, IQuery> callback)
        {
            // Conditions built inside the callback form one group. For example, q => q.Where("a",
            // 1).OrWhere("b", 2) yields a parenthesised (a = 1 OR b = 2).
            Query.Where(query => callback.Invoke(new QueryWrapper(query)).Query);
            return this;
        }

        public IQuery WhereLike(string column, string value)
        {
            // Passing false makes this LIKE case-insensitive. OrWhereLike instead lets the caller
            // choose.
            Query.WhereLike(column, value, false);
            return this;
        }

        public IQuery WhereIn(string column, IEnumerable<string> values)
        {
            Query.WhereIn(column, values);
            return this;
        }

        public IQuery WhereIn(string column, IQuery query)
        {
            // Only the argument's inner SqlKata query is used, and it is compiled as a sub-select
            // inside the IN clause.
            Query.WhereIn(column, query.Query);
            return this;
        }

        public IQuery WhereNotNull(string column)
        {
            Query.WhereNotNull(column);
            return this;
        }

        public IQuery OrWhere(string column, object value)
        {
            Query.OrWhere(column, value);
            return this;
        }

        public IQuery OrWhere(Func<IQuery, IQuery> callback)
        {
            Query.OrWhere(query => callback.Invoke(new QueryWrapper(query)).Query);
            return this;
        }

        public IQuery OrWhereLike(string column, object value, bool caseSensitive = false)
        {
            Query.OrWhereLike(column, value, caseSensitive);
            return this;
        }

        public IQuery OrWhereRaw(string sql, params object[] bindings)
        {
            Query.OrWhereRaw(sql, bindings);
            return this;
        }

        public IQuery Join(string table, string first, string second)
        {
            Query.Join(table, first, second);
            return this;
        }
        
        public IQuery LeftJoin(string table, string first, string second)
        {
            Query.LeftJoin(table, first, second);
            return this;
        }

        public IQuery LeftJoin(string table, Func<Join, Join> callback)
        {
            // The callback works on SqlKata's Join type directly, not on a wrapper. Join
            // conditions are built with SqlKata's own On methods.
            Query.LeftJoin(table, callback);
            return this;
        }

        public IQuery RightJoin(string table, string first, string second)
        {
            Query.RightJoin(table, first, second);
            return this;
        }

        public IQuery CrossJoin(string table)
        {
            Query.CrossJoin(table);
            return this;
        }

        public IQuery As(string alias)
        {
            Query.As(alias);
            return this;
        }

        /// <summary>
        /// This and the methods below compile and run the query at once, using the factory's
        /// connection and compiler. The builder methods above only change the query.
        /// </summary>
        public IEnumerable<object> Get()
        {
            return Query.Get();
        }
        
        public IEnumerable<T> Get<T>()
        {
            return Query.Get<T>();
        }

        public int Update(IReadOnlyDictionary<string, object> values)
        {
            return Query.Update(values);
        }

        public int Update(object data)
        {
            return Query.Update(data);
        }

        public int Insert(IReadOnlyDictionary<string, object> values)
        {
            return Query.Insert(values);
        }

        public object First()
        {
            // First throws when no row matches. FirstOrDefault returns null or default(T) instead.
            return Query.First();
        }

        public T First<T>()
        {
            return Query.First<T>();
        }

        public object FirstOrDefault()
        {
            return Query.FirstOrDefault();
        }

        public T FirstOrDefault<T>()
        {
            return Query.FirstOrDefault<T>();
        }
    }
}
