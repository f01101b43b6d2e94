/*
 * Gives every column of every table reached in a breadth-first walk of the relation graph a
 * numeric suffix, stored under each edge that leads into that table. Name counters are kept per
 * depth level and shared by all tables on that level. So a column name that occurs in several
 * tables on one level, or in one table reached by several edges, gets a distinct suffix each time.
 * The lookup code uses this map to build field names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services
{
    public static class ColumnSuffixesService
    {
        public static IDictionary<GrivisGraphEdge, Dictionary<ColumnSchema, int>> GetColumnSuffixesInRelationalHierarchy(GrivisGraphNode grivisHierarchyRoot)
        {
            if (grivisHierarchyRoot == null)
            {
                throw new ArgumentNullException(nameof(grivisHierarchyRoot));
            }

            IDictionary<GrivisGraphEdge, Dictionary<ColumnSchema, int>> suffixes = new Dictionary<GrivisGraphEdge, Dictionary<ColumnSchema, int>>();
            // For each level: how many times each column name has already received a suffix on
            // that level.
            IDictionary<int, Dictionary<string, int>> attributeCountsByLevel = new Dictionary<int, Dictionary<string, int>>();

            using (GrivisHierarchyIterator grivisHierarchyIterator = new GrivisHierarchyIterator(grivisHierarchyRoot))
            {
                while (grivisHierarchyIterator.HasNext())
                {
                    GrivisGraphNode currentNode = grivisHierarchyIterator.NextNode();
                    int level = grivisHierarchyIterator.Level();

                    if (!attributeCountsByLevel.ContainsKey(level))
                    {
                        attributeCountsByLevel[level] = new Dictionary<string, int>();
                    }

                    // Suffixes are recomputed for every incoming edge. Because the counters keep
                    // advancing, a table reached by two edges gets two different suffix sets.
                    foreach (var incomingEdge in currentNode.IncomingEdges)
                    {
                        var suffixForCurrentTable = ComputeSuffixesForTable(currentNode.Table, level, attributeCountsByLevel[level]);
                        suffixes.Add(incomingEdge, suffixForCurrentTable);
                    }
                }
            }

            return suffixes;
        }

        private static Dictionary<ColumnSchema, int> ComputeSuffixesForTable(TableSchema currentSchema, int level, IDictionary<string, int> attributeCounts)
        {
            return currentSchema.ColumnList.Select(column => ComputeSuffixForColumn(column, level, attributeCounts))
                .ToDictionary(tuple => tuple.Item1, tuple => tuple.Item2);
        }

        private static (ColumnSchema, int) ComputeSuffixForColumn(ColumnSchema column, int level, IDictionary<string, int> attributeCounts)
        {
            var attributeIndex = GetAttributeIndex(column, attributeCounts);
            var suffix = ComputeAttributeSuffix(level, attributeIndex);

            return (column, suffix);
        }

        private static int GetAttributeIndex(ColumnSchema column, IDictionary<string, int> attributeCounts)
        {
            if (!attributeCounts.ContainsKey(column.Name))
            {
                attributeCounts[column.Name] = 0;
            }

            // Returns the count before incrementing it: 0 for the first column of that name on the
            // level, then 1, 2 and so on.
            return attributeCounts[column.Name]++;
        }

        private static int ComputeAttributeSuffix(int level, int attributeIndex)
        {
            // Worked: on level 2 the first column named ID gets 2, and the second gets 2*10+1 =
            // 21. On the root level 0 the first column gets 0, the next of the same name gets 1.
            return attributeIndex == 0 ? level : level * 10 + attributeIndex;
        }
    }
}
