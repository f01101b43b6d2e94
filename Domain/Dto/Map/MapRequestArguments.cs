/*
 * Holds the parameters of a map request: database alias, table, ids, id and geometry columns, a
 * background alias, size, border width and a format string.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Map
{
    public class MapRequestArguments
    {
        public string DatabaseAlias { get; set; }
        public string TableName { get; set; }
        public string Ids { get; set; }

        public string IdColumn { get; set; }
        public string GeomColumn { get; set; }
        public string BackgroundAlias { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        /// <summary>
        /// Nullable, so a request may omit the scale; Height and Width are plain ints and default
        /// to 0.
        /// </summary>
        public int? Scale { get; set; }

        public double BorderWidth { get; set; }
        public string Format { get; set; }
    }
}
