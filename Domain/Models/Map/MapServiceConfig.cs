/*
 * Serializable map configuration holding background definitions and vector styles, both starting
 * as empty lists so callers can add without null checks.
 */
using System;
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Map;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Map
{
    [Serializable]
    public class MapServiceConfig
    {
        public List<MapBackground> Backgrounds { get; set; } = new List<MapBackground>();

        public List<VectorStyle> Styles { get; set; } = new List<VectorStyle>();
    }
}
