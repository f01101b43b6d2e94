using Garrolor.CH.GeosProServicesApi.Domain.Models.Logs;
using Garrolor.CH.Utils.Sql.SqlKata;
using SqlKata;

namespace Garrolor.CH.GeosProServicesApi.Domain.Utils
{
    public static class LoggingUtils
    {
        public static SqlResult CompileQueryForLog(IQuery query, IQueryFactory queryFactory)
        {
            return query.IsMock ? null : queryFactory.Compiler.Compile(query.Query);
        }
    }
}
