using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.Utils.Result;

namespace Garrolor.CH.GeosProServicesApi.Domain.Deserializers.InterlisModel {
    /// <summary>
    /// Takes no arguments, so what is loaded depends on how the implementation was set up. Failures
    /// are reported through the Result.
    /// </summary>
    public interface IInterlisModelExportDeserializer
    {
        /// <summary>
        /// Loads the Interlis model export schema into the DataModel object.
        /// </summary>
        /// <returns>
        /// A Result object containing the loaded DataModel or an error message if loading fails.
        /// </returns>
        Result<DataModel> LoadInterlisModelExportSchemaIntoDataModel();
    }
}
