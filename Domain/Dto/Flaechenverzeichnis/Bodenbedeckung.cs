/*
 * Holds Art, Nummer and Objektname as text, and a Flaeche double that may be null.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Flaechenverzeichnis
{
    public class Bodenbedeckung
    {
        public string Art { get; set; }

        public string Nummer { get; set; }

        public double? Flaeche { get; set; }

        public string Objektname { get; set; }
    }
}
