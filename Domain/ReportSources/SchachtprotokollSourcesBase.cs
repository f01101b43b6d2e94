/*
 * Supplies table and topic prefixes for Schachtprotokoll report sources by passing both requests
 * to a SchachtprotokollUtils built from the table prefix and database type. It also keeps
 * database-specific constants and the INTERLIS model version, which subclasses use to choose their
 * tables and joins. These values are fixed in the constructor, so every ConstructTableName call on
 * an instance uses the same prefix rules.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.GeosPro.InterlisModel;

namespace Garrolor.CH.GeosProServicesApi.Domain.ReportSources
{
    public abstract class SchachtprotokollSourcesBase : ReportSourcesBase
    {
        protected SchachtprotokollSourcesBase(string tablePrefix, DatabaseType databaseType, InterlisModelVersion modelVersion)
        {
            SchachtprotokollUtils = new SchachtprotokollUtils(tablePrefix, databaseType);
            SchachtprotokollConstants = new SchachtprotokollConstants(databaseType);
            ModelVersion = modelVersion;
        }

        /// <summary>
        /// Private, so subclasses reach the prefix logic only through the GetTablePrefix and
        /// GetTopicPrefix overrides, which ConstructTableName calls.
        /// </summary>
        private SchachtprotokollUtils SchachtprotokollUtils { get; }

        protected SchachtprotokollConstants SchachtprotokollConstants { get; }
        
        protected InterlisModelVersion ModelVersion { get; }

        public override string GetTablePrefix(string tableName)
        {
            return SchachtprotokollUtils.GetTablePrefix(tableName);
        }

        public override string GetTopicPrefix(string tableName)
        {
            return SchachtprotokollUtils.GetTopicPrefix(tableName);
        }
    }
}
