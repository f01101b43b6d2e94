/*
 * Calls ReportController.GetReport directly rather than over HTTP, with a controller resolved from
 * StartedConfiguration, which runs the web app's Startup once for the class through IClassFixture.
 * Each test asks for a report alias, the geosconnect database and a row id. It unwraps the
 * OkNegotiatedContentResult<IReport>, casts its content to the concrete report type and compares
 * the fields with the sample rows. Child lists are turned into strings and sorted before
 * comparison, so the order the database returns them in does not matter. The last two tests cover
 * an alias the controller does not map and an id that matches no row.
 */
using System.Linq;
using System.Net;
using System.Web.Http.Results;
using Garrolor.CH.GeosProServicesApi.Domain.Dto;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Flaechenverzeichnis;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Schachtprotokoll;
using Garrolor.CH.GeosProServicesApi.WebAPI.Controllers;
using Xunit;

namespace Garrolor.CH.GeosProServicesApi.Tests
{
	/// <summary>The report data of the sample rows (data/reports.sql), through the controller of the program's kernel.</summary>
	public class ReportTests : IClassFixture<StartedConfiguration>
	{
		/// <summary>
		/// Database alias passed to every GetReport call.
		/// </summary>
		private const string Database = "geosconnect";

		/// <summary>
		/// xUnit builds a new instance for each test, but each one resolves its controller from the
		/// same shared StartedConfiguration.
		/// </summary>
		private readonly ReportController _controller;

		public ReportTests(StartedConfiguration started)
		{
			// Resolve also gives the controller an empty HttpRequestMessage and the started
			// HttpConfiguration, which the result types need.
			_controller = started.Resolve<ReportController>();
		}

		private T GetReport<T>(string reportAlias, string id) where T : IReport
		{
			// Two checks: the first fails when the controller answers with an error result, the
			// second when the content is another report type; IsType demands the exact type, not a
			// subclass.
			var result = Assert.IsType<OkNegotiatedContentResult<IReport>>(_controller.GetReport(reportAlias, Database, id));
			return Assert.IsType<T>(result.Content);
		}

		[Fact]
		public void FlaechenverzeichnisOfParcel1234()
		{
			var report = GetReport<ReportFlaechenverzeichnis>("flaechenverzeichnis", "a2000000-0000-4000-8000-000000000001");

			Assert.Equal("1234", report.GrundstuecksNr);
			Assert.Equal("Liegenschaft", report.GrundstuecksArt);
			Assert.Equal("gueltig", report.Gueltigkeit);
			// The land-register area is whole square metres (812), while the technical area keeps
			// its decimal (811.6).
			Assert.Equal(812, report.FlaecheGrundbuch);
			Assert.Equal(811.6, report.TechnischeFlaeche);
			Assert.Equal(new System.DateTime(2023, 9, 15), report.DatumLetzteAenderung);
			Assert.Equal("12", report.PlanNr);
			Assert.Equal("Mattenhof", report.Flurname);
			Assert.Equal("2023-017", report.MutationsNr);
			Assert.Equal("Miteigentum", report.Eigentumsform);
			Assert.Equal(new System.DateTime(2019, 3, 1), report.LetzteHandaenderung);

			// Owners are flattened to "Nummer Anschrift Anteile" and sorted, so three owners with
			// shares 1/2, 1/4 and 1/4 compare regardless of row order.
			Assert.Equal(new[] { "E-101 Muster Hans 1/2", "E-102 Muster Anna 1/4", "E-103 Eigentümer von Grundstück 1235 1/4" },
				report.Eigentuemer.Select(owner => $"{owner.Nummer} {owner.Adresse.Anschrift} {owner.Anteile}").OrderBy(owner => owner));
			var hans = report.Eigentuemer.Single(owner => owner.Nummer == "E-101");
			Assert.Equal("Schwarztorstrasse 12, 3007 Bern", $"{hans.Adresse.Strasse} {hans.Adresse.HausNr}, {hans.Adresse.Postleitzahl} {hans.Adresse.Ort}");

			// Null values interpolate as empty strings, which is why two entries end in spaces;
			// e.g. "befestigt.Strasse_Weg 112  " has neither Nummer nor Objektname.
			Assert.Equal(new[] { "befestigt.Strasse_Weg 112  ", "Gebaeude 180 G-501 ", "humusiert.Gartenanlage 520  Hausgarten" },
				report.Bodenbedeckungen.Select(cover => $"{cover.Art} {cover.Flaeche} {cover.Nummer} {cover.Objektname}").OrderBy(cover => cover));
			// Assert.Single fails unless there is exactly one building and returns it for the
			// field checks.
			var gebaeude = Assert.Single(report.Gebaeude);
			Assert.Equal("G-501 190123456 Schwarztorstrasse 12 180", $"{gebaeude.Nummer} {gebaeude.EGID} {gebaeude.Adresse.Strasse} {gebaeude.Adresse.HausNr} {gebaeude.Flaeche}");
			var einzelobjekt = Assert.Single(report.Einzelobjekte);
			Assert.Equal("EO-7 Stuetzmauer Mauer", $"{einzelobjekt.Nummer} {einzelobjekt.Name} {einzelobjekt.Art}");
			var anmerkung = Assert.Single(report.Anmerkungen);
			Assert.Equal("Baulinie: Baulinie Schwarztorstrasse", $"{anmerkung.Art}: {anmerkung.Bemerkung}");
			// Free-text remarks are plain strings, sorted before comparison.
			Assert.Equal(new[] { "Fusswegrecht zugunsten Nr. 1235", "Grenzbereinigung mit Nr. 1235 pendent" }, report.BemerkungsBeschriebe.OrderBy(remark => remark));

			Assert.Equal("Bern", report.Herausgeber.Gemeinde);
			// The four publisher lines are compared together, so a line landing in the wrong slot
			// fails.
			Assert.Equal(new[] { "Geometer AG", "Bahnhofplatz 1", "3011 Bern", "031 123 45 67" },
				new[] { report.Herausgeber.Buero1, report.Herausgeber.Buero2, report.Herausgeber.Buero3, report.Herausgeber.Buero4 });
		}

