/*
 * Asks IGeometryValidationProvider whether the geometry text of each ePoint and eGeometry field is
 * valid, passing 2056 along with the text, and reports a WktIsInvalid result carrying the raw
 * value when it is not. The table schema lookup serves only as a gate: on failure, its message is
 * the sole result. Being breaking, any invalid geometry ends the run.
 */
using System;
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
    public class WktValidator : BreakingValidator
    {
        private readonly IDataModelProvider _provider;
        private readonly IGeometryValidationProvider _geometryValidationProvider;

        public WktValidator(IDataModelProvider provider, IGeometryValidationProvider geometryValidationProvider)
        {
            // Both dependencies are required, and a null one throws ArgumentNullException at
            // construction rather than failing later during validation.
            _provider = provider ?? throw new ArgumentNullException(nameof(provider));
            _geometryValidationProvider = geometryValidationProvider ?? throw new ArgumentNullException(nameof(geometryValidationProvider));
        }
        
        protected override IList<ValidationResult> Validate(FieldGroup fieldGroup, string friendlyTableName)
        {
            Result<TableSchema> schemaResult = _provider.GetSchema(fieldGroup.TableName);
            
            if (schemaResult.Success) return ValidateWktIsValid(fieldGroup, friendlyTableName);

            else return new List<ValidationResult>
            {
                new ValidationResult(schemaResult.ToPrettyString())
            };
        }
        
        private IList<ValidationResult> ValidateWktIsValid(FieldGroup fieldGroup, string friendlyTableName)
        {
            var validationResults = new List<ValidationResult>();
            var relevantFields =
                FieldObjectsToValidate(fieldGroup.FieldObjects)
                    .Where(fieldObject => fieldObject.InterlisType == "ePoint" ||
                                          fieldObject.InterlisType == "eGeometry");
            
            foreach (var fieldObject in relevantFields)
            {
                var value = fieldObject.Value as string;
                
                // Null, empty and non-string values are skipped, so the provider only ever
                // receives non-empty text. Whether that text parses at all is left to the
                // provider.
                if(string.IsNullOrEmpty(value)) continue;
                
                // Each field is checked on its own, so a group with several bad geometries gives
                // one result per field.
                if (!_geometryValidationProvider.IsValidGeometry(value, 2056))
                {
                    var geometryIsNotValid = new ValidationResult(
                        ValidationError.WktIsInvalid,
                        fieldObject,
                        friendlyTableName,
                        new List<object> { "Wkt geometry is not valid", value });
                        
                    validationResults.Add(geometryIsNotValid);
                }
            }
            
            return validationResults;
        }
    }
}
