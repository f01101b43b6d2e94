using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Services;

namespace Garrolor.CH.GeosProServicesApi.Persistence.Configuration
{
	/// <summary>
	/// One configured database: how to reach it, whose G5 settings to read and which services it offers.
	/// </summary>
	public class DatabaseConfiguration
	{
		public string Alias { get; set; }

		public DatabaseType Type { get; set; }

		/// <summary>The G5 settings user (column SBenutzer).</summary>
		public string User { get; set; }

		/// <summary>The ADO.NET provider invariant name, e.g. "Npgsql" or "System.Data.SqlClient".</summary>
		public string ProviderInvariantName { get; set; }

		public string ConnectionString { get; set; }

		/// <summary>Path of the Interlis model export XML, relative to the application's folder or absolute.</summary>
		public string InterlisModelExportPath { get; set; }

		/// <summary>Prefix of the report tables.</summary>
		public string TablePrefix { get; set; } = "";

		public ServiceConfigurations Services { get; set; } = new ServiceConfigurations();
	}
}
