/*
 * Looks up the table schema for each field group through IDataModelProvider, and if that fails,
 * returns the lookup's message as the group's only result. On success it walks the group's
 * eTopoArea fields, skipping those whose value is null, empty or not a string, and returns the
 * list built in ValidateOverlap. It is breaking, so a failed schema lookup ends the run.
 */
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Providers;
using Garrolor.CH.GeosProServicesApi.Providers.Dialog;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Common;
using Garrolor.CH.Utils.Result;

namespace Garrolor.CH.GeosProServicesApi.Validation.Validators.Spatial
{
    public class ETopoAreaValidator : BreakingValidator
    {
        private readonly IDataModelProvider _provider;
        private readonly IGeometryValidationProvider _geometryValidationProvider;

        public ETopoAreaValidator(IDataModelProvider provider, IGeometryValidationProvider geometryValidationProvider)
        {
            _provider = provider;
            _geometryValidationProvider = geometryValidationProvider;
        }

        protected override IList<ValidationResult> Validate(FieldGroup fieldGroup, string friendlyTableName)
        {
            Result<TableSchema> schemaResult = _provider.GetSchema(fieldGroup.TableName);
            
            if (schemaResult.Success) return ValidateOverlap(fieldGroup, friendlyTableName);
            return new List<ValidationResult>
            {
                new ValidationResult(schemaResult.ToPrettyString())
            };
        }

        /// <summary>
        /// Selects fields by their Interlis type. The schema value is not passed in; only the
        /// success of the lookup matters.
        /// </summary>
        private IList<ValidationResult> ValidateOverlap(FieldGroup fieldGroup, string friendlyTableName)
        {
            var validationResults = new List<ValidationResult>();
            var relevantFields =
                FieldObjectsToValidate(fieldGroup.FieldObjects)
                    .Where(fieldObject => fieldObject.InterlisType == "eTopoArea");

            foreach (var fieldObject in relevantFields)
            {
                var value = fieldObject.Value as string;

                if (string.IsNullOrEmpty(value)) continue;
            }
            
            return validationResults;
        }
    }
}
