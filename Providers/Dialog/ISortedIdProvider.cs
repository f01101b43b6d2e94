/*
 * Declares one call that maps a set of string keys from a table to dynamically typed values keyed
 * by string.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Providers.Dialog
{
    public interface ISortedIdProvider
    {
        IDictionary<string, dynamic> GetSortValuesByIdFromTable(
            string tableName,
            string idColumn,
            string sortColumn,
            ISet<string> ids
        );
    }
}
