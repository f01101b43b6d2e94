/*
 * Base for validators whose findings stop ValidationService from running any later validator in
 * its list.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;

namespace Garrolor.CH.GeosProServicesApi.Validation.Validators.Common
{
    public abstract class BreakingValidator : ValidatorBase
    {
        public override bool IsBreaking()
        {
            return true;
        }

    }
}
