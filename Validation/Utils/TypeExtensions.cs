/*
 * Adds reflection helpers on Type: a numeric test that sees through Nullable wrappers, and a
 * castability test that accepts assignable types or a public static conversion operator returning
 * the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garrolor.CH.GeosProServicesApi.Validation.Utils
{
    public static class TypeExtensions
    {
        private static readonly HashSet<Type> NumericTypes = new HashSet<Type>
        {
            typeof(int),  typeof(double),  typeof(decimal),
            typeof(long), typeof(short),   typeof(sbyte),
            typeof(byte), typeof(ulong),   typeof(ushort),
            typeof(uint), typeof(float)
        };

        public static bool IsNumeric(this Type type)
        {
            // GetUnderlyingType gives null for non-nullable types, so both int and int? match.
            return type != null && NumericTypes.Contains(Nullable.GetUnderlyingType(type) ?? type);
        }

        public static bool IsCastableTo(this Type from, Type to)
        {
            if (from == null || to == null)
            {
                return false;
            }

            if (to.IsAssignableFrom(from))
            {
                return true;
            }

            // Only operators declared on the source type are searched, matched by operator name
            // and return type.
            return from.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                .Any(m => m.ReturnType == to && (m.Name == "op_Implicit" || m.Name == "op_Explicit"));
        }
    }
}
