/*
 * Holds two strings, Art and Bemerkung; ReportFlaechenverzeichnis keeps a list of these.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Flaechenverzeichnis
{
    public class Anmerkung
    {
        public string Art { get; set; }
        public string Bemerkung { get; set; }
    }
}
