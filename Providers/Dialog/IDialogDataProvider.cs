/*
 * Declares reading one record's dialog data for a table schema and id, optionally with
 * referenced-table joins and a hierarchy root, and saving a view object by update or insert.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Services;

namespace Garrolor.CH.GeosProServicesApi.Providers.Dialog
{
    public interface IDialogDataProvider
    {
        IDictionary<string, object> GetDialogData(TableSchema schema, string id, string idColumn,
            IVisibleColumnsService visibleColumnsService, bool includeReferencedTableJoins,
            GrivisGraphNode grivisHierarchyRoot);

        void UpdateViewObject(ViewObject viewObject);
        void InsertViewObject(ViewObject viewObject);
    }
}
