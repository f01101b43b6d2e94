/*
 * Holds file and product version strings and a license state as a validity flag plus a status
 * text.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Product
{
    public class ProductInfo
    {
        public string FileVersion { get; set; }
        public string ProductVersion { get; set; }
        public bool LicenseValid { get; set; }
        public string LicenseStatus { get; set; }
    }
}
