/*
 * Declares how the Lookup definitions are collected for a given Grivis hierarchy root node.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services {
    public interface ILookupService {
        IList<Lookup> GetLookups(GrivisGraphNode grivisHierarchyRoot);
    }
}
