
/*
 * Declares GetProvider, which returns an IDataModelProvider for a database alias string.
 */
namespace Garrolor.CH.GeosProServicesApi.Providers.Factories
{
    public interface IDataModelProviderFactory
    {
        IDataModelProvider GetProvider(string databaseAlias);
    }
}
