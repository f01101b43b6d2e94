using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Converters;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.Sql.SqlKata;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.Providers.Settings
{
    /// <inheritdoc />
    public sealed class ReportSettingsProvider : IReportSettingsProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IQueryFactory _queryFactory;
        private readonly DatabaseConfiguration _databaseConfiguration;
        private readonly IG5SettingsConverter _g5SettingsConverter;
        private readonly G5SettingsConstants _g5SettingsConstants;
        private readonly FlaechenverzeichnisConstants _flaechenverzeichnisConstants;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="queryFactory">The query factory to execute queries on database.</param>
        /// <param name="databaseConfiguration">The database configuration.</param>
        /// <param name="g5SettingsConverter">The converter to map the database result to a grouped object.</param>
        public ReportSettingsProvider(IQueryFactory queryFactory, DatabaseConfiguration databaseConfiguration, IG5SettingsConverter g5SettingsConverter)
        {
            _queryFactory = queryFactory;
            _databaseConfiguration = databaseConfiguration;
            _g5SettingsConverter = g5SettingsConverter;
            _g5SettingsConstants = new G5SettingsConstants(_databaseConfiguration.Type);
            // Built from the database type, like the G5 constants, so table and column names match
            // the configured database.
            _flaechenverzeichnisConstants = new FlaechenverzeichnisConstants(_databaseConfiguration.Type);
        }

        /// <inheritdoc />
        public G5TableSettings GetSettings()
        {
            Log.Debug($@"get report settings for table '{_flaechenverzeichnisConstants.FlVerzeichnis}', and user '{_databaseConfiguration.User}' from database");

            // Unlike the dialog queries, these are exact matches. Only the five listed keys for
            // this user and the FlVerzeichnis table are returned. Keys with no row are simply
            // absent, and the converter may receive an empty list.
            var rows = _queryFactory.Query(_g5SettingsConstants.SettingsTable)
                .WhereIn(G5SettingsConstants.GetKeyColumn(_databaseConfiguration.Type), new[] { G5SettingsConstants.Gemeinde, G5SettingsConstants.Buero1, G5SettingsConstants.Buero2, G5SettingsConstants.Buero3, G5SettingsConstants.Buero4 })
                .Where(_g5SettingsConstants.UserColumn, _databaseConfiguration.User)
                .Where(_g5SettingsConstants.TableNameColumn, _flaechenverzeichnisConstants.FlVerzeichnis)
                .Get()
                .Cast<IDictionary<string, object>>()
                .ToList();

            return _g5SettingsConverter.CreateG5TableSettings(rows);
        }
    }
}
