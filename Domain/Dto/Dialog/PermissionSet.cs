/*
 * Flags that allow update, insert, delete and geometry digitizing; each defaults to false.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog
{
    public class PermissionSet
    {
        public bool Update { get; set; }
        public bool Insert { get; set; }
        public bool Delete { get; set; }
        public bool DigitizeGeometry { get; set; }
    }
}
