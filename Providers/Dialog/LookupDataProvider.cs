using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.Sql.SqlKata;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.Providers.Dialog
{
    /// <summary>
    /// Reads the rows of a lookup table, narrowed to the configured attributes plus the GID column
    /// when attributes are given.
    /// </summary>
    public class LookupDataProvider : ILookupDataProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        private readonly IQueryFactory _queryFactory;
        private readonly GeosProConstants _geosProConstants;

        public LookupDataProvider(IQueryFactory queryFactory, DatabaseType databaseType)
        {
            _queryFactory = queryFactory;
            // The GID column name comes from constants built for the configured database type.
            _geosProConstants = new GeosProConstants(databaseType);
        }

        /// <summary>
        /// Gets all lookup data as IEnumerable.
        /// </summary>
        /// <param name="lookup">The lookup table description.</param>
        /// <returns>The lookup data as IEnumerable.</returns>
        public IEnumerable<IDictionary<string, object>> GetLookupData(Lookup lookup)
        {
            CheckArguments(lookup);
            return BuildAndExecuteQuery(lookup);
        }

        private static void CheckArguments(Lookup lookup)
        {
            // Checks run in this order so each property is read only after its owner was found
            // non-null.
            if (lookup == null)
                throw new ArgumentNullException(nameof(lookup));

            if (lookup.LookupTable == null)
                throw new ArgumentException("lookup table property must not be null", nameof(lookup));

            if (string.IsNullOrEmpty(lookup.LookupTable.TableName))
                throw new ArgumentException("table name property must not be null or empty",
                    nameof(lookup));
        }

        private IEnumerable<IDictionary<string, object>> BuildAndExecuteQuery(Lookup lookup)
        {
            // get the table name
            var tableName = lookup.LookupTable.TableName;

            // Null attributes are logged as an empty list instead of failing.
            Log.Debug(
                $"get lookup data from table '{tableName}' for attributes '{string.Join(", ", lookup.LookupAttributes ?? Enumerable.Empty<string>())}'");

            // if xtf_id is not in the lookup config add it to be able to find the correct
            // record in the lookup later
            string[] requiredColumns = [_geosProConstants.GIDColumn];

            IQuery query = _queryFactory.Query(tableName);
            // With no attributes configured, no Select is added, so the query is not narrowed to
            // specific columns.
            if (lookup.LookupAttributes != null && lookup.LookupAttributes.Any())
            {
                // Union drops duplicates, so a GID column already listed among the attributes is
                // selected only once.
                foreach (string name in lookup.LookupAttributes.Union(requiredColumns))
                {
                    query.Select(name);
                }
            }
            query.CompileQueryForLog(_queryFactory);
            // The cast is deferred; rows are converted only when the caller enumerates the result.
            return query.Get().Cast<IDictionary<string, object>>();
        }
    }
}
