/*
 * Declares creation of an ISortedIdProvider from a database alias string.
 */
using Garrolor.CH.GeosProServicesApi.Providers.Dialog;

namespace Garrolor.CH.GeosProServicesApi.Providers.Factories.Dialog
{
    public interface ISortedIdProviderFactory
    {
        ISortedIdProvider CreateProvider(string databaseAlias);
    }
}
