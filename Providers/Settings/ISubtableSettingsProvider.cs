/*
 * Declares one call that lists, for a topic and table, node names each paired with an active flag.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Providers.Settings
{
    public interface ISubtableSettingsProvider
    {
        IList<(string Nodename, bool IsActive)> GetSubtableInfos(string topic, string table);
    }
}
