/*
 * Holds the names used to read settings rows from the G5_Settings table: static delimiters,
 * setting keys and attribute names, plus instance properties for the table and its columns. Each
 * instance property passes its raw name through TableNameUtils.MakeDatabaseConform on every read,
 * so an instance should be built with the DatabaseType it will query. The key column is the
 * exception: it comes from the static GetKeyColumn, which picks the name by the type passed in.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Constants {
    public class G5SettingsConstants : ConstantsBase {

        public G5SettingsConstants(DatabaseType databaseType) : base(databaseType) {
        }

        public static char TableNameDelimiter { get; } = ':';
        public static char SettingsKeyDelimiter { get; } = '-';
        /// <summary>
        /// Kept as a string array because the string.Split overloads that take string delimiters
        /// expect an array.
        /// </summary>
        public static string[] StringDelimiter { get; } = new string[] { "##" };
        public static string Visible { get; } = "Visible";
        public static string Label { get; } = "Label";

        public static string Gemeinde { get; } = "Gemeinde";
        public static string Buero1 { get; } = "Buero1";
        public static string Buero2 { get; } = "Buero2";
        public static string Buero3 { get; } = "Buero3";
        public static string Buero4 { get; } = "Buero4";

        public static string ColumnIndex { get; } = "GPS-ColNum";
        public static string LookupMode { get; } = "LookupMode";
        public static string LookupAttribut { get; } = "LookupAttribut";

        public string SettingsTable {
            get {
                return TableNameUtils.MakeDatabaseConform("G5_Settings");
            }
        }
        public string TableNameColumn {
            get {
                return TableNameUtils.MakeDatabaseConform("TableName");
            }
        }

        /// <summary>
        /// Returns the key column name without MakeDatabaseConform: SqlServer and SqLite give
        /// "Key_0", Oracle gives "key", and any other DatabaseType falls back to "Key_0".
        /// </summary>
        public static string GetKeyColumn(DatabaseType type) {
            switch (type) {
                case DatabaseType.SqlServer:
                case DatabaseType.SqLite:
                    return KeyZeroColumn;
                case DatabaseType.Oracle:
                    return KeyColumn;
                default:
                    return KeyZeroColumn;
            }
        }

        private static readonly string KeyZeroColumn = "Key_0"; //used by SQL Server and SQLite
        private static readonly string KeyColumn = "key"; //used by Oracle
        
        public string ValueColumn {
            get {
                return TableNameUtils.MakeDatabaseConform("ValueX");
            }
        }
        public string IdColumn {
            get {
                return TableNameUtils.MakeDatabaseConform("ID");
            }
        }
        public string UserColumn {
            get {
                return TableNameUtils.MakeDatabaseConform("SBenutzer");
            }
        }
        public string DefaultOid {
            get {
                return TableNameUtils.MakeDatabaseConform("DEFAULT_OID");
            }
        }
    }
}
