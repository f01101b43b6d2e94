/*
 * Holds drawing settings: fill and stroke colors, stroke width and dash pattern, separate fill,
 * stroke and radius values for circles, and an icon source, scale and rotation, the rotation kept
 * as a string. TableName and IsDefault link a style to a table or mark it as the default.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Map
{
    public class VectorStyle
    {
        public string TableName { get; set; }
        public bool IsDefault { get; set; }
        public string FillColor { get; set; }
        public string StrokeColor { get; set; }
        public double StrokeWidth { get; set; }
        public string StrokeLineDash { get; set; }
        public string CircleFillColor { get; set; }
        public string CircleStrokeColor { get; set; }
        public double CircleStrokeWidth { get; set; }
        public double CircleRadius { get; set; }
        public string IconSrc { get; set; }
        public double IconScale { get; set; }
        public string IconRotation { get; set; }
    }
}
