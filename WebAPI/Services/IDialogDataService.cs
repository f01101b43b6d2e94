/*
 * Builds view object groups for dialogs from a database configuration, a table schema, table
 * settings and request arguments. One method gives the group for inserting a row. The other two
 * give sorted and filtered groups, for a dialog or for a subtable, from a given set of ids.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services
{
	public interface IDialogDataService
	{
		ViewObjectGroup GetInsertViewObjectGroupForDialog(DatabaseConfiguration databaseConfiguration, TableSchema schema, G5TableSettings tableSettings, DialogRequestArguments args);

		ViewObjectGroup GetSortedAndFilteredViewObjectGroupForDialog(DatabaseConfiguration databaseConfiguration, TableSchema schema, G5TableSettings tableSettings, DialogRequestArguments args, ISet<string> ids);

		ViewObjectGroup GetSortedAndFilteredViewObjectGroupForSubtable(DatabaseConfiguration databaseConfiguration, TableSchema schema, G5TableSettings tableSettings, DialogRequestArguments args, ISet<string> ids);
	}
}
