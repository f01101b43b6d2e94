/*
 * Declares creation of an IGeometryProvider from a DatabaseConfiguration object, unlike the
 * sibling factories, which take an alias string.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.GeosProServicesApi.Providers.Map;

namespace Garrolor.CH.GeosProServicesApi.Providers.Factories.Map
{
    public interface IGeometryProviderFactory
    {
        IGeometryProvider CreateProvider(DatabaseConfiguration databaseConfiguration);
    }
}
