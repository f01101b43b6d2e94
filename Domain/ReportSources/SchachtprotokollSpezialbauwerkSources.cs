/*
 * Describes the Spezialbauwerk report: which prefixed tables it reads and how they are left-joined
 * from the Spezialbauwerk base table, with the extra owner and organisation tables chosen by the
 * INTERLIS model version. ReportTables and GetJoins follow the same version branches. Under VEI
 * they add seven owner-type tables, under AVT an Organisation table plus TableOrganisationAbw, and
 * under any other version nothing. Every table name is rebuilt through ConstructTableName on each
 * access, and GetJoins needs a schema dictionary keyed by those constructed names. GetWheres adds
 * no filter.
 */
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Query;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.GeosPro.InterlisModel;

namespace Garrolor.CH.GeosProServicesApi.Domain.ReportSources
{
    public class SchachtprotokollSpezialbauwerkSources : SchachtprotokollSourcesBase, IReportSources
    {
        public SchachtprotokollSpezialbauwerkSources(string tablePrefix, DatabaseType databaseType, InterlisModelVersion modelVersion) : base(tablePrefix, databaseType, modelVersion)
        {
        }
        
        /// <summary>
        /// Constructed Spezialbauwerk name; it heads ReportTables and is the target table of the
        /// first three joins in GetJoins.
        /// </summary>
        public string BaseTable => ConstructTableName(SchachtprotokollConstants.Spezialbauwerk);

        /// <summary>
        /// Nothing is cached: each get builds a new list and calls ConstructTableName again for
        /// every entry.
        /// </summary>
        public IList<string> ReportTables
        {
            get
            {
                // The seven tables shared by all model versions, with BaseTable always first.
                var tables = new List<string>
                {
                    BaseTable,
                    ConstructTableName(SchachtprotokollConstants.Abwasserknoten),
                    ConstructTableName(SchachtprotokollConstants.Deckel),
                    ConstructTableName(SchachtprotokollConstants.Einstiegshilfe),
                    ConstructTableName(SchachtprotokollConstants.Haltungspunkt),
                    ConstructTableName(SchachtprotokollConstants.Haltung),
                    ConstructTableName(SchachtprotokollConstants.Rohrprofil)
                };

                // A version that is neither VEI nor AVT skips both branches and keeps only the
                // seven common tables.
                if (ModelVersion == InterlisModelVersion.VEI)
                {
                    tables.AddRange(new List<string>
                    {
                        ConstructTableName(SchachtprotokollConstants.Gemeinde),
                        ConstructTableName(SchachtprotokollConstants.Kanton),
                        ConstructTableName(SchachtprotokollConstants.Amt),
                        ConstructTableName(SchachtprotokollConstants.Privat),
                        ConstructTableName(SchachtprotokollConstants.Abwasserverband),
                        ConstructTableName(SchachtprotokollConstants.Abwasserreinigungsanlage),
                        ConstructTableName(SchachtprotokollConstants.GenossenschaftKorporation)
                    });
                }
                else if (ModelVersion == InterlisModelVersion.AVT)
                {
                    // TableOrganisationAbw is added as it stands, without ConstructTableName, so
                    // no table or topic prefix is applied to it; GetJoins uses it the same way as
                    // the target of every AVT join.
                    tables.AddRange(new List<string>
                    {
                        ConstructTableName(SchachtprotokollConstants.Organisation),
                        SchachtprotokollConstants.TableOrganisationAbw
                    });
                }

                return tables;
            }
        }

