/*
 * Tests each dialog validator alone and as the whole ValidationService chain, against ViewObjects
 * built by Row. Row starts from a valid dlg_einzugsgebiet row and overrides chosen fields. Field
 * builds each FieldObject with the type, read-only and required flags, geometry topology and point
 * limits from RulesSample.Schema. Most validators read the model through RulesSample.Provider, but
 * WktValidator also asks the geosconnect database through the PostGis provider, so those tests
 * need that database. Errors reduces results to (error, column) pairs for comparison.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.GeosProServicesApi.Providers.Dialog;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Dialog;
using Garrolor.CH.GeosProServicesApi.Validation;
using Garrolor.CH.GeosProServicesApi.Validation.Validators;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Common;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Spatial;
using Garrolor.CH.Utils.Sql.SqlKata.Factories;
using Xunit;

namespace Garrolor.CH.GeosProServicesApi.Tests
{
	/// <summary>The validators of a stored dialog (PUT/POST api/Dialog/{alias}) over rows of the sample table dlg_einzugsgebiet.</summary>
	public class ValidatorTests
	{
		private const string Table = "dlg_einzugsgebiet";
		/// <summary>
		/// A 100 by 100 square with z values, valid for the perimeter column.
		/// </summary>
		private const string Polygon = "POLYGON Z ((2600000 1200000 0, 2600100 1200000 0, 2600100 1200100 0, 2600000 1200100 0, 2600000 1200000 0))";
		/// <summary>
		/// The square's centre point, inside the lage column's coordinate limits.
		/// </summary>
		private const string Point = "POINT Z (2600050 1200050 0)";

		/// <summary>
		/// Built once in the static initialiser and shared by every WKT check, including the chain.
		/// </summary>
		private static readonly IGeometryValidationProvider PostGis = new GeometryValidationProviderFactory().CreateProvider("geosconnect");

		[Fact]
		public void ValidRowPassesTheWholeChain()
		{
			Assert.Empty(Chain().Validate(Row()));
		}

		[Fact]
		public void BreakingValidatorEndsTheChainWithItsResults()
		{
			// Three faults, but the required-field error on bezeichnung breaks the chain, so the
			// data-type and geometry faults are never reported.
			var results = Chain().Validate(Row(("bezeichnung", null), ("einwohner", "viele"), ("lage", "LINESTRING(2600000 1200000, 2600100 1200100)")));

			Assert.Equal(new[] { (ValidationError.Required, "bezeichnung") }, Errors(results));
		}

		[Fact]
		public void ContinuingValidatorLetsTheChainGoOn()
		{
			// The limits error on 100001 lets the chain go on, while the geometry-type error ends
			// it.
			var results = Chain().Validate(Row(("einwohner", 100001), ("lage", "LINESTRING(2600000 1200000, 2600100 1200100)")));

			// the geometry type error breaks before the EPoint validator would refuse the line's coordinates
			Assert.Equal(new[] { (ValidationError.Limits, "einwohner"), (ValidationError.GeometryType, "lage") }, Errors(results));
		}

		[Fact]
		public void NotNullRefusesAMissingViewObject()
		{
			// A null view yields a single Null result, with no field attached.
			Assert.Equal(ValidationError.Null, Assert.Single(new NotNullValidator().Validate(null)).Error);
		}

		[Theory]
		[InlineData("bezeichnung", null, true)]
		[InlineData("bezeichnung", " ", true)]
		[InlineData("bezeichnung", "Aare", false)]
		[InlineData("bemerkung", null, false)]
		[InlineData("gid", null, false)]
		public void RequiredFieldsMustHoldAValueUnlessReadOnly(string field, string value, bool refused)
		{
			var results = new RequiredFieldsValidator(RulesSample.Provider).Validate(Row((field, value)));

			Assert.Equal(refused ? new[] { (ValidationError.Required, field) } : new (ValidationError, string)[0], Errors(results));
		}

		[Fact]
		public void ParentGroupsAreValidatedToo()
		{
			// A parent group of dlg_gemeinde with an empty name; its error names the parent's
			// table and column, while FriendlyTableName stays the view's name.
			var gemeinde = new FieldGroup("1", "1", "gid", "dlg_gemeinde", new List<FieldObject> { Field("dlg_gemeinde", "name", ""), Field("dlg_gemeinde", "bfsnr", 351) }, null);

			var result = Assert.Single(new RequiredFieldsValidator(RulesSample.Provider).Validate(Row(new List<FieldGroup> { gemeinde })));

			Assert.Equal(("dlg_gemeinde", "name", "Einzugsgebiet"), (result.FieldObject.TableName, result.FieldObject.DbName, result.FriendlyTableName));
		}

		[Theory]
		[InlineData("einwohner", 1200, null)]
		[InlineData("einwohner", "1200", null)]
		[InlineData("einwohner", "viele", "Int32")]
		[InlineData("einwohner", "12.5", "Int32")]
		[InlineData("bezeichnung", 5, "String")]
		[InlineData("einwohner", null, null)]
		public void DataTypeMustMatchTheModelOrParseAsNumber(string field, object value, string expectedType)
		{
			var results = new DataTypeValidator().Validate(Row((field, value)));

			Assert.Equal(expectedType == null ? new string[0] : new[] { expectedType }, results.Select(result => (string)result.Expected.Single()));
		}

		[Theory]
		[InlineData(0, false)]
		[InlineData(100000, false)]
		[InlineData(100001, true)]
		[InlineData(-1, true)]
		public void NumbersMustLieWithinTheModelLimitsInclusive(int einwohner, bool refused)
		{
			var results = new LimitsValidator(RulesSample.Provider).Validate(Row(("einwohner", einwohner)));

			Assert.Equal(refused ? new[] { new object[] { 0.0, 100000.0 } } : new object[0][], results.Select(result => result.Expected.ToArray()));
		}

		[Theory]
		[InlineData("lage", null, "LINESTRING(2600000 1200000, 2600100 1200100)", "Point has forbidden elements")]
		[InlineData("perimeter", null, "POINT(2600000 1200000)", "Polygon has forbidden elements")]
		[InlineData("perimeter", "eTopoPoly", "LINESTRING(2600000 1200000, 2600100 1200100)", null)]
		[InlineData("perimeter", "eTopoPoly", Polygon, "LineString has forbidden elements")]
		[InlineData("perimeter", "", Polygon, "Unknown geometry type")]
		public void GeometryTypeMustFitThePointOrTheTopology(string field, string topo, string wkt, string expected)
		{
			var view = Row((field, wkt));
			// Always takes perimeter, so for lage cases the setup changes perimeter while lage
			// gets the WKT.
			var geometry = view.FieldGroup.FieldObjects.Single(fieldObject => fieldObject.DbName == "perimeter");
			geometry.EGeometry = topo == null ? geometry.EGeometry : topo == "" ? null : new EGeometry { Dim = 2, Topo = topo };

			var results = new GeometryTypeValidator(RulesSample.Provider).Validate(view);

			Assert.Equal(expected == null ? new string[0] : new[] { expected }, results.Select(result => (string)result.Expected[0]));
		}

		[Theory]
		[InlineData("perimeter", "POLYGON((2600000 1200000, 2600100 1200100, 2600100 1200000, 2600000 1200100, 2600000 1200000))", true)]
		[InlineData("perimeter", "POLYGON((2600000 1200000", true)]
		[InlineData("lage", "", false)]
		[InlineData("bezeichnung", "POLYGON((2600000 1200000", false)]
		public void GeometriesMustBeValidForPostGis(string field, string wkt, bool refused)
		{
			var results = new WktValidator(RulesSample.Provider, PostGis).Validate(Row((field, wkt)));

			Assert.Equal(refused ? new[] { (ValidationError.WktIsInvalid, field) } : new (ValidationError, string)[0], Errors(results));
		}

		[Fact]
		public void AnUnreachableDatabaseIsNoInvalidGeometry()
		{
			// A database on port 1 cannot be reached.
			var offline = new GeometryValidationProvider(new QueryFactoryFactory().CreateQueryFactory("Npgsql", "Host=localhost;Port=1;Database=geosconnect;Username=geos;Password=geos"), DatabaseType.PostGreSQL);

			// The unreachable database must raise an exception rather than report the geometry as
			// invalid.
			Assert.ThrowsAny<Exception>(() => new WktValidator(RulesSample.Provider, offline).Validate(Row()));
		}

		[Theory]
		[InlineData("POINT(2400000 1200000)", "X coordinate is out of range")]
		[InlineData("POINT(2600000 1400000)", "Y coordinate is out of range")]
		[InlineData("POINT(x y)", "Point invalid coordinates")]
		[InlineData("POINT(2600000)", "Point invalid coordinates")]
		public void PointMustLieWithinTheModelCoordinates(string wkt, string expected)
		{
			var results = new EPointValidator(RulesSample.Provider).Validate(Row(("lage", wkt)));

			Assert.Equal(new[] { expected }, results.Select(result => (string)result.Expected[0]));
		}

		[Fact]
		public void PointDecimalsAreReadTheSameUnderAnyCulture()
		{
			var culture = CultureInfo.CurrentCulture;
			// de-DE uses a comma as decimal separator, yet the dotted coordinates must still pass.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Empty(new EPointValidator(RulesSample.Provider).Validate(Row(("lage", "POINT(2600000.5 1200000.5)"))));
			}
			finally
			{
				// Restored in finally so later tests keep the original culture even if the assert
				// fails.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ModelValidatorsReportATableMissingFromTheModel()
		{
			// A table the model does not know, with no field objects.
			var view = new ViewObject { Name = "Unbekannt", FieldGroup = new FieldGroup("1", "1", "gid", "dlg_unbekannt", null, null) };
			// Only the validators built with RulesSample.Provider are listed, and each must give a
			// single Internal result naming the table.
			var validators = new IValidator[] { new RequiredFieldsValidator(RulesSample.Provider), new LimitsValidator(RulesSample.Provider), new GeometryTypeValidator(RulesSample.Provider), new WktValidator(RulesSample.Provider, PostGis), new EPointValidator(RulesSample.Provider) };

			Assert.All(validators, validator =>
			{
				var result = Assert.Single(validator.Validate(view));
				Assert.Equal(ValidationError.Internal, result.Error);
				Assert.Contains("'dlg_unbekannt'", result.Message);
			});
		}

		/// <summary>The validators in the order that DialogController.ValidateViewObject runs them.</summary>
		private static ValidationService Chain()
		{
			// The order matters because a breaking validator ends the chain, as the breaking and
			// continuing tests show.
			return new ValidationService(new List<IValidator>
			{
				new NotNullValidator(), new RequiredFieldsValidator(RulesSample.Provider), new DataTypeValidator(), new LimitsValidator(RulesSample.Provider),
				new GeometryTypeValidator(RulesSample.Provider), new WktValidator(RulesSample.Provider, PostGis), new EPointValidator(RulesSample.Provider)
			});
		}

		/// <summary>A valid row of dlg_einzugsgebiet as the dialog sends it back, with the given values changed.</summary>
		private static ViewObject Row(params (string field, object value)[] changes)
		{
			return Row(null, changes);
		}

		private static ViewObject Row(IList<FieldGroup> parentGroups, params (string field, object value)[] changes)
		{
			// Defaults of a valid row; the changes overwrite these keys or add new ones.
			var values = new Dictionary<string, object>
			{
				["gid"] = "33333333-0000-4000-8000-000000000001", ["bezeichnung"] = "Aare", ["bemerkung"] = null, ["einwohner"] = 1200, ["status"] = 1,
				["perimeter"] = Polygon, ["lage"] = Point, ["gemeinderef"] = "11111111-0000-4000-8000-000000000001", ["nutzungsartref"] = "22222222-0000-4000-8000-000000000001"
			};
			foreach (var (field, value) in changes)
			{
				values[field] = value;
			}
			// Every value, default or changed, becomes a field object of dlg_einzugsgebiet.
			var fields = values.Select(pair => Field(Table, pair.Key, pair.Value)).ToList();
			return new ViewObject { Id = (string)values["gid"], Topic = "10", Name = "Einzugsgebiet", FieldGroup = new FieldGroup((string)values["gid"], (string)values["gid"], "gid", Table, fields, parentGroups) };
		}

		/// <summary>A field object of a model column, as ViewObjectConverter makes it.</summary>
		private static FieldObject Field(string table, string column, object value)
		{
			// Looks up the column's model entry by table and column name.
			var schema = RulesSample.Schema(table).Columns[column];
			return new FieldObject
			{
				TableName = table, DbName = column, Name = column, Label = column, Value = value,
				Type = GeosProConstants.TypeLookup[schema.Type], InterlisType = schema.Type, IsReadOnly = schema.IsReadonly, IsRequired = schema.IsRequired,
				EGeometry = schema.EGeometry == null ? null : new EGeometry { Dim = schema.EGeometry.Dim, Topo = schema.EGeometry.Topo, LineType = schema.EGeometry.LineType },
				EPoint = schema.EPoint == null ? null : new EPoint { Xmin = schema.EPoint.Xmin, Xmax = schema.EPoint.Xmax, Ymin = schema.EPoint.Ymin, Ymax = schema.EPoint.Ymax }
			};
		}

		private static IEnumerable<(ValidationError, string)> Errors(IEnumerable<ValidationResult> results)
		{
			// FieldObject is null for results tied to no field, such as Null, so the pair carries
			// a null column name.
			return results.Select(result => (result.Error, result.FieldObject?.DbName));
		}
	}
}
