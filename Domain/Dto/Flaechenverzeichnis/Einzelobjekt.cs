/*
 * Holds three text properties, Nummer, Name and Art; listed in
 * ReportFlaechenverzeichnis.Einzelobjekte.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Flaechenverzeichnis
{
    public class Einzelobjekt
    {
        public string Nummer { get; set; }

        public string Name { get; set; }

        public string Art { get; set; }
    }
}
