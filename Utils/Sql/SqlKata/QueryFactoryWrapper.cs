/*
 * Adapts a SqlKata QueryFactory to IQueryFactory. Each query it hands out wraps a new SqlKata
 * query bound to the same factory. The compiler, connection, timeout and logger set here therefore
 * apply when those queries run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Garrolor.CH.Utils.Sql.SqlKata;
using SqlKata;
using SqlKata.Compilers;
using SqlKata.Execution;

namespace Garrolor.CH.Utils.Sql.SqlKata
{
    /// <summary>
    /// Wrapper for SqlKatas query and execution IQueryFactor.cs
    /// </summary>
    public class QueryFactoryWrapper : IQueryFactory
    {
        private readonly QueryFactory _queryFactory;

        public QueryFactoryWrapper(QueryFactory queryFactory)
        {
            _queryFactory = queryFactory;
        }
        
        public IQuery Query()
        {
            return new QueryWrapper(_queryFactory.Query());
        }

        public IQuery Query(string tableName)
        {
            return new QueryWrapper(_queryFactory.Query(tableName));
        }

        public IQuery FromQuery(IQuery query)
        {
            // Only the inner SqlKata query of the argument is used. Any IQuery whose Query
            // property returns a SqlKata Query can be passed.
            return new QueryWrapper(_queryFactory.FromQuery(query.Query));
        }

        public int Statement(string sql, object param = null)
        {
            // The third argument of SqlKata's Statement is the transaction. Passing null runs the
            // statement outside any explicit transaction.
            return _queryFactory.Statement(sql, param, null);
        }

        public IEnumerable<object> Select(string sql, object param = null)
        {
            return _queryFactory.Select(sql, param);
        }

        public Compiler Compiler => _queryFactory.Compiler;
        
        public int QueryTimeout
        {
            get => _queryFactory.QueryTimeout;
            set => _queryFactory.QueryTimeout = value;
        }
        
        public IDbConnection Connection
        {
            get => _queryFactory.Connection;
        }
        
        public Action<SqlResult> Logger
        {
            get => _queryFactory.Logger;
            set => _queryFactory.Logger = value;
        }
    }
}
