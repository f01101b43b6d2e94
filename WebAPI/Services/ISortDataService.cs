/*
 * Takes a set of selected ids and returns them as an ordered list, sorted by the request's sort
 * column with help from the schema and visible columns service.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Services;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services
{
    public interface ISortDataService
    {
        IList<string> SortValuesBySortColumn(DatabaseConfiguration databaseConfiguration, TableSchema schema, DialogRequestArguments args, ISet<string> selectedIds, IVisibleColumnsService visibleColumnsService);
    }
}
