/*
 * Runs a bounding box statement built elsewhere on one database and returns the bounding box
 * column of its first row as text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.Utils.Sql.SqlKata;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.Providers.Map
{
    public sealed class BoundingBoxProvider : IBoundingBoxProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IQueryFactory _queryFactory;

        public BoundingBoxProvider(IQueryFactory queryFactory)
        {
            _queryFactory = queryFactory;
        }

        /// <summary>
        /// Runs the bounding box statement (see GeometryUnionSqlService) and returns its bounding box column.
        /// </summary>
        public string GetBoundingBox(string queryString)
        {
            // The whole statement is logged at debug level before it runs.
            Log.Debug($"get bounding box with statement '{queryString}'");
            // First throws when the statement returns no rows; a null bounding box value comes
            // back as null.
            var record = (IDictionary<string, object>)_queryFactory.Select(queryString).First();
            return record[BoundingBoxConstants.BoundingBoxAttribute]?.ToString();
        }
    }
}
