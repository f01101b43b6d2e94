using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.Sql.SqlKata;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.Providers.Settings
{
    /// <inheritdoc />
    public sealed class PermissionSettingsProvider : IPermissionSettingsProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly string Prefix = "GGTABTREE%";
        private static readonly string EnableUpdate = "EnableUpdate";
        private static readonly string EnableInsert = "EnableInsert";
        private static readonly string EnableDelete = "EnableDelete";

        private readonly IQueryFactory _queryFactory;
        private readonly DatabaseConfiguration _databaseConfiguration;
        private readonly G5SettingsConstants _g5SettingsConstants;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="queryFactory">The query factory to execute queries on database.</param>
        /// <param name="databaseConfiguration">The database configuration.</param>
        public PermissionSettingsProvider(IQueryFactory queryFactory, DatabaseConfiguration databaseConfiguration)
        {
            _queryFactory = queryFactory;
            _databaseConfiguration = databaseConfiguration;
            _g5SettingsConstants = new G5SettingsConstants(_databaseConfiguration.Type);
        }

        /// <inheritdoc />
        public bool GetIsUpdateEnabled(string topic, string table)
        {
            return CheckPermission(topic, table, EnableUpdate);
        }

        /// <inheritdoc />
        public bool GetIsInsertEnabled(string topic, string table)
        {
            return CheckPermission(topic, table, EnableInsert);
        }

        /// <inheritdoc />
        public bool GetIsDeleteEnabled(string topic, string table)
        {
            return CheckPermission(topic, table, EnableDelete);
        }

        private bool CheckPermission(string topic, string table, string permission)
        {
            Log.Debug($@"get permission {permission} for topic '{topic}', table '{table}', and user '{_databaseConfiguration.User}' from database");

            string tableName = $@"{topic}:{table}";

            bool result = _queryFactory.Query(_g5SettingsConstants.SettingsTable)
                .WhereLike(_g5SettingsConstants.TableNameColumn, Prefix)
                .WhereLike(_g5SettingsConstants.TableNameColumn, $@"%{tableName}")
                .Where(_g5SettingsConstants.UserColumn, _databaseConfiguration.User)
                .Where(G5SettingsConstants.GetKeyColumn(_databaseConfiguration.Type), permission)
                .Get()
                .Cast<IDictionary<string, object>>()
                .ToList()
                .Select(row => row[_g5SettingsConstants.ValueColumn]?.ToString())
                .All(IsNotFalse);

            Log.Debug($"permission {permission} for topic '{topic}', table '{table}', and user '{_databaseConfiguration.User}' {(result ? "granted" : "denied")}");

            return result;
        }

        private static bool IsNotFalse(string value)
        {
            return string.IsNullOrEmpty(value) || !value.Equals("false", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
