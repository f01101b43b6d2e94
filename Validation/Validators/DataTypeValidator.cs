/*
 * Checks that each non-null field value in a field group fits the field's declared type, and
 * reports a DataType result naming the expected type when it does not. For numeric types, a value
 * whose text parses as a number is also accepted. It is a breaking validator, so any mismatch
 * stops later validators.
 */
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Validation.Utils;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Common;

namespace Garrolor.CH.GeosProServicesApi.Validation.Validators
{
    public class DataTypeValidator : BreakingValidator
    {
        protected override IList<ValidationResult> Validate(FieldGroup fieldGroup, string friendlyTableName)
        {
            var validationResults = new List<ValidationResult>();
            var relevantComponents = FieldObjectsToValidate(fieldGroup.FieldObjects)
                .Where(fieldObject => fieldObject.Value != null);
            
            foreach (var fieldObject in relevantComponents)
            {
                var componentTypeMatchesDataModelType = fieldObject.Value.GetType().IsCastableTo(fieldObject.Type);
                
                if (!componentTypeMatchesDataModelType) 
                {
                    if (fieldObject.Type.IsNumeric())
                    {
                        // A declared int needs int.TryParse to succeed, and any other numeric type
                        // uses double.TryParse with the current culture. Example: the string "42"
                        // for an int passes, while "4.5" for an int fails and is reported.
                        var isParseable = fieldObject.Type == typeof(int) ? int.TryParse(fieldObject.Value?.ToString(), out _) : double.TryParse(fieldObject.Value?.ToString(), out _);
                        if (isParseable) continue;
                    }
                        
                    
                    var componentTypeDoesNotMatchDataModelType = new ValidationResult(
                        error: ValidationError.DataType, 
                        fieldObject: fieldObject,
                        friendlyTableName: friendlyTableName,
                        expected: new List<object> { fieldObject.Type?.Name });
                    
                    validationResults.Add(componentTypeDoesNotMatchDataModelType);
                };
            }

            return validationResults;
        }
    }
}
