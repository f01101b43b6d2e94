/*
 * Declares how one record becomes a view object for a dialog. The signatures suggest this order:
 * CreateLookupObjects builds the lookup entries for each Lookup, CreateFieldGroup combines them
 * with the schema, record and per-relation column suffixes into a FieldGroup, and CreateViewObject
 * wraps that group under an id.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Query;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.Services;
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters {
    public interface IViewObjectConverter
    {   //Einstiegspunkt für die Konvertierung einer Schicht in ein entsprechendes ViewObjekt für den Dialog.
        ViewObject CreateViewObject(string id, FieldGroup fieldGroup);

        FieldGroup CreateFieldGroup(TableSchema schema,
            IDictionary<GrivisGraphEdge, Dictionary<ColumnSchema, int>> columnSuffixesByRelation,
            string id,
            IDictionary<string, object> record, 
            IDictionary<string, IEnumerable<LookupObject>> lookupRecords, bool includeParentGroups);

        /// <summary>
        /// Turns the rows of one lookup, together with its Lookup definition, into LookupObject
        /// entries of the kind CreateFieldGroup takes in its string-keyed lookupRecords map.
        /// </summary>
        IEnumerable<LookupObject> CreateLookupObjects(IEnumerable<IDictionary<string, object>> lookupRecord,
            Lookup lookup);
    }
}
