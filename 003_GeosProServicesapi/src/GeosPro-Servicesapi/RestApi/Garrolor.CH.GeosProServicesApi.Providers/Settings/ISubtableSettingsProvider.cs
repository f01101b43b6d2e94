using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Providers.Settings
{
    public interface ISubtableSettingsProvider
    {
        IList<(string, bool)> GetSubtableInfos(string topic, string table);
    }
}
