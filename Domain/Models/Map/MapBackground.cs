/*
 * A named map background made of layers; Layers starts as an empty list.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Map
{
    public class MapBackground
    {
        public string Alias { get; set; }
        public List<MapLayer> Layers { get; set; } = new List<MapLayer>();
    }
}
