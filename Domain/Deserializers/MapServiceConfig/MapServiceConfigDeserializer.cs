namespace Garrolor.CH.GeosProServicesApi.Domain.Deserializers.MapServiceConfig
{
    using Garrolor.CH.GeosProServicesApi.Domain.Models.Map;
    using Garrolor.CH.Utils.Extensions;
    using Garrolor.CH.Utils.Result;
    using log4net;
    using Newtonsoft.Json;
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    ///     Deserializes a map service configuration from a given file.
    /// </summary>
    public static class MapServiceConfigDeserializer
    {
        /// <summary>
        ///     Deserializes a map service configuration file into a <see cref="MapServiceConfig"/> object.
        /// </summary>
        /// <param name="fileName">The path to the map service configuration file to be deserialized.</param>
        /// <returns>
        ///     A <see cref="Result{T}"/> containing the deserialized <see cref="MapServiceConfig"/> object if successful, 
        ///     or an error message if the deserialization fails. The result will contain the configuration if successful, 
        ///     otherwise it will contain a failure message.
        /// </returns>
        public static Result<MapServiceConfig> DeserializeConfig(string fileName)
        {
            try
            {
                string jsonString = File.ReadAllText(fileName);
                MapServiceConfig deserializedConfig = JsonConvert.DeserializeObject<MapServiceConfig>(jsonString);

                return Result<MapServiceConfig>.FromValue(deserializedConfig);
            }
            catch (JsonException jsonEx)
            {
                // JSON errors arise only after the file was read, so this message names the
                // content rather than the path.
                string message = "Failed to deserialize map service config: " + jsonEx.GetFullMessage();
                Log.Error(message, jsonEx);
                return Result<MapServiceConfig>.FromError(message);
            }
            catch (Exception exc) when (exc is ArgumentException || exc is IOException)
            {
                // Only argument errors (null, empty or malformed path) and IO errors (missing file
                // or directory, read failures) become an error result. Other exceptions, such as
                // access denied, reach the caller.
                string message = "Failed to read map service config file '" + fileName + "': " + exc.GetFullMessage();
                Log.Error(message, exc);
                return Result<MapServiceConfig>.FromError(message);
            }
        }

        /// <summary>
        /// Resolves to this class, because the initializer runs inside its static constructor.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
