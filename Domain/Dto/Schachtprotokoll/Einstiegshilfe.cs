/*
 * Holds two strings, Bezeichnung and Art; ReportSchachtprotokoll keeps a list of these.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Schachtprotokoll
{
    public class Einstiegshilfe
    {
        public string Bezeichnung { get; set; }
        public string Art { get; set; }
    }
}
