/*
 * A WMS map layer with URL, layer list and credentials; the constructor sets Type to Wms, the
 * value MapLayerConverter switches on.
 */
using System;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Map
{
    public class MapLayerWms : MapLayer
    {
        public MapLayerWms()
        {
            Type = MapLayerType.Wms;
        }

        public Uri Url { get; set; }
        public string Layers { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
