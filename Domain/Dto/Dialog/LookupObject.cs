/*
 * Pairs a GID with a value string; FieldObject.Lookup holds a list of these.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog
{
    public class LookupObject
    {
        public string GID { get; set; }
        public string ValueString { get; set; }
    }
}
