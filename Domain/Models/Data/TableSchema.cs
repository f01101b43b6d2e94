/*
 * Describes a table by name with its columns and foreign keys, each held in a case-insensitive
 * dictionary keyed by column name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Data
{
    public class TableSchema
    {
        public TableSchema(string tableName, IList<ColumnSchema> columns, IList<ForeignKey> foreignKeys)
        {
            TableName = tableName;
            // Two columns or foreign keys whose names differ only in case make ToDictionary throw
            // ArgumentException. ColumnList and ForeignKeyList build a new list on each read.
            Columns = columns.ToDictionary(col => col.Name, StringComparer.InvariantCultureIgnoreCase);
            ForeignKeys = foreignKeys.ToDictionary(fk => fk.KeyColumn.Name, StringComparer.InvariantCultureIgnoreCase);
        }

        public InterlisVersion InterlisVersion { get; set; }
        public string TableName { get; }

        // subentity/oid 
        public ColumnSchema PrimaryKey => ColumnList.SingleOrDefault(col => col.IsPrimaryKey);

        // normal columns (attributes) or references (relations)
        public IDictionary<string, ColumnSchema> Columns { get; }

        public IList<ColumnSchema> ColumnList => Columns.Values.ToList();

        // foreign keys
        public IDictionary<string, ForeignKey> ForeignKeys { get; }

        public IList<ForeignKey> ForeignKeyList => ForeignKeys.Values.ToList();
    }
}
