/*
 * Declares one call that maps a query string to a bounding box returned as a string.
 */
namespace Garrolor.CH.GeosProServicesApi.Providers.Map
{
    public interface IBoundingBoxProvider
    {
        string GetBoundingBox(string queryString);
    }
}
