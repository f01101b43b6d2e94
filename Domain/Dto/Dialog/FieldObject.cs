/*
 * Describes one field: its table, database and label names, a runtime Type and a separate type
 * name string, its current value, read-only and required flags, optional EGeometry and EPoint
 * settings, a nullable sort index and a precision.
 */
using System;
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog
{
    public class FieldObject
    {
        public string TableName { get; set; }
        public string DbName { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public Type Type { get; set; }
        public string InterlisType { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// EnumList and Lookup start empty and cannot be replaced, only filled.
        /// </summary>
        public List<EnumObject> EnumList { get; } = new List<EnumObject>();
        public List<LookupObject> Lookup { get; } = new List<LookupObject>();
        public bool IsReadOnly { get; set; }
        public bool IsRequired { get; set; }
        public EGeometry EGeometry { get; set; }
        public EPoint EPoint { get; set; }
        public int? SortIndex { get; set; }
        public int Precision { get; set; }
    }
}
