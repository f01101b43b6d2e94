/*
 * Gives each derived constants class a protected ITableNameUtils, picked by TableNameUtilsFactory
 * for the given DatabaseType, which derived properties use to adapt names for that database.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.GeosProServicesApi.Domain.Utils.Factories;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Constants
{
    public class ConstantsBase
    {
        protected ITableNameUtils TableNameUtils { get; }

        protected ConstantsBase(DatabaseType databaseType)
        {
            var tableNameUtilsFactory = new TableNameUtilsFactory();
            TableNameUtils = tableNameUtilsFactory.CreateTableNameUtils(databaseType);
        }
    
    }
}
