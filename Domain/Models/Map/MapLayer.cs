/*
 * Deserializes polymorphic map layers: MapLayerConverter reads the numeric Type field of the JSON
 * object and picks the concrete subclass, and BaseSpecifiedConcreteClassConverter keeps that inner
 * deserialization from coming back to the converter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Map
{
    [JsonConverter(typeof(MapLayerConverter))]
    public abstract class MapLayer
    {
        protected MapLayer() { }

        public MapLayerType Type { get; set; }
    }

    public class BaseSpecifiedConcreteClassConverter : DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(System.Type objectType)
        {
            if (typeof(MapLayer).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                return null; // pretend MapLayerConverter is not specified (thus avoiding a stack overflow)
            return base.ResolveContractConverter(objectType);
        }
    }

    public class MapLayerConverter : JsonConverter
    {
        private static readonly JsonSerializerSettings SpecifiedSubclassConversion = new JsonSerializerSettings
        {
            ContractResolver = new BaseSpecifiedConcreteClassConverter()
        };

        public override bool CanConvert(System.Type objectType)
        {
            return (objectType == typeof(MapLayer));
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var jsonObject = JObject.Load(reader);

            // All MapLayers have type
            if (jsonObject["Type"] == null) throw new System.Exception();
            var layerType = (MapLayerType)jsonObject["Type"].Value<int>();

            // Only Wms is handled; any other value falls through to the throw below.
            switch (layerType)
            {
                case MapLayerType.Wms:
                    // Turns the object back into text and reads it with the resolver settings, so
                    // the default contract fills the MapLayerWms.
                    return JsonConvert.DeserializeObject<MapLayerWms>(jsonObject.ToString(), SpecifiedSubclassConversion);
            }

            throw new System.Exception();
        }

        /// <summary>
        /// With CanWrite false, Json.NET serializes layers with its default handling and never
        /// calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotSupportedException();
        }
    }
}
