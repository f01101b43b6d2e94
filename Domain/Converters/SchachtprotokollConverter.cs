using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Dto;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Schachtprotokoll;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Query;
using Garrolor.CH.GeosProServicesApi.Domain.ReportSources;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.Utils.GeosPro.DataTypes;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters
{
    /// <summary>
    ///     Fills a <see cref="ReportSchachtprotokoll"/> from the joined rows of the Schachtprotokoll sources
    ///     (one row per combination of joined rows); shared by the Normschacht and the Spezialbauwerk converter,
    ///     whose sources differ only in the base table.
    /// </summary>
    internal static class SchachtprotokollConverter
    {
        /// <summary>
        /// Suffixes added to the pipe and profile table names to form the two aliases a pipe is
        /// joined under: a table name T gives TVon and TNach.
        /// </summary>
        private const string Von = "Von";
        private const string Nach = "Nach";

        public static IReport ConvertReport(IReportSources sources, SchachtprotokollConstants constants, IDictionary<string, TableSchema> schemas, IList<dynamic> queryResult)
        {
            //Wenn keine Resultate vorhanden sind, wird ein leeres Schachtprotokoll zurueck gegeben.
            if (!queryResult.Any())
            {
                // Returned before any schema lookup, so an empty result needs no schemas at all.
                return new ReportSchachtprotokoll();
            }

            var records = queryResult.Cast<IDictionary<string, object>>().ToList();
            var joins = sources.GetJoins(schemas);

            // The indexer throws when the base table schema is absent; the sub-table schemas must
            // be found too, since their TableName is read directly below.
            var bauwerkSchema = schemas[sources.BaseTable];
            var knotenSchema = sources.GetSchemaForName(schemas, constants.Abwasserknoten);
            var deckelSchema = sources.GetSchemaForName(schemas, constants.Deckel);
            var einstiegshilfeSchema = sources.GetSchemaForName(schemas, constants.Einstiegshilfe);
            var haltungspunktSchema = sources.GetSchemaForName(schemas, constants.Haltungspunkt);
            var haltungSchema = sources.GetSchemaForName(schemas, constants.Haltung);
            var rohrprofilSchema = sources.GetSchemaForName(schemas, constants.Rohrprofil);

            var bauwerk = bauwerkSchema.TableName;
            var record = records[0];
            // Datenherr and Datenlieferant take a joined organisation's name and fall back to the
            // base column as text; Eigentuemer and Betreiber have no fallback and stay null
            // without a joined name.
            var report = new ReportSchachtprotokoll
            {
                TableName = bauwerk,
                Gid = GetValue(record, bauwerk, bauwerkSchema.PrimaryKey.Name)?.ToString(),
                Bezeichnung = GetValue(record, bauwerk, "Bezeichnung")?.ToString(),
                Standortname = GetValue(record, bauwerk, "Standortname")?.ToString(),
                Bemerkung = GetValue(record, bauwerk, "Bemerkung")?.ToString(),
                Baujahr = ToInt(GetValue(record, bauwerk, "Baujahr")),
                Status = GetEnumName(record, bauwerkSchema, bauwerk, constants.Status),
                Dimension1 = ToInt(GetValue(record, bauwerk, "Dimension1")),
                Dimension2 = ToInt(GetValue(record, bauwerk, "Dimension2")),
                Funktion = GetEnumName(record, bauwerkSchema, bauwerk, constants.Funktion),
                FunktionHierarchisch = GetEnumName(record, bauwerkSchema, bauwerk, constants.Funktionhierarchisch),
                NutzungsartIst = GetEnumName(record, bauwerkSchema, bauwerk, constants.NutzungsartIst),
                Material = GetEnumName(record, bauwerkSchema, bauwerk, constants.Material),
                Sanierungsbedarf = GetEnumName(record, bauwerkSchema, bauwerk, constants.Sanierungsbedarf),
                BaulicherZustand = GetEnumName(record, bauwerkSchema, bauwerk, constants.Baulicherzustand),
                //VEI: Datenherr und Datenlieferant sind Text, AVT: Referenzen auf eine Organisation
                Datenherr = GetOrganisation(record, joins, "Datenherr") ?? GetValue(record, bauwerk, "Datenherr")?.ToString(),
                Datenlieferant = GetOrganisation(record, joins, "Datenlieferant") ?? GetValue(record, bauwerk, "Datenlieferant")?.ToString(),
                LetzteAenderung = GeosProDateConverter.ConvertToDateTime(GetValue(record, bauwerk, "Letzte_Aenderung")),
                Eigentuemer = GetOrganisation(record, joins, "Eigentuemer"),
                Betreiber = GetOrganisation(record, joins, "Betreiber")
            };

            var knoten = knotenSchema.TableName;
            // One node per distinct node key; rows whose node key is null add nothing, so the list
            // is empty when no row has a joined node.
            report.Abwasserknoten = GetDistinct(records, knotenSchema, knoten, row => new Abwasserknoten
            {
                Bezeichnung = GetValue(row, knoten, "Bezeichnung")?.ToString(),
                Lage = ToPunkt(GetValue(row, knoten, "Lage")),
                Sohlenkote = ToDouble(GetValue(row, knoten, "Sohlenkote"))
            });

            var deckel = deckelSchema.TableName;
            // Deckelform and Material are resolved against the cover schema, so a cover table
            // lacking either column gets null for it.
            report.Deckel = GetDistinct(records, deckelSchema, deckel, row => new Deckel
            {
                Bezeichnung = GetValue(row, deckel, "Bezeichnung")?.ToString(),
                Deckelform = GetEnumName(row, deckelSchema, deckel, constants.Deckelform),
                Durchmesser = ToInt(GetValue(row, deckel, "Durchmesser")),
                Material = GetEnumName(row, deckelSchema, deckel, constants.Material),
                Kote = ToDouble(GetValue(row, deckel, "Kote"))
            });

            var einstiegshilfe = einstiegshilfeSchema.TableName;
            report.Einstiegshilfe = GetDistinct(records, einstiegshilfeSchema, einstiegshilfe, row => new Einstiegshilfe
            {
                Bezeichnung = GetValue(row, einstiegshilfe, "Bezeichnung")?.ToString(),
                Art = GetEnumName(row, einstiegshilfeSchema, einstiegshilfe, constants.Art)
            });

            //Ein Haltungspunkt am Abwasserknoten ist ein Ein- oder Auslauf: Anfang (Von) oder Ende (Nach) einer Haltung.
            var haltungspunkt = haltungspunktSchema.TableName;
            report.EinAuslauf = GetDistinct(records, haltungspunktSchema, haltungspunkt, row =>
            {
                // A non-null key of the pipe joined under the Von alias marks the point as a pipe
                // start; otherwise Nach is taken unchecked, so a point with neither pipe gets null
                // pipe and profile fields. E.g. a row with Von key 17 reads Bezeichnung under the
                // pipe table name plus Von, and the profile under the same suffix.
                var alias = GetValue(row, haltungSchema.TableName + Von, haltungSchema.PrimaryKey.Name) != null ? Von : Nach;
                var haltung = haltungSchema.TableName + alias;
                var rohrprofil = rohrprofilSchema.TableName + alias;
                return new EinAuslauf
                {
                    Bezeichnung = GetValue(row, haltung, "Bezeichnung")?.ToString(),
                    Kote = ToDouble(GetValue(row, haltungspunkt, "Kote")),
                    Material = GetEnumName(row, haltungSchema, haltung, constants.Material),
                    LichteHoehe = ToDouble(GetValue(row, haltung, "Lichte_Hoehe")),
                    HoehenBreitenVerhaeltnis = ToDouble(GetValue(row, rohrprofil, "Hoehenbreitenverhaeltnis")),
                    Profiltyp = GetEnumName(row, rohrprofilSchema, rohrprofil, constants.Profiltyp)
                };
            });

            return report;
        }

        /// <summary>
        ///     The value of a column of a joined table, read under {DeconstructTableName(table alias)}{Column};
        ///     PostgreSQL spells the names in lower case.
        /// </summary>
        private static object GetValue(IDictionary<string, object> record, string tableAlias, string column)
        {
            // An exact key match is tried first, then a linear case-insensitive scan, so a key
            // spelt in lower case still matches; a key found by neither gives null, the value of
            // the default pair, just as a null column does.
            var name = TableNameUtilsCommon.DeconstructTableName(tableAlias) + column;
            return record.TryGetValue(name, out var value)
                ? value
                : record.FirstOrDefault(entry => string.Equals(entry.Key, name, StringComparison.InvariantCultureIgnoreCase)).Value;
        }

        /// <summary>
        ///     One item per row of the joined table (per primary key value), in the order of the rows.
        /// </summary>
        private static IList<T> GetDistinct<T>(IList<IDictionary<string, object>> records, TableSchema schema, string tableAlias, Func<IDictionary<string, object>, T> create)
        {
            // Rows without a key for the alias are dropped, the rest are grouped by key value and
            // the first row of each group builds the item; GroupBy keeps groups in the order their
            // key first appears. E.g. keys 5, null, 8, 5 give two items, built from the first and
            // third rows.
            return records.Where(record => GetValue(record, tableAlias, schema.PrimaryKey.Name) != null)
                .GroupBy(record => GetValue(record, tableAlias, schema.PrimaryKey.Name))
                .Select(group => create(group.First()))
                .ToList();
        }

        private static string GetEnumName(IDictionary<string, object> record, TableSchema schema, string tableAlias, string column)
        {
            // A column missing from the schema gives null without reading the row, so a constant a
            // table lacks is not an error; otherwise ResolveEnum maps the raw value, and a null
            // result also gives null.
            return schema.Columns.ContainsKey(column)
                ? SchemaUtils.ResolveEnum(schema, column, GetValue(record, tableAlias, column))?.Name
                : null;
        }

        /// <summary>
        ///     The name (Bezeichnung) of the organisation joined under the alias (Eigentuemer, Betreiber, ...):
        ///     VEI joins one table per kind of organisation, AVT one organisation table.
        /// </summary>
        private static string GetOrganisation(IDictionary<string, object> record, IList<Join> joins, string alias)
        {
            // Joins with the alias are tried in order, each reading Bezeichnung under the joined
            // table's name plus the alias; the first non-null name wins and null comes back when
            // there is none, which lets callers fall back with ??.
            return joins.Where(join => join.JoinedTableAlias == alias)
                .Select(join => GetValue(record, join.GetTableToJoin().TableName + alias, "Bezeichnung")?.ToString())
                .FirstOrDefault(name => name != null);
        }

        private static int? ToInt(object value)
        {
            // Invariant culture makes text values parse the same on any server; a double is
            // rounded to the nearest integer with ties to even, so 12.5 gives 12 and 12.7 gives
            // 13, and non-numeric text throws.
            return value == null ? (int?) null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        private static double? ToDouble(object value)
        {
            // Invariant culture reads a dot as the decimal mark, so the text 432.15 gives 432.15
            // whatever the server's culture; non-numeric text throws.
            return value == null ? (double?) null : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///     The coordinates of a point given as WKT, e.g. POINT (2600000 1200000) or POINT Z (2600000 1200000 0).
        /// </summary>
        private static Punkt ToPunkt(object value)
        {
            // Upper-casing lets lower-case WKT match; removing POINT, Z and the brackets leaves
            // numbers and spaces. E.g. POINT Z (2600000 1200000 0) splits into 2600000, 1200000
            // and 0, and only the first two are used, so the height is dropped.
            var coordinates = value?.ToString().ToUpperInvariant().Replace("POINT", string.Empty).Replace("Z", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty)
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // A null value, fewer than two parts or a part that is not a number gives null; e.g.
            // POINT EMPTY leaves the single part EMPTY.
            if (coordinates == null || coordinates.Length < 2
                || !double.TryParse(coordinates[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                || !double.TryParse(coordinates[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
            {
                return null;
            }

            return new Punkt { X = x, Y = y };
        }
    }
}
