/*
 * Describes the data sources of the Schachtprotokoll report for Normschacht: the base table, the
 * tables the report reads and the joins linking them. Names come from SchachtprotokollConstants
 * and mostly pass through the inherited ConstructTableName. ModelVersion, set through the base
 * constructor, decides which tables EigentuemerRef and BetreiberRef are joined to: VEI adds seven
 * separate tables, AVT adds organisation tables, and any other version keeps only the shared
 * tables and joins. ReportTables and GetJoins branch on the same two versions and rebuild their
 * lists on every call.
 */
using System;
using System.Collections.Generic;

using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Query;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.GeosPro.InterlisModel;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.Domain.ReportSources
{
    /// <summary>
    /// Table prefix, database type and model version all go to SchachtprotokollSourcesBase; this
    /// class keeps no state of its own.
    /// </summary>
    public class SchachtprotokollNormschachtSources : SchachtprotokollSourcesBase, IReportSources
    {
        public SchachtprotokollNormschachtSources(String tablePrefix, DatabaseType databaseType, InterlisModelVersion modelVersion) : base(tablePrefix, databaseType, modelVersion)
        {
        }

        public string BaseTable{
            get
            {
                // Normschacht is the root table; it is placed first in ReportTables, and its
                // constructed name is the target passed to the first three joins in GetJoins.
                return ConstructTableName(SchachtprotokollConstants.Normschacht);
            }
        }

        public IList<string> ReportTables {
            get
            {
                // Seven tables shared by every model version; Haltung appears once here although
                // GetJoins joins it twice, under "Von" and "Nach".
                List<String> tableList = new List<string>()
                {
                    BaseTable,
                    ConstructTableName(SchachtprotokollConstants.Abwasserknoten),
                    ConstructTableName(SchachtprotokollConstants.Deckel),
                    ConstructTableName(SchachtprotokollConstants.Einstiegshilfe),
                    ConstructTableName(SchachtprotokollConstants.Haltungspunkt),
                    ConstructTableName(SchachtprotokollConstants.Haltung),
                    ConstructTableName(SchachtprotokollConstants.Rohrprofil)
                };
                // Under VEI the seven tables added here are exactly those that GetJoins joins from
                // EigentuemerRef and again from BetreiberRef. Example: the list then holds 7 + 7 =
                // 14 names.
                if (ModelVersion == InterlisModelVersion.VEI) {
                    tableList.AddRange(new List<string>()
                    {   ConstructTableName(SchachtprotokollConstants.Gemeinde),
                        ConstructTableName(SchachtprotokollConstants.Kanton),
                        ConstructTableName(SchachtprotokollConstants.Amt),
                        ConstructTableName(SchachtprotokollConstants.Privat),
                        ConstructTableName(SchachtprotokollConstants.Abwasserverband),
                        ConstructTableName(SchachtprotokollConstants.Abwasserreinigungsanlage),
                        ConstructTableName(SchachtprotokollConstants.GenossenschaftKorporation)
                    });
                } else if (ModelVersion == InterlisModelVersion.AVT) {
                    // AVT adds Organisation plus TableOrganisationAbw. The latter is used as
                    // given, without ConstructTableName, here and in every AVT join, so the two
                    // places must stay in step. Under AVT the list holds 7 + 2 = 9 names; any
                    // other version leaves it at the shared 7.
                    tableList.AddRange(new List<string>()
                    {   ConstructTableName(SchachtprotokollConstants.Organisation),
                        SchachtprotokollConstants.TableOrganisationAbw
                        
                    });
                }
                return tableList;
            }
        }

        public IList<Join> GetJoins(IDictionary<String, TableSchema> schemas)
        {
            // Eight joins shared by every version. Abwasserknoten, Deckel and Einstiegshilfe are
            // linked by AbwasserbauwerkRef, with the constructed Normschacht name as the third
            // argument. Haltungspunkt is linked by AbwassernetzelementRef, with Abwasserknoten
            // rather than the base table as that argument.
            List<Join> joinList = new List<Join>()
            {
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Abwasserknoten), SchachtprotokollConstants.AbwasserbauwerkRef,
                    ConstructTableName(SchachtprotokollConstants.Normschacht)),
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Deckel), SchachtprotokollConstants.AbwasserbauwerkRef,
                    ConstructTableName(SchachtprotokollConstants.Normschacht)),
                 new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Einstiegshilfe),  SchachtprotokollConstants.AbwasserbauwerkRef,
                    ConstructTableName(SchachtprotokollConstants.Normschacht)),
                 new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Haltungspunkt),  SchachtprotokollConstants.AbwassernetzelementRef,
                    ConstructTableName(SchachtprotokollConstants.Abwasserknoten)),
                 new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Haltung), SchachtprotokollConstants.VonHaltungspunktRef, null, "Von"),
                 new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Haltung), SchachtprotokollConstants.RohrprofilRef, null, "Von", "Von"),
                 new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Haltung), SchachtprotokollConstants.NachHaltungspunktRef, null, "Nach"),
                 new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Haltung), SchachtprotokollConstants.RohrprofilRef, null, "Nach", "Nach")

            };
            // Under VEI, EigentuemerRef and BetreiberRef of Normschacht are each joined against
            // all seven tables listed in ReportTables, labelled "Eigentuemer" or "Betreiber". That
            // gives 7 + 7 = 14 extra joins, so 8 + 14 = 22 in all.
            if (ModelVersion == InterlisModelVersion.VEI) {
                joinList.AddRange(new List<Join>()
            {   new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.EigentuemerRef,
                   ConstructTableName(SchachtprotokollConstants.Gemeinde), "Eigentuemer"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.EigentuemerRef,
                    ConstructTableName(SchachtprotokollConstants.Kanton), "Eigentuemer"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.EigentuemerRef,
                    ConstructTableName(SchachtprotokollConstants.Amt), "Eigentuemer"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.EigentuemerRef,
                    ConstructTableName(SchachtprotokollConstants.Privat), "Eigentuemer"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.EigentuemerRef,
                    ConstructTableName(SchachtprotokollConstants.Abwasserverband), "Eigentuemer"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.EigentuemerRef,
                    ConstructTableName(SchachtprotokollConstants.Abwasserreinigungsanlage), "Eigentuemer"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.EigentuemerRef,
                    ConstructTableName(SchachtprotokollConstants.GenossenschaftKorporation), "Eigentuemer"),

                    //Betreiber
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.BetreiberRef,
                   ConstructTableName(SchachtprotokollConstants.Gemeinde), "Betreiber"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.BetreiberRef,
                    ConstructTableName(SchachtprotokollConstants.Kanton), "Betreiber"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.BetreiberRef,
                    ConstructTableName(SchachtprotokollConstants.Amt), "Betreiber"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.BetreiberRef,
                    ConstructTableName(SchachtprotokollConstants.Privat), "Betreiber"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.BetreiberRef,
                    ConstructTableName(SchachtprotokollConstants.Abwasserverband), "Betreiber"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.BetreiberRef,
                    ConstructTableName(SchachtprotokollConstants.Abwasserreinigungsanlage), "Betreiber"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.BetreiberRef,
                    ConstructTableName(SchachtprotokollConstants.GenossenschaftKorporation), "Betreiber")
            });

            } else if (ModelVersion == InterlisModelVersion.AVT)
            {
                // Under AVT, EigentuemerRef, BetreiberRef, DatenherrRef and DatenlieferantRef all
                // point into the one TableOrganisationAbw table, each with its own label. That
                // gives 8 + 4 = 12 joins; the Organisation table from ReportTables is not named in
                // any of them.
                joinList.AddRange(new List<Join>()
                {   new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.EigentuemerRef,
                       SchachtprotokollConstants.TableOrganisationAbw, "Eigentuemer"),

                        //Betreiber
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.BetreiberRef,
                       SchachtprotokollConstants.TableOrganisationAbw, "Betreiber"),


                        //Datenherr
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.DatenherrRef,
                       SchachtprotokollConstants.TableOrganisationAbw, "Datenherr"),
                        //Datenlieferant
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Normschacht), SchachtprotokollConstants.DatenlieferantRef,
                       SchachtprotokollConstants.TableOrganisationAbw, "Datenlieferant")


                });
            }
            // A version other than VEI or AVT gets only the eight shared joins.
            return joinList;
        }

        public IList<Where> GetWheres(IDictionary<String, TableSchema> schemas)
        {
            // Returns a new empty list on each call; the schemas argument is not read, so this
            // report adds no filter conditions.
            return new List<Where>() {
            };
        }
    }
}
