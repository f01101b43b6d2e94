/*
 * Declares read-only queries over a named table that return string values either as sets, where
 * duplicates collapse, or, for the two calls taking a list, as dictionaries keyed by string.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Providers.Dialog
{
    public interface IIdProvider
    {
        ISet<string> GetColumn(string tableName, string column);

        ISet<string> GetColumnAWhereColumnBEqualsValue(
            string tableName,
            string columnA,
            string columnB,
            string value
        );

        ISet<string> GetColumnFilteredByIdsIfAny(
            string tableName,
            string column,
            string idColumn,
            ISet<string> ids
        );

        /// <summary>
        /// Dictionary values are typed as object, so callers must cast each value they read.
        /// </summary>
        IDictionary<string, object> GetColumnByIdFilteredByValue(
            string tableName,
            string idColumn,
            string column,
            List<string> values
        );

        IDictionary<string, object> GetColumnByIdFilteredById(
            string tableName,
            string column,
            string idColumn,
            List<string> ids
        );
    }
}
