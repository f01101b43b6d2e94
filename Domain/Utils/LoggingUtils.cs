/*
 * Compiles a SqlKata query to its SQL result for logging; mock queries are never compiled and give
 * null.
 */
using Garrolor.CH.Utils.Sql.SqlKata;
using SqlKata;

namespace Garrolor.CH.GeosProServicesApi.Domain.Utils
{
    public static class LoggingUtils
    {
        public static SqlResult CompileQueryForLog(this IQuery query, IQueryFactory queryFactory)
        {
            return query.IsMock ? null : queryFactory.Compiler.Compile(query.Query);
        }
    }
}
