/*
 * Bundles a list of geometry strings, a bounding box as one string, a VectorStyle and an integer
 * height and width.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Map
{
    public class MapConfig
    {
        public IList<string> Geometry { get; set; }

        public string BoundingBox { get; set; }

        public VectorStyle Style { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }
    }
}
