/*
 * Loads the configured databases from a JSON list on the first lookup of a non-null alias, then
 * keeps them in one shared dictionary keyed by alias with case ignored. The file's path is the app
 * setting, resolved against the application's folder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Providers
{
	/// <summary>
	/// The configured databases, read once from the JSON file named by the application setting DatabaseConfigurationPath.
	/// </summary>
	public static class DatabaseConfigurationProvider
	{
		public const string PathSetting = "DatabaseConfigurationPath";

		/// <summary>
		/// Lazy's default mode runs Load once, even when first calls race, and caches any exception
		/// it throws, so a bad file fails each later lookup too.
		/// </summary>
		private static readonly Lazy<IDictionary<string, DatabaseConfiguration>> Configurations = new Lazy<IDictionary<string, DatabaseConfiguration>>(Load);

		public static bool Has(string alias)
		{
			return alias != null && Configurations.Value.ContainsKey(alias);
		}

		public static DatabaseConfiguration Get(string alias)
		{
			if (!Has(alias))
			{
				throw new KeyNotFoundException($"Database '{alias}' is not configured.");
			}

			return Configurations.Value[alias];
		}

		/// <summary>A path of the configuration, relative to the application's folder or absolute.</summary>
		public static string GetFullPath(string path)
		{
			// An absolute path wins, because Path.Combine drops the base when the second part is
			// rooted.
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
		}

		private static IDictionary<string, DatabaseConfiguration> Load()
		{
			var path = ConfigurationManager.AppSettings[PathSetting];
			if (string.IsNullOrEmpty(path))
			{
				return new Dictionary<string, DatabaseConfiguration>(StringComparer.OrdinalIgnoreCase);
			}

			var databases = JsonConvert.DeserializeObject<List<DatabaseConfiguration>>(File.ReadAllText(GetFullPath(path)));
			// ToDictionary throws on a missing alias and on a duplicate one, including duplicates
			// that differ only in case.
			return databases.ToDictionary(database => database.Alias, StringComparer.OrdinalIgnoreCase);
		}
	}
}
