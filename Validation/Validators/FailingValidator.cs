/*
 * Its field-group check always returns one result with a fixed message, and because it is
 * breaking, any run that reaches it with that result ends there.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Common;

namespace Garrolor.CH.GeosProServicesApi.Validation.Validators
{
    public class FailingValidator : BreakingValidator
    {
        protected override IList<ValidationResult> Validate(FieldGroup fieldGroup, string friendlyTableName)
        {
            return new List<ValidationResult>
            {
                new ValidationResult("this test validator always fails"),
            };
        }
    }
}