        /// <summary>
        /// Every GetSchemaForName call indexes schemas by a constructed name. The common joins need
        /// entries for Abwasserknoten, Deckel, Einstiegshilfe, Haltungspunkt and Haltung, and the
        /// VEI and AVT branches also need Spezialbauwerk. A missing entry throws before the list is
        /// returned.
        /// </summary>
        public IList<Join> GetJoins(IDictionary<string, TableSchema> schemas)
        {
            // Abwasserknoten, Deckel and Einstiegshilfe hang off Spezialbauwerk via
            // AbwasserbauwerkRef, and Haltungspunkt hangs off Abwasserknoten via
            // AbwassernetzelementRef. Haltung is joined twice, once under the alias "Von" via
            // VonHaltungspunktRef and once under "Nach" via NachHaltungspunktRef. Each is followed
            // by a LeftJoinForeignTable on RohrprofilRef that passes the same name as both
            // joinedTableAlias and tableAlias, so each aliased Haltung is paired with its own
            // Rohrprofil join. That gives eight joins in this list.
            var joins = new List<Join>
            {
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Abwasserknoten), SchachtprotokollConstants.AbwasserbauwerkRef, ConstructTableName(SchachtprotokollConstants.Spezialbauwerk)),
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Deckel), SchachtprotokollConstants.AbwasserbauwerkRef, ConstructTableName(SchachtprotokollConstants.Spezialbauwerk)),
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Einstiegshilfe), SchachtprotokollConstants.AbwasserbauwerkRef, ConstructTableName(SchachtprotokollConstants.Spezialbauwerk)),
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Haltungspunkt), SchachtprotokollConstants.AbwassernetzelementRef, ConstructTableName(SchachtprotokollConstants.Abwasserknoten)),
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Haltung), SchachtprotokollConstants.VonHaltungspunktRef, null, joinedTableAlias: "Von"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Haltung), SchachtprotokollConstants.RohrprofilRef, null, joinedTableAlias: "Von", tableAlias: "Von"),
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Haltung), SchachtprotokollConstants.NachHaltungspunktRef, null, joinedTableAlias: "Nach"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Haltung), SchachtprotokollConstants.RohrprofilRef, null, joinedTableAlias: "Nach", tableAlias: "Nach"),
            };

            // VEI: EigentuemerRef and BetreiberRef from Spezialbauwerk are each joined against all
            // seven owner-type tables. Every join for one reference shares a single alias
            // ("Eigentuemer" or "Betreiber"), which gives 7 + 7 = 14 joins.
            if (ModelVersion == InterlisModelVersion.VEI)
            {
                joins.AddRange(new List<Join>
                {
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.Gemeinde), joinedTableAlias: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.Kanton), joinedTableAlias: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.Amt), joinedTableAlias: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.Privat), joinedTableAlias: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.Abwasserverband), joinedTableAlias: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.Abwasserreinigungsanlage), joinedTableAlias: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.GenossenschaftKorporation), joinedTableAlias: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.Gemeinde), joinedTableAlias: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.Kanton), joinedTableAlias: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.Amt), joinedTableAlias: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.Privat), joinedTableAlias: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.Abwasserverband), joinedTableAlias: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.Abwasserreinigungsanlage), joinedTableAlias: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.GenossenschaftKorporation), joinedTableAlias: "Betreiber"),
                });
            }
            else if (ModelVersion == InterlisModelVersion.AVT)
            {
                // AVT: four references (EigentuemerRef, BetreiberRef, DatenherrRef,
                // DatenlieferantRef) all point at the unprefixed TableOrganisationAbw. Each uses
                // its own alias so the four joins stay distinct.
                joins.AddRange(new List<Join>
                {
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, SchachtprotokollConstants.TableOrganisationAbw, joinedTableAlias: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, SchachtprotokollConstants.TableOrganisationAbw, joinedTableAlias: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.DatenherrRef, SchachtprotokollConstants.TableOrganisationAbw, joinedTableAlias: "Datenherr"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.DatenlieferantRef, SchachtprotokollConstants.TableOrganisationAbw, joinedTableAlias: "Datenlieferant")

                });
            }

            // Join count by version: 8 common joins, plus 14 for VEI (22 in all), plus 4 for AVT
            // (12 in all), or just 8 for any other version.
            return joins;
        }

        public IList<Where> GetWheres(IDictionary<string, TableSchema> schemas)
        {
            // Returns a new empty list on each call and ignores schemas, so this source adds no
            // filter conditions.
            return new List<Where>();
        }
    }
}
