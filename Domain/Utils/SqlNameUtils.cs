/*
 * Builds the table and column aliases used when joining along graph edges, cutting each alias to
 * 63 characters. A table alias combines the last underscore part of the target table's name with,
 * when the edge has a foreign key, the last part of the key column's table name and the key
 * column's name. This gives two joins to the same table through different keys different aliases.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garrolor.CH.GeosProServicesApi.Domain.Utils
{
    public static class SqlNameUtils
    {
        // See https://stackoverflow.com/a/2726910.
        private static readonly int AliasLengthLimit = 63;

        public static string GetAliasedTableName(GrivisGraphEdge edge)
        {
            var tableAlias = GetTableAlias(edge.Target, edge.ForeignKey);
            return GetAliasedTableName(edge.Target.Table, tableAlias);
        }

        /// <summary>
        /// Table ab_cd_Parcel reached through key column Owner of table ab_Person gives
        /// ParcelPersonOwner. With no foreign key the null parts add nothing, and the alias is
        /// Parcel.
        /// </summary>
        public static string GetTableAlias(GrivisGraphNode node, ForeignKey foreignKey = null)
        {
            string prefix = TableNameUtilsCommon.DeconstructTableName(node.Table.TableName);

            var keyColumn = foreignKey?.KeyColumn;
            string suffix = TableNameUtilsCommon.DeconstructTableName(keyColumn?.TableName);
            return TruncateToMaxAliasLength(prefix + suffix + keyColumn?.Name);
        }

        public static IList<string> GetQualifiedColumnNamesForColumns(IEnumerable<ColumnSchema> columns, GrivisGraphEdge edge)
        {
            return columns
                .Select(column => GetQualifiedColumnName(column, edge, true))
                .ToList();
        }

        public static string GetQualifiedColumnName(ColumnSchema column, GrivisGraphEdge edge, bool aliased = false)
        {
            return GetQualifiedColumnName(GetTableAlias(edge.Target, edge.ForeignKey), column.Name, aliased);
        }

        public static string GetQualifiedColumnName(string tableName, string columnName, bool aliased = false)
        {
            string columnAlias = GetColumnAlias(tableName, columnName);
            // With aliased set, "Parcel" and "Area" give "Parcel.Area AS ParcelArea"; without it,
            // just "Parcel.Area".
            return $"{tableName}.{columnName}" + (aliased ? $" AS {columnAlias}" : string.Empty);
        }

        public static string GetColumnAlias(ColumnSchema column, GrivisGraphEdge edge)
        {
            return GetColumnAlias(GetTableAlias(edge.Target, edge.ForeignKey), column.Name);
        }

        public static string GetColumnAlias(string tableAlias, string columnName)
        {
            return TruncateToMaxAliasLength(tableAlias + columnName);
        }

        public static string Escape(string qualifiedColumn)
        {
            // Expects exactly one dot: "t.c" becomes "[t].[c]", text after a second dot is
            // dropped, and a name without a dot throws IndexOutOfRangeException.
            string[] parts = qualifiedColumn.Split('.');
            return $"[{parts[0]}].[{parts[1]}]";
        }

        private static string GetAliasedTableName(TableSchema table, string tableAlias)
        {
            return $"{table.TableName} AS {tableAlias}";
        }

        private static string TruncateToMaxAliasLength(string alias)
        {
            return alias.Substring(0, Math.Min(alias.Length, AliasLengthLimit));
        }
    }
}
