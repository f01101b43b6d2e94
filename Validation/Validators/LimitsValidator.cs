/*
 * Checks numeric field values against the min and max stored for their column in the table schema
 * from IDataModelProvider, and reports a Limits result with both bounds when a value falls
 * outside. The schema is looked up once per field group, and if that lookup fails, its message
 * becomes the group's only result. It is a continuing validator, so limit errors do not stop later
 * validators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Providers;
using Garrolor.CH.GeosProServicesApi.Validation.Utils;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Common;
using Garrolor.CH.Utils.Result;

namespace Garrolor.CH.GeosProServicesApi.Validation.Validators
{
    public class LimitsValidator : ContinuingValidator
    {
        private readonly IDataModelProvider _provider;

        public LimitsValidator(IDataModelProvider provider)
        {
            _provider = provider;
        }

        protected override IList<ValidationResult> Validate(FieldGroup fieldGroup, string friendlyTableName)
        {
            var schemaResult = _provider.GetSchema(fieldGroup.TableName);
            if (schemaResult.Success) return ValidateLimits(fieldGroup, schemaResult.Value, friendlyTableName);
            else return new List<ValidationResult>
            {
                new ValidationResult(schemaResult.ToPrettyString())
            };

        }

        private static IList<ValidationResult> ValidateLimits(FieldGroup fieldGroup, TableSchema schema, string friendlyTableName)
        {
            var results = new List<ValidationResult>();
            var relevantComponents = FieldObjectsToValidate(fieldGroup.FieldObjects)
                .Where(fieldObject => fieldObject.Value != null)
                .Where(fieldObject => fieldObject.Type.IsNumeric());
            foreach (var fieldObject in relevantComponents)
            {
                var value = Convert.ToDouble(fieldObject.Value, System.Globalization.CultureInfo.InvariantCulture);
                if (double.IsNaN(value)) continue;
                
                var columnSchema = schema.Columns[fieldObject.DbName];
                var min = columnSchema.Min;
                var max = columnSchema.Max;
                
                // Both bounds are inclusive, and the double.Epsilon comparison only catches exact
                // equality. Example with min 0 and max 100: 100 passes, while 100.5 fails and is
                // reported with expected [0, 100].
                var valueIsValid = (Math.Abs(value - min) < double.Epsilon || min < value)
                                   && (Math.Abs(max - value) < double.Epsilon || value < max);
                if (valueIsValid) continue;
                
                var limits = new List<object>{ min, max };
                var valueNotInLimits = new ValidationResult(ValidationError.Limits, fieldObject, friendlyTableName, limits);
                results.Add(valueNotInLimits);
            }

            return results;
        }
    }
}
