/*
 * Reports a Required result for each field whose schema column is marked required but whose value
 * is missing. The column data comes from the table schema fetched through IDataModelProvider for
 * the group's table, and if that fetch fails, its message becomes the only result. Being breaking,
 * any missing required field ends the run.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Providers;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Common;
using Garrolor.CH.Utils.Result;

namespace Garrolor.CH.GeosProServicesApi.Validation.Validators
{
    public class RequiredFieldsValidator : BreakingValidator
    {
        private readonly IDataModelProvider _provider;

        public RequiredFieldsValidator(IDataModelProvider provider)
        {
            _provider = provider;
        }

        protected override IList<ValidationResult> Validate(FieldGroup fieldGroup, string friendlyTableName)
        {
            Result<TableSchema> schemaResult = _provider.GetSchema(fieldGroup.TableName);
            
            if (schemaResult.Success) return ValidateRequiredFields(fieldGroup, schemaResult.Value, friendlyTableName);
            else return new List<ValidationResult>
            {
                new ValidationResult(schemaResult.ToPrettyString())
            };
        }

        private static IList<ValidationResult> ValidateRequiredFields(FieldGroup fieldGroup, TableSchema schema, string friendlyTableName)
        {
            var validationResults = new List<ValidationResult>();
            // Unlike the numeric validators, null values are not filtered out here, because a null
            // is exactly what this check looks for. Every field is looked up in the schema columns
            // by its DbName.
            var fieldObjects = FieldObjectsToValidate(fieldGroup.FieldObjects);
            
            foreach (var fieldObject in fieldObjects)
            {
                var columnSchema = schema.Columns[fieldObject.DbName];
                
                if (columnSchema.IsRequired)
                {
                    // Present means non-null and, for strings, not blank. Example: "  " and ""
                    // count as missing, while 0 and false count as present.
                    var fieldValueIsPresent = fieldObject.Value != null
                                              && (!(fieldObject.Value is string text) || !string.IsNullOrWhiteSpace(text));
                    if (fieldValueIsPresent) continue;
                    
                    var requiredFieldIsMissing = new ValidationResult(
                        error: ValidationError.Required,
                           fieldObject: fieldObject,
                        friendlyTableName: friendlyTableName,
                        expected: null);

                    validationResults.Add(requiredFieldIsMissing);
                }
            }
            
            return validationResults;
        }
    }
}
