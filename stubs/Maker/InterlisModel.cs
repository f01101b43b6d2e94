// Stand-in for the maker's library Garrolor.CH.Utils.GeosPro (InterlisModel), which is not served here:
// tells which of the two Swiss sewer data models (VSA-DSS / SIA 405 Abwasser) a model name is.
//   VEI: the 2008 generation (owners and operators are Organisation subclasses: Gemeinde, Kanton, Amt, Privat, ...),
//   AVT: the 2015/2020 generation (one Organisation class; Datenherr/Datenlieferant as references).
using System;
using System.Text.RegularExpressions;

namespace Garrolor.CH.Utils.GeosPro.InterlisModel
{
	public enum InterlisModelVersion
	{
		Unknown,
		VEI,
		AVT
	}

	public static class InterlisModelInterpreter
	{
		private static readonly string[] SewerModelMarks = { "VSA_DSS", "VSADSS", "DSS_", "SIA405_ABWASSER", "SIA405ABWASSER", "ABWASSER", "KEK_" };

		public static InterlisModelVersion GetVersion(string modelName)
		{
			if (string.IsNullOrWhiteSpace(modelName))
			{
				return InterlisModelVersion.Unknown;
			}

			var name = modelName.Trim().ToUpperInvariant().Replace('-', '_').Replace(' ', '_');

			// A name that says which one it is.
			if (Regex.IsMatch(name, @"(^|[^A-Z])AVT([^A-Z]|$)"))
			{
				return InterlisModelVersion.AVT;
			}

			if (Regex.IsMatch(name, @"(^|[^A-Z])VEI([^A-Z]|$)"))
			{
				return InterlisModelVersion.VEI;
			}

			if (Array.TrueForAll(SewerModelMarks, mark => !name.Contains(mark)))
			{
				return InterlisModelVersion.Unknown;
			}

			// A sewer model: its year decides (2015 and later: AVT; 2008, earlier or none: VEI).
			var year = Regex.Match(name, @"(19|20)\d\d");
			if (year.Success && int.Parse(year.Value) >= 2015)
			{
				return InterlisModelVersion.AVT;
			}

			return InterlisModelVersion.VEI;
		}
	}
}
