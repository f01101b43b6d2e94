using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Converters;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.Sql.SqlKata;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.Providers.Settings
{
    /// <inheritdoc />
    public sealed class DialogSettingsProvider : IDialogSettingsProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Used as a LIKE pattern, so '%' restricts rows to table names that start with "GGTAB".
        /// </summary>
        private static readonly string Prefix = "GGTAB%";

        private readonly IQueryFactory _queryFactory;
        private readonly DatabaseConfiguration _databaseConfiguration;
        private readonly IG5SettingsConverter _g5SettingsConverter;
        private readonly G5SettingsConstants _g5SettingsConstants;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="queryFactory">The query factory to execute queries on database.</param>
        /// <param name="databaseConfiguration">The database configuration.</param>
        /// <param name="g5SettingsConverter">The converter to map the database result to a grouped object.</param>
        public DialogSettingsProvider(IQueryFactory queryFactory, DatabaseConfiguration databaseConfiguration, IG5SettingsConverter g5SettingsConverter)
        {
            _queryFactory = queryFactory;
            _databaseConfiguration = databaseConfiguration;
            _g5SettingsConverter = g5SettingsConverter;
            _g5SettingsConstants = new G5SettingsConstants(_databaseConfiguration.Type);
        }

        /// <inheritdoc />
        public G5TableSettings GetSettings(string topic, string table)
        {
            Log.Debug($@"get dialog settings for topic '{topic}', table '{table}', and user '{_databaseConfiguration.User}' from database");

            // Both LIKE conditions on the same column are ANDed, so a name must start with the
            // prefix and end with "topic:table". For topic "A" and table "B" the second pattern is
            // "%A:B". A '%' or '_' inside topic or table also acts as a wildcard.
            var rows = _queryFactory.Query(_g5SettingsConstants.SettingsTable)
                .WhereLike(_g5SettingsConstants.TableNameColumn, Prefix)
                .WhereLike(_g5SettingsConstants.TableNameColumn, $"%{topic}:{table}")
                .Where(_g5SettingsConstants.UserColumn, _databaseConfiguration.User)
                .Get()
                .Cast<IDictionary<string, object>>()
                .ToList();

            // The default rows come after the user rows in the list and are not filtered by user.
            // They are added only when a table is given.
            if (!string.IsNullOrEmpty(table))
            {
                rows.AddRange(
                    _queryFactory.Query(_g5SettingsConstants.SettingsTable)
                        .WhereLike(_g5SettingsConstants.TableNameColumn, _g5SettingsConstants.DefaultOid)
                        .Get()
                        .Cast<IDictionary<string, object>>()
                        .ToList()
                );
            }

            return _g5SettingsConverter.CreateG5TableSettings(rows);
        }

        /// <inheritdoc />
        public G5TableSettings GetSubtableSettings(string topic, string table, string subtable)
        {
            Log.Debug($@"get dialog settings for topic '{topic}', table '{table}', subtable '{subtable}' and user '{_databaseConfiguration.User}' from database");

            // The OR alternatives sit inside one nested Where so that the prefix and user
            // conditions still apply to both. Either the name holds "topic:table" and
            // "subtable<-", or it holds the subtable and the key starts with a lookup mode or
            // lookup attribute.
            var query = _queryFactory.Query(_g5SettingsConstants.SettingsTable)
                .WhereLike(_g5SettingsConstants.TableNameColumn, Prefix)
                .Where(innerQuery => innerQuery
                    .Where(subtableSetting => subtableSetting
                        .WhereLike(_g5SettingsConstants.TableNameColumn, $"%{topic}:{table}%")
                        .WhereLike(_g5SettingsConstants.TableNameColumn, $"%{subtable}<-%")// find table setting of definednode
                    ).OrWhere(tableSetting => tableSetting
                        .WhereLike(_g5SettingsConstants.TableNameColumn, $"%{subtable}%")
                        .Where(conditional => conditional
                            .WhereLike(G5SettingsConstants.GetKeyColumn(_databaseConfiguration.Type), $"{G5SettingsConstants.LookupMode}%")
                            .OrWhereLike(G5SettingsConstants.GetKeyColumn(_databaseConfiguration.Type), $"{G5SettingsConstants.LookupAttribut}%")
                        )
                    )
                )// find specific or generic setting
                .Where(_g5SettingsConstants.UserColumn, _databaseConfiguration.User);

            // Compiled only so the SQL can be logged; the query runs in Get() below.
            query.CompileQueryForLog(_queryFactory);

            var rows = query.Get()
                .Cast<IDictionary<string, object>>()
                .ToList();

            return _g5SettingsConverter.CreateG5TableSettings(rows);
        }
    }
}
