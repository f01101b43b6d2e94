/*
 * Declares which columns belong visibly to a graph edge, returned as a set so each column appears
 * only once.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services {
    public interface IVisibleColumnsService {
        ISet<ColumnSchema> GetVisibleColumns(GrivisGraphEdge edge);
    }
}
