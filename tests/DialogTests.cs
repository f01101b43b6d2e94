/*
 * Tests the dialog endpoints of DialogController against the sample database behind the alias
 * geosconnect. The controller comes from the shared StartedConfiguration fixture, and every call
 * goes straight to its action methods rather than over HTTP. The GetDialog, Content and Field
 * helpers turn each result into a ViewObjectGroup and pick fields by DbName. Several tests write
 * to the rows they read, and each writing test works on its own row: Liebefeld is updated,
 * Mattenhof's failed update must roll back, Wabern's invalid updates must not be stored, and the
 * insert test moves Weissenbuehl's control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Web.Http.Results;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Providers;
using Garrolor.CH.GeosProServicesApi.WebAPI.Controllers;
using Garrolor.CH.Utils.Sql.SqlKata.Factories;
using Xunit;

namespace Garrolor.CH.GeosProServicesApi.Tests
{
	/// <summary>The dialog endpoints on the sample database, behind the licence filter: the controller from the program's kernel.</summary>
	public class DialogTests : IClassFixture<StartedConfiguration>
	{
		private const string Alias = "geosconnect";
		private const string Mattenhof = "33333333-0000-4000-8000-000000000001";
		private const string Weissenbuehl = "33333333-0000-4000-8000-000000000002";
		private const string Wabern = "33333333-0000-4000-8000-000000000003";
		private const string Liebefeld = "33333333-0000-4000-8000-000000000004";

		/// <summary>
		/// Resolved once per test class instance, so it has the same dependencies as the controller
		/// the program serves.
		/// </summary>
		private readonly DialogController _controller;

		public DialogTests(StartedConfiguration started)
		{
			_controller = started.Resolve<DialogController>();
		}

		/// <summary>
		/// Fails the test when the action answers anything other than a 200 with content of type T,
		/// for example a 422 or a not-found result.
		/// </summary>
		private static T Content<T>(IHttpActionResult result)
		{
			return Assert.IsType<OkNegotiatedContentResult<T>>(result).Content;
		}

		/// <summary>
		/// Always asks with IdColumn gid and SortDirection desc. The sort table defaults to the
		/// dialog's own table, and ids is a comma-separated list, or null for every row.
		/// </summary>
		private ViewObjectGroup GetDialog(string table, string ids, string filterText = null, string sortColumn = null, int? pageSize = null, int? currentPage = null, string sortTable = null)
		{
			return Content<ViewObjectGroup>(_controller.GetDialog(new DialogRequestArguments
			{
				DatabaseAlias = Alias, TableName = table, IdColumn = "gid", Ids = ids, FilterText = filterText,
				SortTable = sortTable ?? table, SortColumn = sortColumn, SortDirection = "desc", PageSize = pageSize, CurrentPage = currentPage
			}));
		}

		/// <summary>
		/// Single fails unless exactly one field of the row has that DbName.
		/// </summary>
		private static FieldObject Field(ViewObject viewObject, string dbName)
		{
			return viewObject.FieldGroup.FieldObjects.Single(field => field.DbName == dbName);
		}

		[Fact]
		public void DialogOfTwoIdsHoldsTheirRowsWithLabelsEnumsLookupsAndParentGroup()
		{
			var dialog = GetDialog("dlg_einzugsgebiet", Mattenhof + "," + Weissenbuehl);

			// TotalLength counts the requested rows; here the two ids give 2.
			Assert.Equal(2, dialog.TotalLength);
			var mattenhof = dialog.ViewObjects.Single(viewObject => viewObject.Id == Mattenhof);
			Assert.Equal("Mattenhof", Field(mattenhof, "bezeichnung").Value);
			Assert.Equal("Bezeichnung", Field(mattenhof, "bezeichnung").Label);
			Assert.Equal(new[] { "geplant", "in_Betrieb", "ausser_Betrieb" }, Field(mattenhof, "status").EnumList.Select(entry => entry.Name));
			Assert.Contains(Field(mattenhof, "nutzungsartref").Lookup, lookup => lookup.ValueString == "W | Wohnzone");
			// Parent rows come as groups keyed by table. Their fields carry suffixed names, so the
			// Gemeinde's name is name_1 on level 1.
			var gemeinde = mattenhof.FieldGroup.ParentGroups.Single(group => group.TableName == "dlg_gemeinde");
			Assert.Equal("Bern", gemeinde.FieldObjects.Single(field => field.Name == "name_1").Value);
		}

		[Fact]
		public void FilterTextNarrowsTheRowsThroughLookupsAndParents()
		{
			// Wohn matches through the Nutzungsart lookup, while Köniz matches through the parent
			// Gemeinde row. Ids are sorted before comparing because the dialog itself sorts
			// descending.
			Assert.Equal(new[] { Mattenhof, Wabern }, GetDialog("dlg_einzugsgebiet", null, "wohn").ViewObjects.Select(viewObject => viewObject.Id).OrderBy(id => id));
			Assert.Equal(new[] { Wabern, Liebefeld }, GetDialog("dlg_einzugsgebiet", null, "köniz").ViewObjects.Select(viewObject => viewObject.Id).OrderBy(id => id));
			// A filter that matches nothing gives an empty list even when a sort column is set.
			Assert.Empty(GetDialog("dlg_einzugsgebiet", null, "zzz", "einwohner").ViewObjects);
			// a Kontrolle without an Einzugsgebiet has no parent row to match
			Assert.Equal(new[] { "44444444-0000-4000-8000-000000000001", "44444444-0000-4000-8000-000000000002" }, GetDialog("dlg_kontrolle", null, "mattenhof").ViewObjects.Select(viewObject => viewObject.Id).OrderBy(id => id));
		}

		[Fact]
		public void SortOrdersTheRequestedRowsAndPagingCutsThem()
		{
			var ids = string.Join(",", Mattenhof, Weissenbuehl, Wabern);

			// Sorting desc by einwohner puts Mattenhof, then Weissenbuehl, then Wabern. With
			// pageSize 2, page 0 holds the first two and page 1 holds the third.
			var firstPage = GetDialog("dlg_einzugsgebiet", ids, sortColumn: "einwohner", pageSize: 2, currentPage: 0);
			var secondPage = GetDialog("dlg_einzugsgebiet", ids, sortColumn: "einwohner", pageSize: 2, currentPage: 1);

			// TotalLength stays 3 on a page of 2, since it counts the whole result and not the
			// page.
			Assert.Equal(3, firstPage.TotalLength);
			Assert.Equal(new[] { Mattenhof, Weissenbuehl }, firstPage.ViewObjects.Select(viewObject => viewObject.Id));
			Assert.Equal(new[] { Wabern }, secondPage.ViewObjects.Select(viewObject => viewObject.Id));
		}

		[Fact]
		public void SortByAReferencedTableKeepsEveryRowThroughEachRelationAndEmptyLinks()
		{
			// a Haltung references two Haltungspunkte (von, nach); one Kontrolle has no Einzugsgebiet
			var haltungen = GetDialog("_sie_haltung", null, sortColumn: "bezeichnung", sortTable: "_sie_haltungspunkt");
			// Sorting uses bezeichnung of the referenced table and not of the dialog's table.
			var kontrollen = GetDialog("dlg_kontrolle", null, sortColumn: "bezeichnung", sortTable: "dlg_einzugsgebiet");

			// Three Haltungen come back, not six, although each one joins two Haltungspunkte.
			Assert.Equal(new[] { "cb000000-0000-4000-8000-000000000102", "cb000000-0000-4000-8000-000000000101", "cb000000-0000-4000-8000-000000000100" }, haltungen.ViewObjects.Select(viewObject => viewObject.Id));
			// The Kontrolle without an Einzugsgebiet (0004) is still listed and comes last.
			Assert.Equal(new[] { "44444444-0000-4000-8000-000000000003", "44444444-0000-4000-8000-000000000001", "44444444-0000-4000-8000-000000000002", "44444444-0000-4000-8000-000000000004" },
				kontrollen.ViewObjects.Select(viewObject => viewObject.Id));
		}

		[Fact]
		public void InsertDialogHoldsAnEmptyRowWithTheIdField()
		{
			var dialog = Content<ViewObjectGroup>(_controller.GetInsertDialog(new DialogRequestArguments { DatabaseAlias = Alias, TableName = "dlg_einzugsgebiet", IdColumn = "gid" }));

			// An insert dialog is one blank row: the gid is read-only, every value is null and no
			// parent groups are loaded.
			var row = Assert.Single(dialog.ViewObjects);
			Assert.True(Field(row, "gid").IsReadOnly);
			Assert.All(row.FieldGroup.FieldObjects, field => Assert.Null(field.Value));
			Assert.Empty(row.FieldGroup.ParentGroups);
		}

		[Fact]
		public void PermissionFollowsTheTreeSettingsRows()
		{
			var einzugsgebiet = Content<PermissionSet>(_controller.GetPermissionForTable(Alias, "dlg_einzugsgebiet"));
			var kontrolle = Content<PermissionSet>(_controller.GetPermissionForTable(Alias, "dlg_kontrolle"));

			// The assertions require Update, Insert and geometry digitizing on Einzugsgebiet, but
			// no Delete, while Kontrolle allows Delete.
			Assert.True(einzugsgebiet.Update && einzugsgebiet.Insert && einzugsgebiet.DigitizeGeometry);
			Assert.False(einzugsgebiet.Delete);
			Assert.True(kontrolle.Delete);
		}

		[Fact]
		public void SubtablesListTheControlsOfTheRow()
		{
			// Mattenhof has exactly one subtable, its Kontrollen, shown open as a list of two
			// rows.
			var subtable = Assert.Single(Content<IList<Subtable>>(_controller.GetSubtableDialogData(Alias, "dlg_einzugsgebiet", Mattenhof)));

			Assert.Equal("dlg_kontrolle", subtable.TableName);
			Assert.True(subtable.IsOpen && subtable.IsList);
			Assert.Equal(new[] { "Ablagerungen im Einlauf", "keine Maengel" }, subtable.ViewObjects.Select(viewObject => (string)Field(viewObject, "befund").Value).OrderBy(text => text));
		}

		[Fact]
		public void UpdateStoresAChangedValue()
		{
			var liebefeld = GetDialog("dlg_einzugsgebiet", Liebefeld).ViewObjects.Single();
			Field(liebefeld, "bemerkung").Value = "neu vermessen";
			// A polygon with a hole: the exterior ring has four positions and the hole has four,
			// each closed on its first position.
			Field(liebefeld, "perimeter").Value = "POLYGON Z ((2599800 1199900 0, 2599870 1199900 0, 2599835 1199960 0, 2599800 1199900 0), (2599830 1199910 0, 2599840 1199910 0, 2599835 1199920 0, 2599830 1199910 0))";

			Assert.IsType<OkNegotiatedContentResult<ViewObject>>(_controller.UpdateDialogByTableNameAndId(Alias, liebefeld));

			Assert.Equal("neu vermessen", Field(GetDialog("dlg_einzugsgebiet", Liebefeld).ViewObjects.Single(), "bemerkung").Value);
			// the boundary segments of both rings: three of the exterior ring, three of the hole
			var database = new QueryFactoryFactory().CreateQueryFactory("Npgsql", DatabaseConfigurationProvider.Get(Alias).ConnectionString);
			// Each closed ring of four positions gives three segments, so 3 + 3 = 6. count(*)
			// comes back as a long, hence 6L.
			Assert.Equal(6L, ((dynamic)database.Select("SELECT count(*) AS segments FROM dlg_einzugsgebiet_perimeter WHERE g5_gid_ = @gid", new { gid = Liebefeld }).Single()).segments);
		}

		[Fact]
		public void UpdateThatFailsInASubtableRowLeavesTheRowAsItWas()
		{
			var mattenhof = GetDialog("dlg_einzugsgebiet", Mattenhof).ViewObjects.Single();
			Field(mattenhof, "bemerkung").Value = "halb gespeichert";
			var controls = Content<IList<Subtable>>(_controller.GetSubtableDialogData(Alias, "dlg_einzugsgebiet", Mattenhof)).Single();
			// The value is 19 characters long, so only the subtable write fails, after the main
			// row's change to bemerkung has been sent.
			Field(controls.ViewObjects[0], "datum").Value = "2024-01-18T10:00:00"; // longer than the column's 14 characters
			mattenhof.SubTables.Add(controls);

			// Any exception is accepted; what matters is the state left afterwards.
			Assert.ThrowsAny<Exception>(() => _controller.UpdateDialogByTableNameAndId(Alias, mattenhof));

			// Mischsystem is Mattenhof's stored bemerkung, so finding it here shows the main row
			// was rolled back together with the failed subtable row.
			Assert.Equal("Mischsystem", Field(GetDialog("dlg_einzugsgebiet", Mattenhof).ViewObjects.Single(), "bemerkung").Value);
		}

		/// <summary>
		/// The cases are an empty required text, a population outside its limits, and a polygon
		/// whose edges cross each other.
		/// </summary>
		[Theory]
		[InlineData("bezeichnung", "", ValidationError.Required)]
		[InlineData("einwohner", 200000, ValidationError.Limits)]
		[InlineData("perimeter", "POLYGON ((2600000 1200000, 2600050 1200050, 2600050 1200000, 2600000 1200050, 2600000 1200000))", ValidationError.WktIsInvalid)]
		public void UpdateOfAnInvalidValueAnswers422(string field, object value, ValidationError error)
		{
			var wabern = GetDialog("dlg_einzugsgebiet", Wabern).ViewObjects.Single();
			Field(wabern, field).Value = value;

			// Invalid values come back as a 422 carrying the list of validation results, not as an
			// exception.
			var result = Assert.IsType<NegotiatedContentResult<IList<ValidationResult>>>(_controller.UpdateDialogByTableNameAndId(Alias, wabern));

			Assert.Equal((HttpStatusCode)422, result.StatusCode);
			Assert.Contains(result.Content, validation => validation.Error == error && validation.FieldObject.DbName == field);
			// Reading the row again shows that the rejected value was never written.
			Assert.NotEqual(value, Field(GetDialog("dlg_einzugsgebiet", Wabern).ViewObjects.Single(), field).Value);
		}

		[Fact]
		public void InsertCreatesARowWithANewGidAndLinksItsSubtableRows()
		{
			var row = Content<ViewObjectGroup>(_controller.GetInsertDialog(new DialogRequestArguments { DatabaseAlias = Alias, TableName = "dlg_einzugsgebiet", IdColumn = "gid" })).ViewObjects.Single();
			Field(row, "bezeichnung").Value = "Neubau";
			// Weissenbuehl's Kontrollen subtable is attached to the new row; inserting it moves
			// that row's link to the new Einzugsgebiet.
			var controlsOfWeissenbuehl = Content<IList<Subtable>>(_controller.GetSubtableDialogData(Alias, "dlg_einzugsgebiet", Weissenbuehl)).Single();
			row.SubTables.Add(controlsOfWeissenbuehl);

			var inserted = Content<ViewObject>(_controller.InsertDialogByTableName(Alias, row));

			var gid = inserted.FieldGroup.GID;
			Assert.Equal("Neubau", Field(GetDialog("dlg_einzugsgebiet", gid).ViewObjects.Single(), "bezeichnung").Value);
			var linked = Assert.Single(Content<IList<Subtable>>(_controller.GetSubtableDialogData(Alias, "dlg_einzugsgebiet", gid)));
			// 0003 is Weissenbuehl's only Kontrolle; it now belongs to the new row, and
			// Weissenbuehl's list is empty.
			Assert.Equal("44444444-0000-4000-8000-000000000003", Assert.Single(linked.ViewObjects).Id);
			Assert.Empty(Content<IList<Subtable>>(_controller.GetSubtableDialogData(Alias, "dlg_einzugsgebiet", Weissenbuehl)).Single().ViewObjects);
		}
	}
}
