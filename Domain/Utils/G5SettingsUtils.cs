/*
 * String helpers for splitting setting keys and values, plus checks that read visibility, lookup
 * mode and lookup attribute lists from single settings. Each check first confirms that the
 * setting's name, obtained through G5SettingsConverter, matches the expected constant, so passing
 * the wrong setting yields false or an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Converters;
using System;

namespace Garrolor.CH.GeosProServicesApi.Domain.Utils
{
    public static class G5SettingsUtils
    {
        public static string GetSubstringBeforeLastOccurrenceOfDelimiter(string someString, char delimiter)
        {
            return GetSubstringByLastOccurrenceOfDelimiter(someString, delimiter, true);
        }

        public static string GetSubstringAfterLastOccurrenceOfDelimiter(string someString, char delimiter)
        {
            return GetSubstringByLastOccurrenceOfDelimiter(someString, delimiter, false);
        }

        /// <summary>
        /// Splits at the last delimiter only. With '.', "a.b.c" gives "a.b" before and "c" after,
        /// and "a." gives an empty string after. Null, empty or delimiter-free input comes back
        /// unchanged.
        /// </summary>
        private static string GetSubstringByLastOccurrenceOfDelimiter(string someString, char delimiter, bool returnStart)
        {
            if (!string.IsNullOrEmpty(someString) && someString.Contains(delimiter))
            {
                var index = someString.LastIndexOf(delimiter);
                if (index != -1)
                {
                    return returnStart ? someString.Substring(0, index) : someString.Substring(index + 1, someString.Length - index - 1);
                }
            }
            return someString;
        }

        /// <summary>
        /// Splits on every delimiter and returns the piece at index part, so "a|b|c" with part 1
        /// gives "b". A part past the last piece throws IndexOutOfRangeException, and input without
        /// the delimiter is returned whole whatever part is.
        /// </summary>
        public static string GetPartOfStringByDelimiter(this string someString, char delimiter, int part)
        {
            if (!string.IsNullOrEmpty(someString) && someString.Contains(delimiter))
            {
                return someString.Split(delimiter)[part];
            }
            return someString;
        }

        public static string GetFieldName(this string name, int suffix)
        {
            // Only positive suffixes are appended: ("Name", 2) gives "Name_2", while 0 or a
            // negative suffix returns the name unchanged.
            return suffix > 0 ? $"{name}_{suffix}" : name;
        }

        public static bool FieldIsVisible(G5Setting visibleSetting)
        {
            // The value test ignores case, so "true" and "True" both count as visible; the name
            // comparison does not ignore case.
            return visibleSetting?.Value != null 
                && G5SettingsConverter.GetSettingsName(visibleSetting).Equals(G5SettingsConstants.Visible, StringComparison.InvariantCulture) 
                && visibleSetting.Value.Equals(bool.TrueString, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool FieldIsLookup(G5Setting lookupModeSetting)
        {
            return lookupModeSetting?.Value != null 
                && G5SettingsConverter.GetSettingsName(lookupModeSetting).Equals(G5SettingsConstants.LookupMode, StringComparison.InvariantCulture) 
                && lookupModeSetting.Value.Equals("1", StringComparison.InvariantCultureIgnoreCase);
        }

        public static IList<string> GetLookupAttributeNames(G5Setting lookupAttributSetting)
        {
            if (lookupAttributSetting?.Value != null && G5SettingsConverter.GetSettingsName(lookupAttributSetting).Equals(G5SettingsConstants.LookupAttribut, StringComparison.InvariantCulture))
            {
                // The first piece of the split value is always dropped and empty pieces are
                // removed, so only the names after it remain.
                return lookupAttributSetting.Value.Split(G5SettingsConstants.StringDelimiter, StringSplitOptions.None).Skip(1).Where(value => !string.IsNullOrEmpty(value)).ToList();
            }

            return new List<string>();
        }
    }
}
