/*
 * Pairs an integer value with a name; FieldObject.EnumList holds a list of these.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog
{
    public class EnumObject
    {
        public int Value { get; set; }
        public string Name { get; set; }
    }
}
