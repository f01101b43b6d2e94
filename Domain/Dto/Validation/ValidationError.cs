/*
 * Names the kinds of failure a ValidationResult can report.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation
{
    public enum ValidationError
    {
        /// <summary>
        /// Value 0, so also the default of an unset ValidationError.
        /// </summary>
        Internal,
        DataType,
        Limits,
        Null,
        Precision,
        Required,
        GeometryType,
        WktIsInvalid,
        EPointConstraint,
        ETopoAreaOverlap,
        PgError
    }
}
