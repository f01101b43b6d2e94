using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;

namespace Garrolor.CH.GeosProServicesApi.Validation
{
    /// <summary>
    /// Interface for Validation service.
    /// </summary>
    public interface IValidationService
    {
        /// <summary>
        /// Execute all validators registered to the provided ViewObject.
        /// </summary>
        /// <param name="viewObject">The view object containing validations for its fieldGroup/fieldObjects.</param>
        /// <returns>List of validation failed field objects.</returns>
        IList<ValidationResult> Validate(ViewObject viewObject);
    }
}
