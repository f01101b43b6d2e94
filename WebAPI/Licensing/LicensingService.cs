/*
 * Keeps the process-wide licence state. Check asks the licence client about this product, stores
 * the result and a status text, and logs it. Until Check runs, IsLicensed is false and Status
 * reads "Licence not checked".
 */
using System.Reflection;
using Garrolor.CH.Utils.Licensing;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Licensing
{
	public static class LicensingService
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

		private const string Product = "GeosPro Services API";

		public static bool IsLicensed { get; private set; }

		public static string Status { get; private set; } = "Licence not checked";

		public static void Check()
		{
			IsLicensed = LicenseClient.TryValidate(Product, out var reason);
			Status = IsLicensed ? "Licensed" : reason;

			if (IsLicensed)
			{
				Log.Info("licence check: " + Status);
			}
			else
			{
				Log.Warn("licence check: " + Status);
			}
		}
	}
}
