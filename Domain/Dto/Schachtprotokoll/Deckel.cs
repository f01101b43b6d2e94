/*
 * Holds Bezeichnung, Deckelform and Material as text, a Durchmesser integer and a Kote double,
 * both nullable.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Schachtprotokoll
{
    public class Deckel
    {
        public string Bezeichnung { get; set; }
        public string Deckelform { get; set; }
        public int? Durchmesser { get; set; }
        public string Material { get; set; }
        public double? Kote { get; set; }
    }
}
