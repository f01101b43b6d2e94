/*
 * Holds a geometry's integer dimension, plus its topology and line type as text.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog
{
    public class EGeometry
    {
        public int Dim { get; set; }
        public string Topo { get; set; }
        public string LineType { get; set; }
    }
}
