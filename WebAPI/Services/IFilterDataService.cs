/*
 * Takes the selected ids and returns a set filtered by the request's filter text. It draws on the
 * table schema, a hierarchy root node, the visible columns service and lookup lists keyed by
 * string.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Services;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services
{
	public interface IFilterDataService
	{
		ISet<string> FilterValuesByFilterText(DatabaseConfiguration databaseConfiguration, TableSchema schema, GrivisGraphNode grivisHierarchyRoot, DialogRequestArguments args, ISet<string> selectedIds, IVisibleColumnsService visibleColumnsService, Dictionary<string, IEnumerable<LookupObject>> lookups);
	}
}
