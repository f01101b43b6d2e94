/*
 * Kinds of map layer. Wms is the only member, so its value and the default are both 0.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Map {
    public enum MapLayerType { Wms }
}
