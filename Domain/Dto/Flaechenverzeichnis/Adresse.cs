/*
 * Holds an address as six string properties, each null until assigned; Eigentuemer and Gebaeude
 * each carry one.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Flaechenverzeichnis
{
    public class Adresse
    {
        public string Anschrift { get; set; }

        public string Strasse { get; set; }

        public string HausNr { get; set; }

        public string Abteilung { get; set; }

        public string Postleitzahl { get; set; }

        public string Ort { get; set; }
    }
}
