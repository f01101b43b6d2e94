/*
 * Builds a map from column number, as a decimal string, to its sort position, using the table
 * settings Sequence0, Sequence1 and so on. Each value is a dash-separated list of hex column
 * numbers. Positions continue across keys, so the entries of one key come after all counted
 * entries of the keys before it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services
{
    public static class ColumnSortOrderService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private static readonly string SortSequenceKey = "Sequence";

        public static IDictionary<string, int> GetSortIndexLookup(G5TableSettings settings)
        {
            // settingIndex is post-incremented each time a key name is built, so Sequence0 is
            // checked first. The loop stops at the first gap: if Sequence0 and Sequence2 exist
            // without Sequence1, only Sequence0 is read.
            int settingIndex = 0;
            int baseSortIndex = 0;
            string sortSequenceI = $"{SortSequenceKey}{settingIndex++}";

            Dictionary<string, int> sortIndexLookup = new Dictionary<string, int>();

            while (settings.Settings.ContainsKey(sortSequenceI))
            {
                string geosProSortSequenceI = settings.Settings[sortSequenceI];

                if (!string.IsNullOrEmpty(geosProSortSequenceI))
                {
                    // Example: Sequence0 "A-1F" gives columns "10" and "31" at positions 0 and 1,
                    // and Sequence1 "3" then gets position 2. A repeated column keeps its first
                    // position and is only logged, but it still counts toward baseSortIndex.
                    // ToList makes the lambda run, which is what fills the lookup.
                    List<(string columnNumber, int attributeIndex)> indexedColumnNumbers = Parse(geosProSortSequenceI).Select((columnNumber, index) =>
                    {
                        var attributeIndex = baseSortIndex + index;
                        if (!sortIndexLookup.ContainsKey(columnNumber))
                        {
                            sortIndexLookup.Add(columnNumber, attributeIndex);
                        }
                        else
                        {
                            Log.Warn($"duplicate sort index for column {columnNumber} (decimal)");
                        }

                        return (columnNumber, attributeIndex);
                    }).ToList();

                    baseSortIndex += indexedColumnNumbers.Count;
                }

                sortSequenceI = $"{SortSequenceKey}{settingIndex++}";
            }

            return sortIndexLookup;
        }

        private static List<string> Parse(string sortSetting)
        {
            // Empty pieces from leading, trailing or doubled dashes are dropped. Any other piece
            // that is not hex aborts the whole lookup.
            return sortSetting.Split(new[] { '-' })
                .Where(hex => !string.IsNullOrEmpty(hex))
                .Select(hex =>
                {
                    if (!int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int column))
                    {
                        throw new InvalidOperationException($"setting {SortSequenceKey} contained non-hex number: {hex}");
                    }

                    return column.ToString(CultureInfo.InvariantCulture);
                }).ToList();
        }
    }
}
