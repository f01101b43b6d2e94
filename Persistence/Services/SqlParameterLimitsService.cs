namespace Garrolor.CH.GeosProServicesApi.Persistence.Services
{
	/// <summary>
	/// 2100 minus 2000 leaves 100 parameters for the other conditions of the same command.
	/// </summary>
	public static class SqlParameterLimitsService
	{
		/// <summary>
		/// How many ids one command takes as parameters: SQL Server allows 2100 parameters in one command, some are kept for the rest of the query.
		/// </summary>
		public const int MaxAllowedIdParameters = 2000;
	}
}
