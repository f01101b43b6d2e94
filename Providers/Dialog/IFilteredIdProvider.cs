/*
 * Declares the contract for finding ids of table rows whose visible columns, enum values or lookup
 * texts match a filter, optionally limited to given ids.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;

namespace Garrolor.CH.GeosProServicesApi.Providers.Dialog
{
    public interface IFilteredIdProvider
    {
        ISet<string> GetFilteredIdsFromTable(
            string tableName,
            string idColumn,
            ISet<ColumnSchema> visibleColumns,
            string filterText,
            ISet<string> selectedIds, 
            IDictionary<string, IEnumerable<LookupObject>> lookups);
    }
}
