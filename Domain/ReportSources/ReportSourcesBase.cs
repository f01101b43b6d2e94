/*
 * Resolves a logical object name to its physical table name by asking the subclass for a table
 * prefix and a topic prefix and combining them in TableNameUtilsCommon.ConstructTableName.
 * GetSchemaForName then uses that constructed name as the key into a schema dictionary.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;

namespace Garrolor.CH.GeosProServicesApi.Domain.ReportSources
{
    public abstract class ReportSourcesBase
    {
        public abstract string GetTablePrefix(string tableName);
        public abstract string GetTopicPrefix(string tableName);

        public TableSchema GetSchemaForName(IDictionary<string, TableSchema> schemas, string objectName)
        {
            var constructedTableName = ConstructTableName(objectName);
            // The lookup uses the constructed name, not objectName, so the dictionary must be
            // keyed by prefixed names; a missing key makes the indexer throw KeyNotFoundException.
            return schemas[constructedTableName];
        }
        
        protected string ConstructTableName(string tableName)
        {
            var tablePrefix = GetTablePrefix(tableName);
            var topicPrefix = GetTopicPrefix(tableName);
            
            return TableNameUtilsCommon.ConstructTableName(tableName, tablePrefix, topicPrefix);
        }
    }
}
