/*
 * Checks that ePoint field values, given as point text, hold two readable coordinates that lie
 * within the X and Y bounds carried on the field's EPoint settings. The table schema is fetched
 * only as a gate: a failed lookup returns its message as the sole result, and on success the
 * schema itself is not used. eGeometry fields pass the filter but are skipped, as are empty values
 * and ePoint fields without EPoint settings. Being breaking, any finding ends the run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Providers;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Common;
using Garrolor.CH.Utils.Result;

namespace Garrolor.CH.GeosProServicesApi.Validation.Validators.Spatial
{
    public class EPointValidator : BreakingValidator
    {
        private readonly IDataModelProvider _provider;

        public EPointValidator(IDataModelProvider provider)
        {
            _provider = provider;
        }

        protected override IList<ValidationResult> Validate(FieldGroup fieldGroup, string friendlyTableName)
        {
            Result<TableSchema> schemaResult = _provider.GetSchema(fieldGroup.TableName);
            
            if (schemaResult.Success) return ValidateEPoint(fieldGroup, friendlyTableName);
            else return new List<ValidationResult>
            {
                new ValidationResult(schemaResult.ToPrettyString())
            };
        }


        private static IList<ValidationResult> ValidateEPoint(FieldGroup fieldGroup, string friendlyTableName)
        {
            var validationResults = new List<ValidationResult>();
            var relevantFields =
                FieldObjectsToValidate(fieldGroup.FieldObjects)
                    .Where(fieldObject => fieldObject.InterlisType == "ePoint" ||
                                          fieldObject.InterlisType == "eGeometry");

            foreach (var fieldObject in relevantFields)
            {
                // Non-string values become null here and are skipped in the same way as empty
                // text.
                var value = fieldObject.Value as string;

                if (string.IsNullOrEmpty(value)) continue;
                
                if (fieldObject.InterlisType != "ePoint") continue;
                if (fieldObject.EPoint is null) continue;

                // Strips the keywords and parentheses, then splits on single spaces. Example:
                // "point z (10.5 20 3)" becomes "10.5 20 3", giving x 10.5 and y 20, and any third
                // value is ignored. Two spaces in a row yield an empty slice, which then fails to
                // parse.
                var slices = value
                    .ToUpper()
                    .Replace("POINT", string.Empty)
                    .Replace("Z", string.Empty)
                    .Replace("(", string.Empty)
                    .Replace(")", string.Empty)
                    .Trim()
                    .Split(' ');
                 
                // Unreadable coordinates give one EPointConstraint result and skip the range
                // checks for this field.
                if (slices.Length < 2 ||
                    !double.TryParse(slices[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var xVerified) ||
                    !double.TryParse(slices[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var yVerified))
                {
                    validationResults.Add(new ValidationResult(
                                    ValidationError.EPointConstraint,
                                    fieldObject,
                                    friendlyTableName,
                                    new List<object> {"Point invalid coordinates", value}
                                    ));
                    continue;
                }

                // Bounds are inclusive, and X and Y are checked separately, so one point can yield
                // two results.
                if (xVerified < fieldObject.EPoint.Xmin || xVerified > fieldObject.EPoint.Xmax)
                {
                    validationResults.Add(new ValidationResult(
                        ValidationError.EPointConstraint,
                        fieldObject,
                        friendlyTableName,
                        new List<object> {"X coordinate is out of range", value}
                    ));
                }

                if (yVerified < fieldObject.EPoint.Ymin || yVerified > fieldObject.EPoint.Ymax)
                {
                    validationResults.Add(new ValidationResult(
                        ValidationError.EPointConstraint,
                        fieldObject,
                        friendlyTableName,
                        new List<object> {"Y coordinate is out of range", value}
                    ));
                }
            }
            return validationResults;
        }
    }
}
