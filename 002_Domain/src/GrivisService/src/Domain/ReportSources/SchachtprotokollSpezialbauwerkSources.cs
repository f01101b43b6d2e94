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
        
        public string BaseTable => ConstructTableName(SchachtprotokollConstants.Spezialbauwerk);

        public IList<string> ReportTables
        {
            get
            {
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

                if (ModelVersion == InterlisModelVersion.Version1)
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
                else if (ModelVersion == InterlisModelVersion.Version2)
                {
                    tables.AddRange(new List<string>
                    {
                        ConstructTableName(SchachtprotokollConstants.Organisation),
                        SchachtprotokollConstants.TableOrganisationAbw
                    });
                }

                return tables;
            }
        }

        public IList<Join> GetJoins(IDictionary<string, TableSchema> schemas)
        {
            var joins = new List<Join>
            {
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Abwasserknoten), SchachtprotokollConstants.AbwasserbauwerkRef, ConstructTableName(SchachtprotokollConstants.Spezialbauwerk)),
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Deckel), SchachtprotokollConstants.AbwasserbauwerkRef, ConstructTableName(SchachtprotokollConstants.Spezialbauwerk)),
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Einstiegshilfe), SchachtprotokollConstants.AbwasserbauwerkRef, ConstructTableName(SchachtprotokollConstants.Spezialbauwerk)),
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Haltungspunkt), SchachtprotokollConstants.AbwassernetzelementRef, ConstructTableName(SchachtprotokollConstants.Abwasserknoten)),
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Haltung), SchachtprotokollConstants.VonHaltungspunktRef, null, prefix: "Von"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Haltung), SchachtprotokollConstants.RohrprofilRef, null, prefix: "Von", foreignPrefix: "Von"),
                new LeftJoin(GetSchemaForName(schemas, SchachtprotokollConstants.Haltung), SchachtprotokollConstants.NachHaltungspunktRef, null, prefix: "Nach"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Haltung), SchachtprotokollConstants.RohrprofilRef, null, prefix: "Nach", foreignPrefix: "Nach"),
            };

            if (ModelVersion == InterlisModelVersion.Version1)
            {
                joins.AddRange(new List<Join>
                {
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.Gemeinde), prefix: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.Kanton), prefix: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.Amt), prefix: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.Privat), prefix: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.Abwasserverband), prefix: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.Abwasserreinigungsanlage), prefix: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, ConstructTableName(SchachtprotokollConstants.GenossenschaftKorporation), prefix: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.Gemeinde), prefix: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.Kanton), prefix: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.Amt), prefix: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.Privat), prefix: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.Abwasserverband), prefix: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.Abwasserreinigungsanlage), prefix: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, ConstructTableName(SchachtprotokollConstants.GenossenschaftKorporation), prefix: "Betreiber"),
                });
            }
            else if (ModelVersion == InterlisModelVersion.Version2)
            {
                joins.AddRange(new List<Join>
                {
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.EigentuemerRef, SchachtprotokollConstants.TableOrganisationAbw, prefix: "Eigentuemer"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.BetreiberRef, SchachtprotokollConstants.TableOrganisationAbw, prefix: "Betreiber"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.DatenherrRef, SchachtprotokollConstants.TableOrganisationAbw, prefix: "Datenherr"),
                    new LeftJoinForeignTable(GetSchemaForName(schemas, SchachtprotokollConstants.Spezialbauwerk), SchachtprotokollConstants.DatenlieferantRef, SchachtprotokollConstants.TableOrganisationAbw, prefix: "Datenlieferant")

                });
            }

            return joins;
        }

        public IList<Where> GetWheres(IDictionary<string, TableSchema> schemas)
        {
            return new List<Where>();
        }
    }
}
