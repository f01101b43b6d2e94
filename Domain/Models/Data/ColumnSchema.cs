/*
 * Describes one column of a table schema: its type name, flags, numeric range, precision, optional
 * enum values and optional geometry or point settings, with EnumValue as a name and integer pair
 * of an enumeration.
 */
using System.Collections.Generic;
using System.Linq;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Data
{
    public class ColumnSchema
    {
        public ColumnSchema(
            string tableName,
            string name,
            int number,
            string type,
            bool isReadonly,
            bool isRequired,
            bool isPrimaryKey,
            bool isForeignKey,
            double min,
            double max,
            int precision,
            IList<EnumValue> enumValues,
            EGeometry eGeometry = null,
            EPoint ePoint = null)
        {
            TableName = tableName;
            Name = name;
            Number = number;
            Type = type;
            IsReadonly = isReadonly;
            IsRequired = isRequired;
            IsPrimaryKey = isPrimaryKey;
            IsForeignKey = isForeignKey;
            Min = min;
            Max = max;
            Precision = precision;

            // IsEnum is fixed here from the list: an empty list gives false, and a null list makes
            // Any throw ArgumentNullException, so pass an empty list for non-enum columns. Later
            // changes to the list do not update IsEnum.
            IsEnum = enumValues.Any();
            EnumValues = enumValues;
            EGeometry = eGeometry;
            EPoint = ePoint;
        }

        public string TableName { get; }
        public string Name { get; }
        public int Number { get; }
        public string Type { get; }
        /// <summary>
        /// TypeOid is the only property settable after construction; the constructor leaves it
        /// null.
        /// </summary>
        public string TypeOid { get; set; }
        public bool IsReadonly { get; }
        public bool IsRequired { get; }
        public bool IsPrimaryKey { get; }
        public bool IsForeignKey { get; }
        public double Min { get; }
        public double Max { get; }
        public int Precision { get; }
        public bool IsEnum { get; }
        public IList<EnumValue> EnumValues { get; }
        public EGeometry EGeometry { get; }
        public EPoint EPoint { get; }
    }

    public class EnumValue
    {
        public EnumValue(string name, int value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public int Value { get; }
    }
}
