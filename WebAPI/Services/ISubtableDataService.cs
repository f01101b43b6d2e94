/*
 * Returns the subtables for one row, given by table name and gid, as a Result that can carry an
 * error instead.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.Result;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services
{
    public interface ISubtableDataService
    {
        Result<IList<Subtable>> GetSubtableDialogData(DatabaseConfiguration databaseConfiguration, string tableName, string gid);
    }
}
