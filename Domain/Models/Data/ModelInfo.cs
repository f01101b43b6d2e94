/*
 * Holds a model name and the InterlisModelVersion that InterlisModelInterpreter.GetVersion derives
 * from it, computed once at construction.
 */
using Garrolor.CH.Utils.GeosPro.InterlisModel;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Data
{
    public class ModelInfo
    {
        public ModelInfo(string name)
        {
            Name = name;
            Version = InterlisModelInterpreter.GetVersion(name);
        }

        public string Name { get; }
        public InterlisModelVersion Version { get; }
    }
}
