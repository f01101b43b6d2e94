/*
 * Declares one call that turns a Lookup into rows of dynamically typed values keyed by string.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;

namespace Garrolor.CH.GeosProServicesApi.Providers.Dialog
{
    public interface ILookupDataProvider
    {
        IEnumerable<IDictionary<string, dynamic>> GetLookupData(Lookup lookup);
    }
}
