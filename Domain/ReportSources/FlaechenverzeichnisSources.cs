/*
 * Describes the data sources of the Flaechenverzeichnis report: the base table, the tables the
 * report reads and the joins that link them, all named by a FlaechenverzeichnisConstants built for
 * the given database type. Table names pass through the inherited ConstructTableName, while
 * GetTablePrefix and GetTopicPrefix return one fixed prefix whatever table is asked for.
 * ReportTables, GetJoins and GetWheres build a new list on every call, and GetJoins looks up the
 * schema of each joined table in the dictionary it is given.
 */
using System;
using System.Collections.Generic;

using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Query;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.ReportSources
{
   public  class FlaechenverzeichnisSources: ReportSourcesBase, IReportSources
   {
        /// <summary>
        /// Built once per instance from the database type; every table and reference name used
        /// below comes from it.
        /// </summary>
        private readonly FlaechenverzeichnisConstants _flaechenverzeichnisConstants;
        private readonly String _tablePrefix;

        public FlaechenverzeichnisSources(String tablePrefix, DatabaseType databaseType)
        {
            _tablePrefix = tablePrefix;
            _flaechenverzeichnisConstants = new FlaechenverzeichnisConstants(databaseType);
        }

        public String BaseTable {
            get
            {
                // Grundstueck is the root table of the report and is placed first in ReportTables.
                return ConstructTableName(_flaechenverzeichnisConstants.Grundstueck);
            }
                }

        /// <summary>
        /// The tableName argument is ignored: every table gets the prefix passed to the
        /// constructor, so all tables of this report share one prefix.
        /// </summary>
        public override string GetTablePrefix(string tableName)
        {
            return _tablePrefix;
        }
        /// <summary>
        /// Also ignores tableName and returns the single topic prefix of the constants object for
        /// every table.
        /// </summary>
        public override string GetTopicPrefix(string tableName)
        {
            return _flaechenverzeichnisConstants.TopicPrefix;
        }


        public IList<string> ReportTables {
            get
            {          

                    // Builds 15 names, base table first: the base table plus 14 others. Every
                    // schema named in GetJoins is in this list; the Mutation entry has no join of
                    // its own, and only the final join, on the Grundstueck schema through MutRef,
                    // is tied to it by name.
                    return new List<string>() { BaseTable,

                                                ConstructTableName(_flaechenverzeichnisConstants.GSPlan),
                                                ConstructTableName(_flaechenverzeichnisConstants.GSFlurname), //Flurname
                                                ConstructTableName(_flaechenverzeichnisConstants.Anteile),
                                                ConstructTableName(_flaechenverzeichnisConstants.Kulturarten),
                                                ConstructTableName(_flaechenverzeichnisConstants.Objektname),
                                                ConstructTableName(_flaechenverzeichnisConstants.Einzelobjekt),
                                                ConstructTableName(_flaechenverzeichnisConstants.EOObjektname),
                                                ConstructTableName(_flaechenverzeichnisConstants.Objektnummer),
                                                ConstructTableName(_flaechenverzeichnisConstants.Gebaeudenummer),
                                                ConstructTableName(_flaechenverzeichnisConstants.Gebaeudeadresse),
                                                ConstructTableName(_flaechenverzeichnisConstants.GSLFP), //LFPRef
                                                ConstructTableName(_flaechenverzeichnisConstants.Anmerkung),
                                                ConstructTableName(_flaechenverzeichnisConstants.Bemerkungen),
                                                ConstructTableName(_flaechenverzeichnisConstants.Mutation)};                                               
            }
        }

        public IList<Join> GetJoins(IDictionary<String, TableSchema> schemas)
        {
            // Link tables are joined in pairs: a LeftJoin on GrundstueckRef, then a
            // LeftJoinForeignTable on the same schema that follows its second reference, as GSPlan
            // with PlanRef, GSFlurname with FlurnameRef, Anteile with EigentuemerRef and GSLFP
            // with LFPRef. Objektname, EOObjektname, Objektnummer, Gebaeudenummer and
            // Gebaeudeadresse are joined through the Objekt reference instead of GrundstueckRef.
            return new List<Join>() {
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.GSPlan), _flaechenverzeichnisConstants.GrundstueckRef),
                new LeftJoinForeignTable(GetSchemaForName(schemas, _flaechenverzeichnisConstants.GSPlan), _flaechenverzeichnisConstants.PlanRef),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.GSFlurname), _flaechenverzeichnisConstants.GrundstueckRef),
                new LeftJoinForeignTable(GetSchemaForName(schemas, _flaechenverzeichnisConstants.GSFlurname), _flaechenverzeichnisConstants.FlurnameRef),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Anteile), _flaechenverzeichnisConstants.GrundstueckRef),
                new LeftJoinForeignTable(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Anteile), _flaechenverzeichnisConstants.EigentuemerRef),
                new LeftJoinForeignTable(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Anteile), _flaechenverzeichnisConstants.BerechtigtGsRef, null, "Berechtigt"),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Anteile), _flaechenverzeichnisConstants.GrundstueckRef, null, "Berechtigt", "Berechtigt"),
                new LeftJoinForeignTable(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Anteile), _flaechenverzeichnisConstants.EigentuemerRef, null, "Berechtigt", "Berechtigt"),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Kulturarten), _flaechenverzeichnisConstants.GrundstueckRef),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Objektname), _flaechenverzeichnisConstants.Objekt),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Einzelobjekt), _flaechenverzeichnisConstants.GrundstueckRef),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.EOObjektname), _flaechenverzeichnisConstants.Objekt),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Objektnummer), _flaechenverzeichnisConstants.Objekt),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Gebaeudenummer), _flaechenverzeichnisConstants.Objekt),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Gebaeudeadresse), _flaechenverzeichnisConstants.Objekt),
                new LeftJoinForeignTable(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Gebaeudeadresse), _flaechenverzeichnisConstants.Lokalisation),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.GSLFP), _flaechenverzeichnisConstants.GrundstueckRef),
                new LeftJoinForeignTable(GetSchemaForName(schemas, _flaechenverzeichnisConstants.GSLFP), _flaechenverzeichnisConstants.LFPRef),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Anmerkung), _flaechenverzeichnisConstants.GrundstueckRef),
                new LeftJoin(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Bemerkungen), _flaechenverzeichnisConstants.GrundstueckRef),
                new LeftJoinForeignTable(GetSchemaForName(schemas, _flaechenverzeichnisConstants.Grundstueck), _flaechenverzeichnisConstants.MutRef)
                                    };
        }

        public IList<Where> GetWheres(IDictionary<String, TableSchema> schemas)
        {
            // No filter conditions: the list is empty and the schemas argument is not read.
            return new List<Where>() {
            };



        }

    }
}
