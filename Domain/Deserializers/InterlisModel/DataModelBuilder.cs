/*
 * Converts a deserialized Interlis export schema into a DataModel by walking every workspace,
 * model, topic and table in turn. For each table it records a TableInfo under the table name and
 * under a "topic:InterlisName" key, and builds a TableSchema whose columns come from the table's
 * attributes. Foreign keys are attached per topic, once all of that topic's tables are registered,
 * by looking up referenced tables among the schemas built so far. All three dictionaries compare
 * keys case-insensitively, and the model info takes the name of the first model encountered.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Deserializers.InterlisModel
{
    using Garrolor.CH.GeosProServicesApi.Domain.Models;
    using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
    using Garrolor.CH.GeosProServicesApi.Domain.Models.ExportSchema;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Attribute = Garrolor.CH.GeosProServicesApi.Domain.Models.ExportSchema.Attribute;
    using EGeometry = Garrolor.CH.GeosProServicesApi.Domain.Models.EGeometry;
    using EPoint = Garrolor.CH.GeosProServicesApi.Domain.Models.EPoint;

    /// <summary>
    ///     Creates a <see cref="DataModel"/> from a parsed Interlis export schema.
    /// </summary>
    public static class DataModelBuilder
    {
        /// <summary>
        /// The returned model info stays null when no workspace contains any model.
        /// </summary>
        public static DataModel BuildDataModel(InterlisModelExportSchema interlisExportSchema)
        {
            if (interlisExportSchema == null)
            {
                throw new ArgumentNullException(nameof(interlisExportSchema));
            }

            ModelInfo modelInfo = null;
            // Because keys ignore case, "Parcel" and "PARCEL" count as the same table in every
            // dictionary below.
            Dictionary<string, TableSchema> tableSchemata = new Dictionary<string, TableSchema>(StringComparer.InvariantCultureIgnoreCase);
            Dictionary<string, TableInfo> tableInfos = new Dictionary<string, TableInfo>(StringComparer.InvariantCultureIgnoreCase);
            Dictionary<string, TableInfo> tableInfosForTopic = new Dictionary<string, TableInfo>(StringComparer.InvariantCultureIgnoreCase);

            foreach (Workspace workspace in interlisExportSchema.Workspaces)
            {
                // Resolved once per workspace and stamped onto each schema first created while
                // walking that workspace.
                InterlisVersion interlisVersion = GetInterlisVersion(workspace);

                foreach (Model model in workspace.Models)
                {
                    // Later models only add tables; their names are not recorded.
                    if (modelInfo == null)
                    {
                        modelInfo = new ModelInfo(model.Name);
                    }

                    foreach (Topic topic in model.Topics)
                    {
                        #nullable disable
                        foreach (Table table in topic.Tables)
                        #nullable enable
                        {
                            TableInfo tableInfo = new TableInfo(table.Name, table.InterlisName, topic.Identifier);
                            // Add throws ArgumentException if a table with the same name (ignoring
                            // case) was already seen in any topic or workspace, unlike the two
                            // guarded dictionaries.
                            tableInfos.Add(table.Name, tableInfo);
                            // For example, topic "Buildings" and Interlis name "Building" give the
                            // key "Buildings:Building"; the first table under a key keeps it.
                            string tableNameforTopic = $"{topic.Name}:{table.InterlisName}";

                            if(!tableInfosForTopic.ContainsKey(tableNameforTopic))
                            {
                                tableInfosForTopic.Add(tableNameforTopic, tableInfo);
                            }

                            if (!tableSchemata.ContainsKey(table.Name))
                            {
                                TableSchema tableSchema = GetTableSchema(table);
                                // The version is set only when the schema is first created, so a
                                // table that appears again keeps the first workspace's version.
                                tableSchema.InterlisVersion = interlisVersion;
                                tableSchemata.Add(table.Name, tableSchema);
                            }
                        }

                        // Runs after the inner loop so a foreign key can point at a table later in
                        // the same topic; tables from topics not yet visited are not in
                        // tableSchemata and get dropped by SetForeignKeys.
                        topic.Tables.ForEach(table => SetForeignKeys(table, tableSchemata));
                    }
                }
            }

            return new DataModel(modelInfo, tableSchemata, tableInfos, tableInfosForTopic);
        }

        private static InterlisVersion GetInterlisVersion(Workspace workspace)
        {
            // Matching ignores case, so "ILI2" also maps to Interlis2; a null or unrecognized type
            // yields Unknown.
            if (workspace.InterlisType?.ToLowerInvariant() == "ili1")
            {
                return InterlisVersion.Interlis1;
            }
            else if (workspace.InterlisType?.ToLowerInvariant() == "ili2")
            {
                return InterlisVersion.Interlis2;
            }

            return InterlisVersion.Unknown;
        }

        private static TableSchema GetTableSchema(Table table)
        {
            // Columns keep the order of the table's attributes, and each column also carries the
            // table name.
            List<ColumnSchema> columns = table.Attributes.Select(attribute => GetColumnSchema(attribute, table.Name)).ToList();

            return new TableSchema(table.Name, columns, new List<ForeignKey>());
        }

        private static ColumnSchema GetColumnSchema(Attribute attribute, string tableName)
        {
            List<EnumValue> values = GetEnumValues(attribute);
            EGeometry? geometry = GetEGeometry(attribute);
            EPoint? point = GetEPoint(attribute);

            // The required flag is the inverse of IsOpt, so an optional attribute is passed as
            // false.
            return new ColumnSchema(tableName, attribute.Name, attribute.Number, attribute.Type, attribute.IsReadOnly, !attribute.IsOpt, attribute.IsPk, attribute.IsFk, attribute.BottomLimit, attribute.TopLimit, attribute.Precision, values, geometry, point)
            {
                TypeOid = attribute.TypeOid,
            };
        }

        private static EGeometry? GetEGeometry(Attribute attribute)
        {
            if (attribute.EGeometry == null)
            {
                return null;
            }

            return new EGeometry
            {
                Dim = attribute.EGeometry.Dim,
                Topo = attribute.EGeometry.Topo,
                LineType = attribute.EGeometry.LineType,
            };
        }

        private static EPoint? GetEPoint(Attribute attribute)
        {
            if (attribute.EPoint == null)
            {
                return null;
            }

            // Coordinate names match case-insensitively and the first match wins; if either axis
            // is missing the whole point is discarded, not partly filled.
            Coords? xCoords = attribute.EPoint.Coords.FirstOrDefault(x => x.CoordName.ToLower() == "x");
            Coords? yCoords = attribute.EPoint.Coords.FirstOrDefault(x => x.CoordName.ToLower() == "y");

            if (xCoords == null || yCoords == null)
            {
                return null;
            }
            return new EPoint
            {
                Xmin = xCoords.CoordMin,
                Xmax = xCoords.CoordMax,
                Ymin = yCoords.CoordMin,
                Ymax = yCoords.CoordMax,
            };
        }

        private static List<EnumValue> GetEnumValues(Attribute attribute)
        {
            // A missing enum list or entry collection yields an empty list, so callers never
            // receive null.
            if (attribute.EnumList?.EnumEntries == null)
            {
                return new List<EnumValue>();
            }

            return attribute.EnumList.EnumEntries.Select(entry => new EnumValue(entry.EnumName, entry.EnumValue)).ToList();
        }

        #nullable disable
        /// <summary>
        /// Depends on BuildDataModel having already registered this table's schema, since the
        /// indexers below throw KeyNotFoundException otherwise.
        /// </summary>
        private static void SetForeignKeys(Table table, IDictionary<string, TableSchema> tableSchemata)
        {
            foreach (Attribute attribute in table.Attributes.Where(a => a.IsFk))
            {
                List<string> foreignTableNames = attribute.ForeignTableList.ForeignTables.Select(f => f.Name).ToList();
                List<TableSchema> foreignTables = new List<TableSchema>();

                foreach (string foreignTableName in foreignTableNames)
                {
                    // Referenced tables not yet registered are skipped silently, so a key may end
                    // up with fewer targets, or none.
                    if (!tableSchemata.ContainsKey(foreignTableName))
                    {
                        continue;
                    }

                    foreignTables.Add(tableSchemata[foreignTableName]);
                }

                TableSchema tableSchema = tableSchemata[table.Name];
                ColumnSchema keyColumn = tableSchema.Columns[attribute.Name];

                ForeignKey foreignKey = new ForeignKey(foreignTables, keyColumn);
                // Assigning through the indexer replaces any key already stored for this column
                // instead of throwing, so repeated calls for the same table leave one entry per
                // column.
                tableSchema.ForeignKeys[foreignKey.KeyColumn.Name] = foreignKey;
            }
        }
        #nullable enable
    }
}
