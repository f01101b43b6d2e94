/*
 * Describes where a report's data comes from: a base table, the report's tables, and the joins and
 * where clauses built against a map of table schemas. It also offers per-table prefix lookups and
 * finds a schema by object name.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Query;

namespace Garrolor.CH.GeosProServicesApi.Domain.ReportSources
{
    public interface IReportSources
    {
        string BaseTable { get; }
        string GetTablePrefix(string tableName);
        string GetTopicPrefix(string tableName);
        IList<string> ReportTables { get; }
        IList<Join> GetJoins(IDictionary<string, TableSchema> schemas);
        IList<Where> GetWheres(IDictionary<string, TableSchema> schemas);
        TableSchema GetSchemaForName(IDictionary<string, TableSchema> schemas,
            string objectName);
    }
}
