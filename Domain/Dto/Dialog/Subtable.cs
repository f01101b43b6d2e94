/*
 * Holds the entries of ViewObject.SubTables: a name, open and list flags, its own ViewObjects
 * list, which starts empty, a table name, and a foreign key column with a key value.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog
{
    public class Subtable
    {
        public string Name { get; set; }
        public bool IsOpen { get; set; }
        public bool IsList { get; set; }
        public List<ViewObject> ViewObjects { get; } = new List<ViewObject>();
        public string TableName { get; set; }
        public string ForeignKeyColumn { get; set; }
        public string ForeignKey { get; set; }
    }
}
