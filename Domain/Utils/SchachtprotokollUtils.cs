/*
 * Supplies the table and topic prefixes used for Schachtprotokoll tables. Each method starts from
 * a default: the constructor's prefix for tables, a constant for topics. It switches to
 * organisation-specific constants when the table name equals the Organisation constant. The chosen
 * prefix is then passed through the database-specific MakeDatabaseConform.
 */
using System;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Utils.Factories;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Utils
{
    public class SchachtprotokollUtils
    {
        private string TablePrefix { get; }
        private ITableNameUtils TableNameUtils { get; }
        private SchachtprotokollConstants SchachtprotokollConstants { get; }

        public SchachtprotokollUtils(string tablePrefix, DatabaseType databaseType)
        {
            TablePrefix = tablePrefix;
            TableNameUtils = new TableNameUtilsFactory().CreateTableNameUtils(databaseType);
            SchachtprotokollConstants = new SchachtprotokollConstants(databaseType);
        }

        public string GetTablePrefix(string tableName)
        {
            var referenceTablePrefix = TablePrefix;
            // The comparison ignores case and culture, so any casing of the organisation table
            // name selects its own prefix; every other name keeps the default.
            if (string.Equals(tableName, SchachtprotokollConstants.Organisation, StringComparison.InvariantCultureIgnoreCase))
            {
                referenceTablePrefix = SchachtprotokollConstants.OrganisationTablePrefix;
            }
            return TableNameUtils.MakeDatabaseConform(referenceTablePrefix);
        }

        public string GetTopicPrefix(string tableName)
        {
            var topicPrefix = SchachtprotokollConstants.TopicPrefix;
            if (string.Equals(tableName, SchachtprotokollConstants.Organisation, StringComparison.InvariantCultureIgnoreCase))
            {
                topicPrefix = SchachtprotokollConstants.OrganisationTopicPrefix;
            }
            return TableNameUtils.MakeDatabaseConform(topicPrefix);
        }
    }
}
