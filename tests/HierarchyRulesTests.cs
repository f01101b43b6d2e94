/*
 * Tests the rules that the dialog services build on: the graph of referenced tables, the column
 * suffixes per level, and the settings looked up through those suffixes. Most tests build the
 * graph from the sample model through RulesSample. They then feed the suffixes to
 * VisibleColumnsService or LookupService, together with settings given as key and value pairs. One
 * test builds its own chain of tables to check the depth limit and cycle handling. Another checks
 * that a broken model export gives an error result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.Services;
using Garrolor.CH.GeosProServicesApi.Providers;
using Xunit;

namespace Garrolor.CH.GeosProServicesApi.Tests
{
	/// <summary>The parent-table hierarchy of a dialog, its column suffixes and the settings read through them.</summary>
	public class HierarchyRulesTests
	{
		[Fact]
		public void GraphLeadsFromATableToItsReferencedTablesLevelByLevel()
		{
			var root = GrivisHierarchyGraphBuilder.BuildTree(RulesSample.Schema("dlg_kontrolle"));

			var visited = new List<string>();
			using (var iterator = new GrivisHierarchyIterator(root))
			{
				while (iterator.HasNext())
				{
					// The iterator goes breadth first, so level 2 is reached only after every
					// level 1 table.
					visited.Add($"{iterator.NextNode().Table.TableName}@{iterator.Level()}");
				}
			}

			Assert.Null(root.IncomingEdges.Single().ForeignKey);
			Assert.Equal(new[] { "dlg_kontrolle@0", "dlg_einzugsgebiet@1", "dlg_gemeinde@2", "dlg_nutzungsart@2" }, visited);
			var einzugsgebiet = root.OutgoingEdges.Single();
			Assert.Equal("einzugsgebietref", einzugsgebiet.ForeignKey.KeyColumn.Name);
			Assert.Equal(new[] { "gemeinderef", "nutzungsartref" }, einzugsgebiet.Target.OutgoingEdges.Select(edge => edge.ForeignKey.KeyColumn.Name));
		}

		[Fact]
		public void GraphStopsAtTheMaximumDepthAndSkipsReferencesToItselfAndToTheRoot()
		{
			// t0 -> t1 -> ... -> t6; t1 also references itself, t2 references t0 back
			var tables = new TableSchema[7];
			// The tables are built from t6 down, so that tables[i + 1] exists when t_i references
			// it.
			for (var i = 6; i >= 0; i--)
			{
				var columns = new List<ColumnSchema> { Column($"t{i}", "gid") };
				var keys = new List<ForeignKey>();
				if (i < 6)
				{
					columns.Add(Column($"t{i}", "nextref"));
					keys.Add(new ForeignKey(new[] { tables[i + 1] }, columns.Last()));
				}
				tables[i] = new TableSchema($"t{i}", columns, keys);
			}
			// These references are added after construction through the ForeignKeys dictionary,
			// keyed by column name.
			tables[1].ForeignKeys["selfref"] = new ForeignKey(new[] { tables[1] }, Column("t1", "selfref"));
			tables[2].ForeignKeys["rootref"] = new ForeignKey(new[] { tables[0] }, Column("t2", "rootref"));

			var levels = new Dictionary<string, int>();
			using (var iterator = new GrivisHierarchyIterator(GrivisHierarchyGraphBuilder.BuildTree(tables[0])))
			{
				while (iterator.HasNext())
				{
					var node = iterator.NextNode();
					levels.Add(node.Table.TableName, iterator.Level());
					// Edges back to the root or to the node itself never appear, so the walk
					// cannot loop.
					Assert.DoesNotContain(node.OutgoingEdges, edge => edge.Target.Table == tables[0] || edge.Target == node);
				}
			}

			// t5 and t6 are missing: the graph ends at level 4.
			Assert.Equal(new Dictionary<string, int> { ["t0"] = 0, ["t1"] = 1, ["t2"] = 2, ["t3"] = 3, ["t4"] = 4 }, levels);
		}

		[Fact]
		public void SuffixesCountTheLevelAndRepeatedNamesOnALevel()
		{
			var root = GrivisHierarchyGraphBuilder.BuildTree(RulesSample.Schema("dlg_einzugsgebiet"));

			var suffixes = ColumnSuffixesService.GetColumnSuffixesInRelationalHierarchy(root);

			// Every column of the root table has suffix 0.
			Assert.All(suffixes[root.IncomingEdges.Single()].Values, suffix => Assert.Equal(0, suffix));
			var gemeinde = SuffixesByName(suffixes, root, "dlg_gemeinde");
			var nutzungsart = SuffixesByName(suffixes, root, "dlg_nutzungsart");
			Assert.Equal(new Dictionary<string, int> { ["gid"] = 1, ["name"] = 1, ["bfsnr"] = 1 }, gemeinde);
			// gid is the second gid on level 1; bezeichnung of the root (level 0) does not count
			Assert.Equal(new Dictionary<string, int> { ["gid"] = 11, ["code"] = 1, ["bezeichnung"] = 1 }, nutzungsart);
		}

		[Fact]
		public void VisibleColumnsAreThoseWhoseSuffixedNameIsSetVisible()
		{
			var root = GrivisHierarchyGraphBuilder.BuildTree(RulesSample.Schema("dlg_einzugsgebiet"));
			var suffixes = ColumnSuffixesService.GetColumnSuffixesInRelationalHierarchy(root);
			// A setting key is the kind, a hyphen and the column's suffixed name. Only Visible
			// settings affect the result, and Label-einwohner alone does not make a column
			// visible.
			var settings = RulesSample.Settings(
				("Visible-bezeichnung", "True"), ("Visible-bemerkung", "False"), ("Label-einwohner", "Einwohner"),
				("Visible-name", "True"), ("Visible-name_1", "true"), ("Visible-gid_1", "False"));

			var service = new VisibleColumnsService(settings, suffixes);

			// Of the root's columns only bezeichnung is set True. bemerkung is set False and
			// einwohner has no Visible setting.
			Assert.Equal(new[] { "bezeichnung" }, service.GetVisibleColumns(root.IncomingEdges.Single()).Select(column => column.Name));
			var gemeindeEdge = root.OutgoingEdges.Single(edge => edge.Target.Table.TableName == "dlg_gemeinde");
			// The parent's name is matched through its suffixed key name_1, and the lowercase true
			// is accepted. Visible-name and gid_1 do not make a parent column visible.
			Assert.Equal(new[] { "name" }, service.GetVisibleColumns(gemeindeEdge).Select(column => column.Name));
		}

		/// <summary>
		/// A lookup needs mode 1 and an attribute setting. Attributes are listed after ##, so
		/// ##code##bezeichnung gives code and bezeichnung.
		/// </summary>
		[Theory]
		[InlineData("1", "##code##bezeichnung", "code,bezeichnung")]
		[InlineData("0", "##code##bezeichnung", null)]
		[InlineData("1", null, null)]
		public void LookupIsMadeForAReferenceInLookupModeOneWithItsAttributes(string lookupMode, string lookupAttribut, string expectedAttributes)
		{
			var root = GrivisHierarchyGraphBuilder.BuildTree(RulesSample.Schema("dlg_einzugsgebiet"));
			var settings = new List<(string, string)> { ("LookupMode-nutzungsartref", lookupMode) };
			if (lookupAttribut != null)
			{
				settings.Add(("LookupAttribut-nutzungsartref", lookupAttribut));
			}

			var lookups = Lookups(root, settings.ToArray());

			if (expectedAttributes == null)
			{
				Assert.Empty(lookups);
				return;
			}
			var lookup = Assert.Single(lookups);
			Assert.Equal(("dlg_einzugsgebiet", "nutzungsartref", "dlg_nutzungsart"), (lookup.RefTable.TableName, lookup.RefFieldName, lookup.LookupTable.TableName));
			Assert.Equal(expectedAttributes.Split(','), lookup.LookupAttributes);
		}

		[Fact]
		public void LookupOfAParentTableReadsTheSettingsOfItsSuffixedField()
		{
			var root = GrivisHierarchyGraphBuilder.BuildTree(RulesSample.Schema("dlg_kontrolle"));

			var lookups = Lookups(root, ("LookupMode-nutzungsartref", "1"), ("LookupAttribut-nutzungsartref", "##code"),
				("LookupMode-nutzungsartref_1", "1"), ("LookupAttribut-nutzungsartref_1", "##bezeichnung"));

			var lookup = Assert.Single(lookups);
			// Only the suffixed settings apply to the parent's reference. The unsuffixed ones name
			// a root column the Kontrolle does not have, so the single lookup carries bezeichnung
			// and not code.
			Assert.Equal(("dlg_einzugsgebiet", "nutzungsartref_1", "bezeichnung"), (lookup.RefTable.TableName, lookup.RefFieldName, lookup.LookupAttributes.Single()));
		}

		[Fact]
		public void LookupWithoutAttributesIsRefused()
		{
			var root = GrivisHierarchyGraphBuilder.BuildTree(RulesSample.Schema("dlg_einzugsgebiet"));

			// ## alone names no attribute, and the error message names the table and the reference
			// column.
			var error = Assert.Throws<InvalidOperationException>(() => Lookups(root, ("LookupMode-nutzungsartref", "1"), ("LookupAttribut-nutzungsartref", "##")));

			Assert.Contains("dlg_einzugsgebiet.nutzungsartref", error.Message);
		}

		[Fact]
		public void ModelExportThatIsNoExportXmlGivesAnErrorResult()
		{
			var path = Path.GetTempFileName();
			// The file holds only an opening of the export's XML, so it cannot be loaded.
			File.WriteAllText(path, "<GEOSProExportSvcData><Workspace>");

			// The failure comes back in the result, with Success false, instead of being thrown.
			var schema = new DataModelProvider(path).GetSchema("dlg_einzugsgebiet");

			Assert.False(schema.Success);
			Assert.Contains("Failed to load Interlis model export", schema.ToPrettyString());
		}

		/// <summary>
		/// Computes the suffixes from the same root the lookups are made for, as the services
		/// expect.
		/// </summary>
		private static IList<Lookup> Lookups(GrivisGraphNode root, params (string key, string value)[] settings)
		{
			return new LookupService(RulesSample.Settings(settings), ColumnSuffixesService.GetColumnSuffixesInRelationalHierarchy(root)).GetLookups(root);
		}

		private static Dictionary<string, int> SuffixesByName(IDictionary<GrivisGraphEdge, Dictionary<ColumnSchema, int>> suffixes, GrivisGraphNode root, string table)
		{
			return suffixes[root.OutgoingEdges.Single(edge => edge.Target.Table.TableName == table)].ToDictionary(pair => pair.Key.Name, pair => pair.Value);
		}

		private static ColumnSchema Column(string table, string name)
		{
			// A minimal text column that only needs a table and a name for these graph tests.
			return new ColumnSchema(table, name, 1, "eText", false, false, false, false, 0, 0, 0, new List<EnumValue>());
		}
	}

	/// <summary>The sample model data/geosconnect.xml read by the real deserializer, and G5 settings of the sample dialog.</summary>
	internal static class RulesSample
	{
		/// <summary>
		/// Loaded once and shared by every test. It reads the model export copied next to the test
		/// binaries.
		/// </summary>
		public static readonly DataModelProvider Provider = new DataModelProvider(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "geosconnect.xml"));

		public static TableSchema Schema(string table)
		{
			return Provider.GetSchema(table).Value;
		}

		public static G5TableSettings Settings(params (string key, string value)[] settings)
		{
			// Every setting gets the same user, so only the key and value pairs vary between
			// tests.
			return new G5TableSettings(1, "GGTAB:1:2:10:Einzugsgebiet", settings.Select(setting => new G5Setting { Key = setting.key, Value = setting.value, User = "geosadmin" }).ToList());
		}
	}
}
