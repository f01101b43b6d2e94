/*
 * Mutable holder for a reference table and field and a lookup table with its attributes; every
 * property starts null.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Data
{
    public class Lookup
    {
        public TableSchema RefTable { get; set; }
        public string RefFieldName { get; set; }
        public TableSchema LookupTable { get; set; }
        public List<string> LookupAttributes { get; set; }
    }
}
