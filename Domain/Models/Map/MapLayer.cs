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
            var obj = JObject.Load(reader);

            // All MapLayers have type
            if (obj["Type"] == null) throw new System.Exception();
            var t = (MapLayerType)obj["Type"].Value<int>();

            switch (t)
            {
                case MapLayerType.Wms:
                    return JsonConvert.DeserializeObject<MapLayerWms>(obj.ToString(), SpecifiedSubclassConversion);
            }

            throw new System.Exception();
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotSupportedException();
        }
    }
}
