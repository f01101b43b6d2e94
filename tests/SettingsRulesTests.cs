/*
 * Checks how settings rows turn into a dialog's settings. It reads one table's settings from the
 * geosconnect database through DialogSettingsProviderFactory and checks how QueryFactoryFactory
 * uses an injected connection factory. It then checks G5SettingsConverter on no rows and on
 * grouping keys, two string helpers, and the sort-index lookup that ColumnSortOrderService builds
 * from SequenceN settings. Apart from the database read, the tests build their settings in memory
 * with RulesSample.Settings.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Garrolor.CH.GeosProServicesApi.Domain.Converters;
using Garrolor.CH.GeosProServicesApi.Domain.Services;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Settings;
using Garrolor.CH.Utils.Sql.SqlKata.Factories;
using Xunit;

namespace Garrolor.CH.GeosProServicesApi.Tests
{
	/// <summary>How the G5 settings rows become the dialog's settings: keys, table names, sort sequences.</summary>
	public class SettingsRulesTests
	{
		[Fact]
		public void ConverterReadsTheSettingsRowsAsPostgreSqlReturnsThem()
		{
			// Topic "10" and name "Einzugsgebiet" select the settings whose table name ends in
			// those two parts.
			var settings = new DialogSettingsProviderFactory().CreateProvider("geosconnect").GetSettings("10", "Einzugsgebiet");

			Assert.True(settings.ID > 0);
			Assert.Equal("GGTAB:1:2:10:Einzugsgebiet", settings.TableName);
			Assert.Equal("##code##bezeichnung", settings.Settings["LookupAttribut-nutzungsartref"]);
			Assert.Equal("ch100000", settings.Settings["StandardOidPrefix"]);
			Assert.Contains(settings.SettingsList, setting => setting.Key == "Visible-name_1" && setting.User == "geosadmin");
		}

		[Fact]
		public void EachQueryFactoryFactoryConnectsThroughTheConnectionFactoryItIsGiven()
		{
			// The parameterless factory only has to construct a query factory without throwing;
			// the recording one below is what gets checked.
			new QueryFactoryFactory().CreateQueryFactory("Npgsql", "Host=localhost");
			var recording = new RecordingConnectionFactory();

			new QueryFactoryFactory(recording).CreateQueryFactory("Npgsql", "Host=localhost");

			Assert.Equal("Npgsql", recording.Requested);
		}

		private sealed class RecordingConnectionFactory : IDbConnectionFactory
		{
			public string Requested { get; private set; }

			public DbConnection CreateDbConnection(string providerInvariantName, string connectionString)
			{
				Requested = providerInvariantName;
				// Records the provider name, then delegates so a usable connection is still
				// returned.
				return new DbConnectionFactory().CreateDbConnection(providerInvariantName, connectionString);
			}
		}

		[Fact]
		public void ConverterMakesEmptySettingsOfNoRows()
		{
			var settings = new G5SettingsConverter(DatabaseType.PostGreSQL).CreateG5TableSettings(new List<IDictionary<string, object>>());

			Assert.Null(settings.TableName);
			Assert.Empty(settings.Settings);
		}

		[Fact]
		public void SettingsAreGroupedByTheFieldAfterTheLastDashThenByTheSettingName()
		{
			// Keys split at their last dash, so "GPS-ColNum-name_1" becomes field "name_1" with
			// setting "GPS-ColNum", and a key without a dash such as "Sequence0" groups under
			// itself; the duplicate Label keeps its first value.
			var settings = RulesSample.Settings(("GPS-ColNum-name_1", "10"), ("Label-name_1", "Gemeindename"), ("Label-name_1", "Name"), ("Sequence0", "1-2"));

			var byField = G5SettingsConverter.TableSettingsToDictionary(settings);

			Assert.Equal(new[] { "name_1", "Sequence0" }, byField.Keys);
			Assert.Equal(new[] { "GPS-ColNum", "Label" }, byField["name_1"].Keys);
			Assert.Equal("Gemeindename", byField["name_1"]["Label"].Value);
			Assert.Equal("1-2", byField["Sequence0"]["Sequence0"].Value);
		}

		[Theory]
		[InlineData("GGTAB:1:2:10:Einzugsgebiet", "Einzugsgebiet")]
		[InlineData("DEFAULT_OID", "DEFAULT_OID")]
		public void TableNamePartIsTheNthPartBetweenColonsOrTheWholeName(string tableName, string expected)
		{
			// Part index 4 counts from zero, so "GGTAB:1:2:10:Einzugsgebiet" gives
			// "Einzugsgebiet", and a name with no colon comes back whole.
			Assert.Equal(expected, tableName.GetPartOfStringByDelimiter(':', 4));
		}

		[Theory]
		[InlineData(0, "name")]
		[InlineData(11, "name_11")]
		public void FieldNameCarriesItsSuffixUnlessZero(int suffix, string expected)
		{
			Assert.Equal(expected, "name".GetFieldName(suffix));
		}

		[Fact]
		public void SortIndexFollowsTheHexColumnNumbersThroughTheSequences()
		{
			// Indices run on across sequences: "1" to "6" get 0 to 5 and "7" to "9" get 6 to 8.
			// Hex "a" and "b" become keys "10" and "11" with indices 9 and 10, giving 11 entries.
			var settings = RulesSample.Settings(("Sequence0", "1-2-3-4-5-6"), ("Sequence1", "7-8-9-a-b"));

			var sortIndex = ColumnSortOrderService.GetSortIndexLookup(settings);

			Assert.Equal(11, sortIndex.Count);
			Assert.Equal((0, 6, 9, 10), (sortIndex["1"], sortIndex["7"], sortIndex["10"], sortIndex["11"]));
		}

		[Fact]
		public void SortSequencesSkipEmptyOnesKeepTheFirstIndexOfAColumnAndEndAtAGap()
		{
			// The empty Sequence0 is skipped. In "2-2-3-", "2" gets 0 and its repeat keeps 0 but
			// still uses index 1, so "3" gets 2, and the trailing empty item adds nothing.
			// Sequence2 is missing, so Sequence3's "4" is never read.
			var settings = RulesSample.Settings(("Sequence0", ""), ("Sequence1", "2-2-3-"), ("Sequence3", "4"));

			var sortIndex = ColumnSortOrderService.GetSortIndexLookup(settings);

			Assert.Equal(new Dictionary<string, int> { ["2"] = 0, ["3"] = 2 }, sortIndex);
		}

		[Fact]
		public void SortSequenceWithANonHexNumberIsRefused()
		{
			// "g" is not a hex digit, so the lookup throws and the message ends with the bad item.
			var error = Assert.Throws<InvalidOperationException>(() => ColumnSortOrderService.GetSortIndexLookup(RulesSample.Settings(("Sequence0", "1-g"))));

			Assert.EndsWith(": g", error.Message);
		}
	}
}
