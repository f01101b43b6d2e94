/*
 * ViewObject ties an id, topic and name to one FieldGroup and a list of Subtable entries, which
 * can hold further ViewObjects, so views can nest. ViewObjectGroup adds its own list of member
 * views and a TotalLength integer.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog
{
    public class ViewObject
    {
        public string Id { get; set; }
        public string Topic { get; set; }
        public string Name { get; set; }
        public FieldGroup FieldGroup { get; set; }
        public List<Subtable> SubTables { get; } = new List<Subtable>();
    }

    public class ViewObjectGroup : ViewObject
    {
        public int TotalLength { get; set; }

        public List<ViewObject> ViewObjects { get; } = new List<ViewObject>();
    }
}
