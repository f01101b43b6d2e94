namespace Garrolor.CH.GeosProServicesApi.Domain.Constants
{
    /// <summary>
    ///     These are dynamically generated columns and hence are not included in actual schemata
    /// </summary>
    public static class BoundingBoxConstants
    {
        /// <summary>
        /// Lowercase literal, not passed through MakeDatabaseConform like the instance-level names.
        /// </summary>
        public static string BoundingBoxAttribute { get; } = "boundingbox";
    }
}
