/*
 * Groups FieldObject entries under an Id and GID, tied to one table and its id column. A group can
 * reference other groups as parents, so groups can form a hierarchy.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog
{
    public class FieldGroup
    {
        public FieldGroup(string id, string gid, string idColumn, string tableName,
            IList<FieldObject> fieldObjects, IList<FieldGroup> parentGroups)
        {
            Id = id;
            GID = gid;
            IdColumn = idColumn;
            TableName = tableName;
            // Null collections become empty lists, so FieldObjects and ParentGroups are never null
            // after construction; the lists themselves can still be changed.
            FieldObjects = fieldObjects ?? new List<FieldObject>();
            ParentGroups = parentGroups ?? new List<FieldGroup>();
        }

        public string Id { get; set; }
        public string GID { get; set; }
        public string IdColumn { get; }
        public string TableName { get; }
        public IList<FieldObject> FieldObjects { get; }
        public IList<FieldGroup> ParentGroups { get; }
    }
}
