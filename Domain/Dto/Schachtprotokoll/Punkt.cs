/*
 * Holds a point as X and Y doubles; Abwasserknoten uses it for Lage.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Schachtprotokoll
{
    public class Punkt
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
