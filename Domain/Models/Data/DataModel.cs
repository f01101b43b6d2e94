/*
 * Bundles a model's ModelInfo with its table schemata and two TableInfo indexes, one keyed by
 * table name and one by Interlis name. The dictionaries are stored as passed, so later changes by
 * their creator show through.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Data
{
    public class DataModel
    {
        public DataModel(
            ModelInfo interlisModel,
            IDictionary<string, TableSchema> schemata, IDictionary<string, TableInfo> infosByTableName,
            IDictionary<string, TableInfo> infosByInterlis)
        {
            InterlisModel = interlisModel;
            Schemata = schemata;
            InfosByTableName = infosByTableName;
            InfosByInterlis = infosByInterlis;
        }

        public ModelInfo InterlisModel { get; }
        public IDictionary<string, TableSchema> Schemata { get; }
        public IDictionary<string, TableInfo> InfosByTableName { get; }
        public IDictionary<string, TableInfo> InfosByInterlis { get; }
    }
}
