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
    public sealed class SubtableSettingsProvider : ISubtableSettingsProvider
    {
        /// <summary>
        /// Logger is keyed to the declaring type, so messages appear under this class's name.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private static readonly string Prefix = "GGEXT";

        private static readonly string KeyValueNodes = "nodes";
        private static readonly string KeyValueButtons = "Buttons";
        private static readonly string KeyValuePressed = "pressed";
        private static readonly string TableNameDelimiter = "->";
        private static readonly string[] SubTableDelimiter = { ":" };

        private readonly IQueryFactory _queryFactory;
        private readonly DatabaseConfiguration _databaseConfiguration;
        private readonly G5SettingsConstants _g5SettingsConstants;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public SubtableSettingsProvider(IQueryFactory queryFactory, DatabaseConfiguration databaseConfiguration)
        {
            _queryFactory = queryFactory;
            _databaseConfiguration = databaseConfiguration;
            // Settings column and table names depend on the database type, so they are resolved
            // once per provider from the configured type.
            _g5SettingsConstants = new G5SettingsConstants(_databaseConfiguration.Type);
        }

        /// <inheritdoc />
        public IList<(string Nodename, bool IsActive)> GetSubtableInfos(string topic, string table)
        {
            var result = new List<(string, bool)>();

            Log.Debug($@"subtables for topic '{topic}', table '{table}', and user '{_databaseConfiguration.User}' from database");

            // Settings table names embed "{topic}:{table}", followed by "->" and a subtable path,
            // e.g. "GGEXT...topic:table->sub:node".
            string tableName = $@"{topic}:{table}";

            // Selects only rows for the configured user whose key is "nodes" and whose table name
            // both starts with the prefix and contains "{topic}:{table}->".
            var rows = _queryFactory.Query(_g5SettingsConstants.SettingsTable)
                .WhereLike(_g5SettingsConstants.TableNameColumn, $@"{Prefix}%")
                .WhereLike(_g5SettingsConstants.TableNameColumn, $@"%{tableName}{TableNameDelimiter}%")
                .Where(G5SettingsConstants.GetKeyColumn(_databaseConfiguration.Type), KeyValueNodes)
                .Where(_g5SettingsConstants.UserColumn, _databaseConfiguration.User)
                .Get()
                .Cast<IDictionary<string, object>>()
                .ToList();

            foreach (var row in rows)
            {
                var fullTableName = row[_g5SettingsConstants.TableNameColumn].ToString();
                // Splits on "->". The left part is the key for the button lookup, and the right
                // part holds the subtable path.
                string[] split = fullTableName.Split(new[] { TableNameDelimiter }, StringSplitOptions.None);

                // Rows without a "->" separator carry no subtable path and are skipped.
                if (split.Length < 2)
                {
                    continue;
                }

                string tableNameKey = split[0];
                // The last two ":"-separated segments are the subtable and the node. "a:b:c" gives
                // subtable "b" and node "c".
                var remainingSplit = split[1].Split(SubTableDelimiter, StringSplitOptions.None).ToList();
                string subTableName = remainingSplit[remainingSplit.Count - 2];
                string nodeName = remainingSplit[remainingSplit.Count - 1];

                // A node is only reported if it appears in the button list stored under the
                // left-hand key.
                if (!GetHasButton(tableNameKey, nodeName))
                {
                    continue;
                }

                bool isChecked = GetIsActive(fullTableName);
                    
                // Reported as "subtable:node", with the pressed state read from the full table
                // name.
                result.Add((subTableName + SubTableDelimiter[0] + nodeName, isChecked));
            }

            return result;
        }

        /// <summary>
        /// All "Buttons*" values for the key are joined with no separator before splitting. A list
        /// stored across several rows is therefore read as one string, in the order the query
        /// returns the rows.
        /// </summary>
        private bool GetHasButton(string key, string nodeName)
        {
            var result = _queryFactory.Query(_g5SettingsConstants.SettingsTable)
                .Where(_g5SettingsConstants.TableNameColumn, key)
                .WhereLike(G5SettingsConstants.GetKeyColumn(_databaseConfiguration.Type), $@"{KeyValueButtons}%")
                .Where(_g5SettingsConstants.UserColumn, _databaseConfiguration.User)
                .Get()
                .Cast<IDictionary<string, object>>()
                .ToList()
                .Select(row => row[_g5SettingsConstants.ValueColumn].ToString())
                .ToList();

            // No button rows means no node can have a button.
            if (result.Any() == false)
            {
                return false;
            }

            string[] split = string.Join(string.Empty, result)
                .Split(G5SettingsConstants.StringDelimiter, StringSplitOptions.None);

            return split.Contains(nodeName);
        }

        /// <summary>
        /// Reads the "pressed" value for the exact table name. Only the first row counts, and no
        /// row means inactive.
        /// </summary>
        private bool GetIsActive(string tableNameValue)
        {
            string result = _queryFactory.Query(_g5SettingsConstants.SettingsTable)
                .Where(_g5SettingsConstants.TableNameColumn, tableNameValue)
                .Where(G5SettingsConstants.GetKeyColumn(_databaseConfiguration.Type), KeyValuePressed)
                .Where(_g5SettingsConstants.UserColumn, _databaseConfiguration.User)
                .Get()
                .Cast<IDictionary<string, object>>()
                .ToList()
                .Select(row => row[_g5SettingsConstants.ValueColumn].ToString())
                .FirstOrDefault();

            if (result == null)
            {
                return false;
            }

            string[] split = result.Split(SubTableDelimiter, StringSplitOptions.None);

            // Only the last ":"-separated segment decides, trimmed and compared
            // case-insensitively. "x:True " yields true.
            return split.Last().Trim().Equals("true", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
