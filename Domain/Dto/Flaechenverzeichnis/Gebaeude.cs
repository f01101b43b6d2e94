/*
 * Holds a Nummer and an Adresse, plus an EGID integer and a Flaeche double that are null when not
 * set.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Flaechenverzeichnis
{
    public class Gebaeude
    {
        public string Nummer { get; set; }

        public int? EGID { get; set; }

        public Adresse Adresse { get; set; }

        public double? Flaeche { get; set; }
    }
}
