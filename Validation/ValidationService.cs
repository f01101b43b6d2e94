/*
 * Runs the injected validators over one view object in list order and collects all their results
 * into one list. A breaking validator that reports anything ends the run, so the order of the
 * injected list decides which checks are reached.
 */
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Common;

namespace Garrolor.CH.GeosProServicesApi.Validation
{
    public class ValidationService : IValidationService
    {
        private readonly IList<IValidator> _validators;
        
        public ValidationService(IList<IValidator> validators)
        {
            _validators = validators;
        }

        public IList<ValidationResult> Validate(ViewObject viewObject)
        {
            var results = new List<ValidationResult>();
            
            foreach (var validator in _validators)
            {
                var result = validator.Validate(viewObject);
                if (result.Any())
                {
                    results.AddRange(result);
                    // Returns early with everything gathered so far, including results from
                    // earlier continuing validators. A breaking validator that reports nothing
                    // lets the run go on.
                    if (validator.IsBreaking()) return results;
                }
            }

            return results;
        }
    }
}
