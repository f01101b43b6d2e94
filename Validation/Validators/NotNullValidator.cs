/*
 * Reports a Null result when the view object itself or a field group is null, and nothing
 * otherwise. It is breaking, so that finding ends the run.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Common;

namespace Garrolor.CH.GeosProServicesApi.Validation.Validators
{
    public class NotNullValidator : BreakingValidator
    {
        public override IList<ValidationResult> Validate(ViewObject viewObject)
        {
            if (viewObject is null)
            {
                return new List<ValidationResult>
                {
                    new ValidationResult(ValidationError.Null, null, null, null)
                };
            }
            // A non-null view object is handed to the base implementation. The null case returns
            // before that, with no field or table attached to its result.
            return base.Validate(viewObject);
        }
        protected override IList<ValidationResult> Validate(FieldGroup fieldGroup, string friendlyTableName)
        {
            if (fieldGroup is null)
            {
                return new List<ValidationResult>
                {
                    new ValidationResult(ValidationError.Null, null, friendlyTableName, null)
                };
            }
            return new List<ValidationResult>();
        }
    }
}
