/*
 * Holds a range as minimum and maximum X and Y values, all doubles.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog
{
    public class EPoint
    {
        public double Xmin { get; set; }
        public double Xmax { get; set; }
        public double Ymin { get; set; }
        public double Ymax { get; set; }
    }
}
