/*
 * Declares a disposable walk over GrivisGraphNode items that also reports the current depth and
 * can skip ahead.
 */
using System;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services {
    public interface IGrivisHierarchyIterator : IDisposable
    {
        bool HasNext();
        GrivisGraphNode NextNode();
        int Level();
        void Skip();
    }
}
