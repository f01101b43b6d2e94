/*
 * Holds a Bezeichnung, a Lage given as a Punkt, and a nullable Sohlenkote double.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Schachtprotokoll
{
    public class Abwasserknoten
    {
        public string Bezeichnung { get; set; }

        public Punkt Lage { get; set; }

        public double? Sohlenkote { get; set; }
    }
}
