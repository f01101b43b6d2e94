/*
 * Declares creation of an IBoundingBoxProvider from a database alias string.
 */
using Garrolor.CH.GeosProServicesApi.Providers.Map;

namespace Garrolor.CH.GeosProServicesApi.Providers.Factories.Map
{
    public interface IBoundingBoxProviderFactory
    {
        IBoundingBoxProvider CreateProvider(string databaseAlias);
    }
}
