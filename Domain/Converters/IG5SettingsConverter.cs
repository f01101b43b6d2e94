/*
 * Declares the step that turns raw query rows, each a string-keyed dictionary of values, into
 * G5TableSettings.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters {
    public interface IG5SettingsConverter {
        G5TableSettings CreateG5TableSettings(IList<IDictionary<string, object>> result);
    }
}