		[Fact]
		public void FlaechenverzeichnisOfAParcelWithoutGroundCoverListsNone()
		{
			// A parcel with no ground-cover rows; Assert.Empty needs an empty collection here, and
			// a null list would make it throw.
			var report = GetReport<ReportFlaechenverzeichnis>("flaechenverzeichnis", "a2000000-0000-4000-8000-000000000003");

			Assert.Equal("1236", report.GrundstuecksNr);
			Assert.Empty(report.Bodenbedeckungen);
		}

		[Fact]
		public void SchachtprotokollOfNormschachtKS101()
		{
			// Alias schachtprotokollNS reads the _sie_normschacht table, as the TableName assert
			// below shows.
			var report = GetReport<ReportSchachtprotokoll>("schachtprotokollNS", "c4000000-0000-4000-8000-000000000001");

			Assert.Equal("_sie_normschacht", report.TableName);
			Assert.Equal("c4000000-0000-4000-8000-000000000001", report.Gid);
			Assert.Equal("KS 101", report.Bezeichnung);
			Assert.Equal("Schwarztorstrasse 12", report.Standortname);
			Assert.Equal("Tauchbogen 2021 ersetzt", report.Bemerkung);
			Assert.Equal(1968, report.Baujahr);
			Assert.Equal("in_Betrieb", report.Status);
			Assert.Equal(1000, report.Dimension1);
			Assert.Equal(1000, report.Dimension2);
			Assert.Equal("Kontrollschacht", report.Funktion);
			Assert.Equal("Beton", report.Material);
			Assert.Equal("mittelfristig", report.Sanierungsbedarf);
			Assert.Equal("Z3", report.BaulicherZustand);
			Assert.Equal("Tiefbauamt Bern", report.Datenherr);
			Assert.Equal("Geometer AG", report.Datenlieferant);
			// The report carries the date of the last change, compared as a DateTime.
			Assert.Equal(new System.DateTime(2024, 2, 5), report.LetzteAenderung);
			Assert.Equal("Einwohnergemeinde Bern", report.Eigentuemer);
			Assert.Equal("Abwasserverband Region Bern", report.Betreiber);

			var knoten = Assert.Single(report.Abwasserknoten);
			// The coordinates and heights are interpolated with the current culture, so these
			// expected strings assume a '.' decimal separator.
			Assert.Equal("K 101 2600410.25 1199520.5 540.12", $"{knoten.Bezeichnung} {knoten.Lage.X} {knoten.Lage.Y} {knoten.Sohlenkote}");
			var deckel = Assert.Single(report.Deckel);
			Assert.Equal("D 101 rund 600 Guss 542.85", $"{deckel.Bezeichnung} {deckel.Deckelform} {deckel.Durchmesser} {deckel.Material} {deckel.Kote}");
			Assert.Equal(new[] { "Leiter KS 101 Leiter", "Steigeisen KS 101 Steigeisen" },
				report.Einstiegshilfe.Select(hilfe => $"{hilfe.Bezeichnung} {hilfe.Art}").OrderBy(hilfe => hilfe));
			// Each inlet or outlet is flattened with its height-to-width ratio; here both are
			// circular profiles with ratio 1.
			Assert.Equal(new[] { "H 100 540.2 Steinzeug 300 1 Kreisprofil", "H 101 540.12 Beton_Normalbeton 450 1 Kreisprofil" },
				report.EinAuslauf.Select(lauf => $"{lauf.Bezeichnung} {lauf.Kote} {lauf.Material} {lauf.LichteHoehe} {lauf.HoehenBreitenVerhaeltnis} {lauf.Profiltyp}").OrderBy(lauf => lauf));
		}

