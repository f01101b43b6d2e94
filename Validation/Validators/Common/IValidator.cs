using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;

namespace Garrolor.CH.GeosProServicesApi.Validation.Validators.Common
{
    /// <summary>
    /// Interface for Validation Executors.
    /// </summary>
    public interface IValidator
    {
        /// <summary>
        /// Validate a view object.
        /// </summary>
        /// <param name="viewObject">The view object to be validated.</param>
        /// <returns>List of ValidationResult objects.</returns>
        IList<ValidationResult> Validate(ViewObject viewObject);

        /// <summary>
        /// Determine if the validator should break the validation chain if it fails.
        /// </summary>
        /// <returns>True if validation should stop on fail, false otherwise.</returns>
        bool IsBreaking();
    }
}
