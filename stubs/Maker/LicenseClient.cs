// Stand-in for the maker's licence component (asked by the WebAPI's LicensingService), which is not served here.
// The real one asks the GEOS Pro licence server; there is none to be had, so this one always refuses.
// Nothing (no key, setting or switch) makes it grant a licence.
namespace Garrolor.CH.Utils.Licensing
{
	public static class LicenseClient
	{
		public const string NoLicenceServerReason = "No licence: the GEOS Pro licence server is not available (stand-in).";

		/// <summary>Always false: reason says why the product is not licensed.</summary>
		public static bool TryValidate(string product, out string reason)
		{
			reason = string.IsNullOrWhiteSpace(product)
				? NoLicenceServerReason
				: $"No licence for '{product}': the GEOS Pro licence server is not available (stand-in).";
			return false;
		}
	}
}
