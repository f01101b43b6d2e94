/*
 * Fixed English error texts for the controllers. ReportController returns and logs the database
 * and service texts with its 400 and 403 answers.
 */
namespace Garrolor.CH.GeosProServicesApi.WebAPI.Properties
{
	internal static class Resources
	{
		internal static string RequestArgumentsNullError => "The request arguments must not be null.";

		internal static string DatabaseNotConfiguredError => "The database alias is not configured.";

		internal static string ServiceTypeNotActiveError => "The service is not active for this database alias.";

		internal static string NoGeometryError => "No geometry found for the given ids.";
	}
}
