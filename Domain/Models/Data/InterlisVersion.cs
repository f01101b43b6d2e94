/*
 * Interlis versions as numbers. Because Unknown has the value 0, it is the default for an unset
 * field.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Data {
    public enum InterlisVersion {
        Unknown = 0,
        Interlis1 = 1,
        Interlis2 = 2
    }
}
