/*
 * Holds a Nummer, an Adresse object and the Anteile as text.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Flaechenverzeichnis
{
    public class Eigentuemer
    {
        public string Nummer { get; set; }

        public Adresse Adresse { get; set; }

        public string Anteile { get; set; }
    }
}
