/*
 * Turns a flat list of dynamic query rows into one land-area register report, where the same
 * parcel, owner, land cover, building, annotation, remark or single object can appear on many
 * rows. Header fields come from the first row. Each list is built by filtering rows that have a
 * given identifier, grouping on it and keeping the first row of each group. Owners are split in
 * two: rows with an owner reference become person entries, and rows with an entitled-parcel
 * reference become entries naming that parcel. Every column is read first in mixed case and then
 * in lower case, so either spelling from the query source is accepted. Enum codes are resolved to
 * names through schemas fetched by name, and the issuer block comes from the report settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Dto;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Flaechenverzeichnis;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.Utils.GeosPro.DataTypes;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters
{
    public partial class FlaechenverzeichnisConverter : IReportConverter
    {
        /// <summary>
        /// queryResult must not be null. Every element is treated as dynamic, so a misspelled
        /// column name fails only at run time. reportSettings is first dereferenced when the issuer
        /// block is built, after all lists are filled.
        /// </summary>
        public IReport ConvertReport(IDictionary<string, TableSchema> schemas, G5TableSettings reportSettings, IList<dynamic> queryResult)
        {
            //Wenn keine Resultate vorhanden sind, dann kann der Rest nicht konvertiert
            //werden, somit wird ein leere Flaechenverzeichnis Report zurueck gegeben.
            if (!queryResult.Any())
            {
                // Returns before any schema lookup or settings access, so an empty result never
                // touches schemas or reportSettings. None of the report's properties are assigned
                // on this path.
                return new ReportFlaechenverzeichnis();
            }

            //Bestimmte Schemas vom Dictionary holen
            var grundstueckSchema = _sources.GetSchemaForName(schemas, _flaechenverzeichnisConstants.Grundstueck);
            // The share schema resolves Eigentumsform from the share row. That row is the first
            // one where both the owner reference and the entitled-parcel reference are null, or
            // else the first row of the result.
            var anteileSchema = _sources.GetSchemaForName(schemas, _flaechenverzeichnisConstants.Anteile);
            // The land-cover, annotation and single-object schemas are each used by exactly one
            // ResolveEnum call further down, always with the shared Art constant as the field
            // name.
            var kulturartenSchema = _sources.GetSchemaForName(schemas, _flaechenverzeichnisConstants.Kulturarten);
            var anmerkungSchema = _sources.GetSchemaForName(schemas, _flaechenverzeichnisConstants.Anmerkung);
            var einzelobjektSchema = _sources.GetSchemaForName(schemas, _flaechenverzeichnisConstants.Einzelobjekt);

            //Den ersten Grundstueck-Datensatz holen
            var grundstueckRecord = queryResult[0];
            //Den Anteile-Datensatz holen
            var anteilRecord = queryResult.FirstOrDefault(
                                   (record) => (record.AnteileEigentuemerRef ?? record.anteileeigentuemerref) == null && (record.AnteileBerechtigtGSRef ?? record.anteileberechtigtgsref) == null) ??
                               grundstueckRecord;
            //Den ReportFlaechenverzeichnis erstellen
            var report = new ReportFlaechenverzeichnis
            {
                Gueltigkeit = SchemaUtils.ResolveEnum(grundstueckSchema, _flaechenverzeichnisConstants.Gueltigkeit, grundstueckRecord.GrundstueckGueltigkeit ?? grundstueckRecord.grundstueckgueltigkeit)?
                    .Name,
                GrundstuecksNr = grundstueckRecord.GrundstueckNummer ?? grundstueckRecord.grundstuecknummer,
                GrundstuecksArt = SchemaUtils.ResolveEnum(grundstueckSchema, _flaechenverzeichnisConstants.Art, grundstueckRecord.GrundstueckArt ?? grundstueckRecord.grundstueckart)?.Name,
                DatumLetzteAenderung = GeosProDateConverter.ConvertToDateTime(grundstueckRecord.GrundstueckDatumLetzteAenderung ?? grundstueckRecord.grundstueckdatumletzteaenderung ?? string.Empty),
                PlanNr = grundstueckRecord.PlanNummer ?? grundstueckRecord.plannummer,
                FlaecheGrundbuch = grundstueckRecord.GrundstueckFlaechenmass ?? grundstueckRecord.grundstueckflaechenmass,
                TechnischeFlaeche = grundstueckRecord.GrundstueckTechnFlaeche ?? grundstueckRecord.grundstuecktechnflaeche,
                Flurname = grundstueckRecord.FlurnameName ?? grundstueckRecord.flurnamename,
                LetzteHandaenderung = GeosProDateConverter.ConvertToDateTime(grundstueckRecord.AnteileDatumHandAenderung ?? grundstueckRecord.anteiledatumhandaenderung ?? string.Empty),
                Eigentumsform = SchemaUtils.ResolveEnum(anteileSchema, _flaechenverzeichnisConstants.Art, anteilRecord?.AnteileArt ?? anteilRecord?.anteileart)?.Name
            };

            //Die Datablocks holen
            report.Eigentuemer = queryResult.Where((record) => (record.AnteileEigentuemerRef ?? record.anteileeigentuemerref) != null).
                    GroupBy((record) => record.EigentuemerNummer ?? record.eigentuemernummer).
                    Select((group) => group.First()).
                    Select(
                        (record) => new Eigentuemer
                        {
                            Nummer = record.EigentuemerNummer ?? record.eigentuemernummer,
                            Adresse = new Adresse
                            {
                                Anschrift = string.Format("{0} {1}", record.EigentuemerName ?? record.eigentuemername,
                                    record.EigentuemerVorname ?? record.eigentuemervorname),
                                Strasse = record.EigentuemerStrasse ?? record.eigentuemerstrasse,
                                HausNr = record.EigentuemerHausnummer ?? record.eigentuemerhausnummer,
                                Ort = record.EigentuemerOrtschaft ?? record.eigentuemerortschaft,
                                Postleitzahl = record.EigentuemerPLZ ?? record.eigentuemerplz
                            },
                            Anteile = string.Format("{0}/{1}", record.AnteileZaehler ?? record.anteilezaehler, record.AnteileNenner ?? record.anteilenenner)
                        }).Concat(queryResult.Where(
                (record) => (record.AnteileBerechtigtGSRef ?? record.anteileberechtigtgsref) != null)
                    .GroupBy((record) => record.AnteileGID ?? record.anteilegid)
                    .Select((group) => group.First())
                    .Select(
                        (record) => new Eigentuemer
                        {
                            Nummer = record.EigentuemerBerechtigtNummer ?? record.eigentuemerberechtigtnummer,
                            Adresse = new Adresse
                            {
                                Anschrift = string.Format("Eigentümer von Grundstück {0}", record.GrundstueckBerechtigtNummer ?? record.grundstueckberechtigtnummer)
                            },
                            Anteile = string.Format("{0}/{1}", record.AnteileZaehler ?? record.anteilezaehler, record.AnteileNenner ?? record.anteilenenner)
                        })).
                ToList();

            // Land covers get one entry per distinct land-cover ID, and rows without that ID are
            // dropped. Nummer is read from the building-number column of the group's first row, so
            // it depends on which row comes first. For example, rows (K1, G7), (K1, G8) and (K2,
            // null) give K1 with number G7 and K2 with no number.
            report.Bodenbedeckungen = queryResult.Where(
                (record) => (record.KulturartenID ?? record.kulturartenid) != null).GroupBy((record) => (record.KulturartenID ?? record.kulturartenid)).Select((group) =>
            {
                // GroupBy never yields an empty group, so First cannot throw here. The same holds
                // for the other groupings below.
                var record = group.First();
                return new Bodenbedeckung {
                    Art = SchemaUtils.ResolveEnum(kulturartenSchema, _flaechenverzeichnisConstants.Art, record.KulturartenArt ?? record.kulturartenart)?.Name,
                    Nummer = record.GebaeudenummerNummer ?? record.gebaeudenummernummer,
                    Flaeche = record.KulturartenFlaechenmass ?? record.kulturartenflaechenmass,
                    Objektname = record.ObjektnameName ?? record.objektnamename
                };
            }).ToList();

            // Like the other header fields, the mutation number comes only from the first row,
            // even if later rows carry other values.
            report.MutationsNr = grundstueckRecord.MutationMutationsnummer ?? grundstueckRecord.mutationmutationsnummer;

            // Buildings are keyed by building number, not by an ID column. Flaeche is the
            // land-cover area of the group's first row. If a building appears on rows with
            // different land covers, only the first row's area is kept.
            report.Gebaeude = queryResult.Where(
                (record) => (record.GebaeudenummerNummer ?? record.gebaeudenummernummer) != null).GroupBy(
                (record) => (record.GebaeudenummerNummer ?? record.gebaeudenummernummer)).Select(
                (group) =>
                {
                    // Street comes from the localisation text and the house number comes from the
                    // building-address column, both taken from the same first row.
                    var record = group.First();
                    return new Gebaeude
                    {
                        Nummer = record.GebaeudenummerNummer ?? record.gebaeudenummernummer,
                        EGID = record.GebaeudenummerGWR_EGID ?? record.gebaeudenummergwr_egid,
                        Adresse = new Adresse {
                            Strasse = record.LokalisationText ?? record.lokalisationtext,
                            HausNr = record.GebaeudeadresseHausnummer ?? record.gebaeudeadressehausnummer
                        },
                        Flaeche = record.KulturartenFlaechenmass ?? record.kulturartenflaechenmass
                    };
                }).ToList();

            // Annotations get one entry per distinct annotation ID. The kind code is resolved
            // against the annotation schema. If ResolveEnum returns null, Art stays null instead
            // of throwing, because of the ?. operator.
            report.Anmerkungen = queryResult.Where(
                (record) => (record.AnmerkungID ?? record.anmerkungid) != null).GroupBy(
                (record) => (record.AnmerkungID ?? record.anmerkungid)).Select(
                (group) => {
                    var record = group.First();
                    return new Anmerkung {
                        Art = SchemaUtils.ResolveEnum(anmerkungSchema, _flaechenverzeichnisConstants.Art, record.AnmerkungArt ?? record.anmerkungart)?.Name,
                        Bemerkung = record.AnmerkungBemerkung ?? record.anmerkungbemerkung
                    };
                }).ToList();

            //Die Bemerkungen holen
            report.BemerkungsBeschriebe = queryResult.Where(
                (record) => (record.BemerkungenID ?? record.bemerkungenid) != null).GroupBy(
                (record) => (record.BemerkungenID ?? record.bemerkungenid)).Select(
                    (group) => (group.First().BemerkungenBeschrieb ?? group.First().bemerkungenbeschrieb) as string).ToList();

            //Die Einzelobjekte holen
            report.Einzelobjekte = queryResult.Where(
                (record) => (record.EinzelobjektID ?? record.einzelobjektid) != null).GroupBy(
                (record) => (record.EinzelobjektID ?? record.einzelobjektid)).Select(
                (group) => {
                    // Single objects are keyed by their ID. Number, name and kind all come from
                    // the first row of each group, so duplicate rows with differing values keep
                    // only the first row's values.
                    var record = group.First();
                    return new Einzelobjekt {
                        Nummer = record.ObjektnummerNummer ?? record.objektnummernummer,
                        Name = record.EOObjektnameName ?? record.eoobjektnamename,
                        Art = SchemaUtils.ResolveEnum(einzelobjektSchema, _flaechenverzeichnisConstants.Art, record.EinzelobjektArt ?? record.einzelobjektart)?.Name
                    };
                }).ToList();

            // Uses the server's local clock at conversion time, so two conversions of the same
            // data differ in this field.
            report.Erstelldatum = DateTime.Now;

            // Gemeinde is read directly from the dictionary after a ContainsKey check, so a
            // missing key gives null instead of a KeyNotFoundException. The office lines go
            // through GetSettingsValue instead.
            report.Herausgeber = new Herausgeber
            {
                Buero1 = GetSettingsValue(reportSettings, Constants.G5SettingsConstants.Buero1),
                Buero2 = GetSettingsValue(reportSettings, Constants.G5SettingsConstants.Buero2),
                Buero3 = GetSettingsValue(reportSettings, Constants.G5SettingsConstants.Buero3),
                Buero4 = GetSettingsValue(reportSettings, Constants.G5SettingsConstants.Buero4),
                Gemeinde = reportSettings.Settings.ContainsKey(Constants.G5SettingsConstants.Gemeinde) ? reportSettings.Settings[Constants.G5SettingsConstants.Gemeinde] : null,
            };

            // Every list is materialised with ToList, so the report no longer depends on
            // queryResult or on deferred LINQ evaluation.
            return report;
        }
    }
}
