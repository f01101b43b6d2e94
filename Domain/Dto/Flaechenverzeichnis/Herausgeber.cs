/*
 * Holds four numbered Buero strings and a Gemeinde; ReportFlaechenverzeichnis carries one as its
 * Herausgeber.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Flaechenverzeichnis
{
    public class Herausgeber
    {
        public string Buero1 { get; set; }

        public string Buero2 { get; set; }

        public string Buero3 { get; set; }

        public string Buero4 { get; set; }

        public string Gemeinde { get; set; }
    }
}