		[Fact]
		public void SchachtprotokollOfSpezialbauwerkRUe7()
		{
			// Alias schachtprotokollSBW reads _sie_spezialbauwerk through the same report type.
			var report = GetReport<ReportSchachtprotokoll>("schachtprotokollSBW", "c5000000-0000-4000-8000-000000000001");

			Assert.Equal("_sie_spezialbauwerk", report.TableName);
			Assert.Equal("RUe 7", report.Bezeichnung);
			Assert.Equal("Eigerplatz", report.Standortname);
			// Missing values stay null rather than becoming empty strings or zero, as the
			// Dimension1 check below also shows.
			Assert.Null(report.Bemerkung);
			Assert.Equal(1985, report.Baujahr);
			Assert.Equal("Regenueberlauf", report.Funktion);
			Assert.Null(report.Dimension1);
			Assert.Equal("keiner", report.Sanierungsbedarf);
			Assert.Equal("Z2", report.BaulicherZustand);
			Assert.Equal(new System.DateTime(2023, 11, 20), report.LetzteAenderung);
			Assert.Equal("Abwasserverband Region Bern", report.Eigentuemer);
			Assert.Equal("Muster Immobilien AG", report.Betreiber);

			var knoten = Assert.Single(report.Abwasserknoten);
			Assert.Equal("K 102 2600455 1199490 539.6", $"{knoten.Bezeichnung} {knoten.Lage.X} {knoten.Lage.Y} {knoten.Sohlenkote}");
			var deckel = Assert.Single(report.Deckel);
			Assert.Equal("D 102 eckig 800 Beton 542.1", $"{deckel.Bezeichnung} {deckel.Deckelform} {deckel.Durchmesser} {deckel.Material} {deckel.Kote}");
			var einstiegshilfe = Assert.Single(report.Einstiegshilfe);
			Assert.Equal("Leiter RUe 7 Leiter", $"{einstiegshilfe.Bezeichnung} {einstiegshilfe.Art}");
			// The egg profile has ratio 1.5 against the circular profile's 1.
			Assert.Equal(new[] { "H 101 539.7 Beton_Normalbeton 450 1 Kreisprofil", "H 102 539.6 Beton_Normalbeton 600 1.5 Eiprofil" },
				report.EinAuslauf.Select(lauf => $"{lauf.Bezeichnung} {lauf.Kote} {lauf.Material} {lauf.LichteHoehe} {lauf.HoehenBreitenVerhaeltnis} {lauf.Profiltyp}").OrderBy(lauf => lauf));
		}

		[Fact]
		public void UnknownReportAliasIsABadRequest()
		{
			// An alias the controller does not map gives a BadRequestErrorMessageResult, whose
			// message names the alias.
			var result = Assert.IsType<BadRequestErrorMessageResult>(_controller.GetReport("grundbuchauszug", Database, "a2000000-0000-4000-8000-000000000001"));

			Assert.Contains("report alias grundbuchauszug not mapped", result.Message);
		}

		[Theory]
		[InlineData("flaechenverzeichnis")]
		[InlineData("schachtprotokollNS")]
		[InlineData("schachtprotokollSBW")]
		public void UnknownIdGivesAnEmptyReport(string reportAlias)
		{
			// An id that matches no row still gives 200 OK with an empty report, not an error.
			var result = Assert.IsType<OkNegotiatedContentResult<IReport>>(_controller.GetReport(reportAlias, Database, "ffffffff-0000-4000-8000-000000000000"));

			// Switches on the concrete report type: each branch checks that a key field is null
			// and a child list is empty, and any other content fails the test.
			switch (result.Content)
			{
				case ReportFlaechenverzeichnis flaechenverzeichnis:
					Assert.Null(flaechenverzeichnis.GrundstuecksNr);
					Assert.Empty(flaechenverzeichnis.Eigentuemer);
					break;
				case ReportSchachtprotokoll schachtprotokoll:
					Assert.Null(schachtprotokoll.Bezeichnung);
					Assert.Empty(schachtprotokoll.Abwasserknoten);
					break;
				default:
					Assert.Fail("no report");
					break;
			}
		}
	}
}
