/*
 * Declares how a view object converter is obtained for one database type, one table's G5 settings
 * and the service that reports visible columns.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.Services;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters.Factories {
    public interface IViewObjectConverterFactory {
        IViewObjectConverter CreateViewObjectConverter(DatabaseType databaseType,
            G5TableSettings tableSettings,
            IVisibleColumnsService visibleColumnsService);
    }
}
