/*
 * Immutable record linking a database table name to its Interlis name and topic id, the value type
 * of DataModel's two TableInfo indexes.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Data
{
    public class TableInfo
    {
        public TableInfo(string tableName, string interlisName, string topicId)
        {
            TableName = tableName;
            InterlisName = interlisName;
            TopicId = topicId;
        }

        public string TableName { get; }
        public string InterlisName { get; }
        public string TopicId { get; }
    }
}
