/*
 * Holds Bezeichnung, Material and Profiltyp as text plus nullable Kote, LichteHoehe and
 * HoehenBreitenVerhaeltnis doubles; ReportSchachtprotokoll lists these.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Schachtprotokoll
{
    public class EinAuslauf
    {
        public string Bezeichnung { get; set; }
        public double? Kote { get; set; }
        public string Material { get; set; }
        public double? LichteHoehe { get; set; }
        public double? HoehenBreitenVerhaeltnis { get; set; }
        public string Profiltyp { get; set; }
    }
}
