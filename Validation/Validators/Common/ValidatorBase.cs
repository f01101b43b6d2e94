using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Validation.Services;

namespace Garrolor.CH.GeosProServicesApi.Validation.Validators.Common
{
    /// <summary>
    /// Abstract Class for Field Validations.
    /// </summary>
    public abstract class ValidatorBase : IValidator
    {
        /// <summary>
        /// Determine if the validator should break the validation chain if it fails.
        /// </summary>
        /// <returns>True if validation should stop on fail, false otherwise.</returns>
        public abstract bool IsBreaking();

        /// <summary>
        /// Validate a fieldGroup.
        /// </summary>
        /// <param name="fieldGroup">FieldGroup to validate.</param>
        /// <param name="friendlyTableName">Friendly table name of the field's (FieldGroup's) table, example: "Field [FieldName] on [Table]."</param>
        /// <returns>List of ValidationResult object.</returns>
        protected abstract IList<ValidationResult> Validate(FieldGroup fieldGroup, string friendlyTableName);

        /// <summary>
        /// Executes the specified view object validation.
        /// </summary>
        /// <param name="viewObject">The view object.</param>
        /// <returns>List of ValidationResult object.</returns>
        public virtual IList<ValidationResult> Validate(ViewObject viewObject)
        {
            // Each field group is validated separately and all results are concatenated. The view
            // object's name serves as the friendly table name for every group.
            var validationResults = new List<ValidationResult>();
            // The iterator is disposable, so the using block releases it even when a derived
            // Validate throws.
            using (var fieldGroupIterator = new FieldGroupIterator(viewObject))
            {
                while (fieldGroupIterator.HasNext())
                {
                    FieldGroup fieldGroup = fieldGroupIterator.NextNode();
                    IList<ValidationResult> validationResult = Validate(fieldGroup, viewObject.Name);
                    validationResults.AddRange(validationResult);
                }
            }
            return validationResults;
        }

        /// <summary>
        /// Retrieve a list of field objects that needs to be validated, Ignore read only objects.
        /// </summary>
        /// <param name="fieldObjects">List of field object to be refined.</param>
        /// <returns>List of field objects that are not read only.</returns>
        protected static IEnumerable<FieldObject> FieldObjectsToValidate(IList<FieldObject> fieldObjects)
        {
            // Read-only fields are excluded for every validator using this filter. The result is
            // lazy and is evaluated when enumerated.
            return fieldObjects.Where(fieldObject => !fieldObject.IsReadOnly);
        }
    }
}
