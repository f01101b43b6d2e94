/*
 * Pairs a key column with the tables it can point to, indexed by table name.
 */
using System.Collections.Generic;
using System.Linq;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Data
{
    public class ForeignKey
    {
        public ForeignKey(IList<TableSchema> foreignTables, ColumnSchema keyColumn)
        {
            KeyColumn = keyColumn;
            // Duplicate table names make ToDictionary throw ArgumentException; ForeignTables below
            // builds a new list on every read.
            ForeignTablesByName = foreignTables.ToDictionary(ft => ft.TableName);
        }

        public ColumnSchema KeyColumn { get; }

        public IDictionary<string, TableSchema> ForeignTablesByName { get; } // could be polymorphic

        public IList<TableSchema> ForeignTables => ForeignTablesByName.Values.ToList();
    }
}
