/*
 * Describes one validation failure. It is built either for a field, with an error kind, table name
 * and optional expected values, or from a plain message. All properties are get-only, so a result
 * cannot change once built.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;

namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation
{
    public class ValidationResult
    {
        public ValidationResult(ValidationError error, FieldObject fieldObject, string friendlyTableName,
            IList<object> expected = null)
        {
            Error = error;
            FieldObject = fieldObject;
            FriendlyTableName = friendlyTableName;
            Expected = expected;
            // For field results Message is empty, not null.
            Message = string.Empty;
        }

        /// <summary>
        /// In the message-only form, Error is Internal and the field, table name and expected
        /// values are null, so readers must check them for null.
        /// </summary>
        public ValidationResult(string message)
        {
            Error = ValidationError.Internal;
            FieldObject = null;
            FriendlyTableName = null;
            Expected = null;
            Message = message;
        }


        public ValidationError Error { get; }
        public FieldObject FieldObject { get; }
        public string FriendlyTableName { get; }
        public IList<object> Expected { get; }
        public string Message { get; }
    }
}
