/*
 * Turns database records read through a table schema into dialog DTOs: view objects, field groups
 * with their field objects, and lookup entries. The constructor precomputes dialog settings and
 * sort indices from one table's settings, so an instance serves only that table. CreateFieldGroup
 * builds a hierarchy graph from the schema and can walk it to build parent groups. It then builds
 * the group for the root's single incoming edge. Every group is made by CreateFieldGroupInternal,
 * which reads values from the flat record through column aliases derived from graph edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.Services;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.Extensions;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters
{
    /// <inheritdoc />
    public class ViewObjectConverter : IViewObjectConverter
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly GeosProConstants _geosProConstants;
        private readonly G5TableSettings _tableSettings;
        /// <summary>
        /// Keyed by suffixed field name, then by setting name; a column is shown only when its
        /// field name is a key here.
        /// </summary>
        private readonly IDictionary<string, Dictionary<string, G5Setting>> _dialogSettings;
        /// <summary>
        /// Maps a column-index setting value to the field's sort position; fields without a match
        /// get no sort index.
        /// </summary>
        private readonly IDictionary<string, int> _sortIndexLookup;
        private readonly IVisibleColumnsService _visibleColumnsService;

        public ViewObjectConverter(DatabaseType databaseType, G5TableSettings tableSettings, IVisibleColumnsService visibleColumnsService)
        {
            _geosProConstants = new GeosProConstants(databaseType);
            _tableSettings = tableSettings;
            _dialogSettings = G5SettingsConverter.TableSettingsToDictionary(_tableSettings);
            _sortIndexLookup = ColumnSortOrderService.GetSortIndexLookup(tableSettings);
            _visibleColumnsService = visibleColumnsService;
        }

        /// <inheritdoc />
        public ViewObject CreateViewObject(string id, FieldGroup fieldGroup)
        {
            // Topic and name are the parts the delimiter split returns for indices 3 and 4 of the
            // table name.
            var topic = _tableSettings.TableName.GetPartOfStringByDelimiter(G5SettingsConstants.TableNameDelimiter, 3);
            var name = _tableSettings.TableName.GetPartOfStringByDelimiter(G5SettingsConstants.TableNameDelimiter, 4);

            return new ViewObject
            {
                Id = id,
                Topic = topic,
                Name = name,
                FieldGroup = fieldGroup
            };
        }

        /// <inheritdoc />
        public FieldGroup CreateFieldGroup(TableSchema schema, IDictionary<GrivisGraphEdge, Dictionary<ColumnSchema, int>> columnSuffixesByRelation, string id, IDictionary<string, object> record, IDictionary<string, IEnumerable<LookupObject>> lookupRecords, bool includeParentGroups)
        {
            Log.Debug($"create field group for table {schema.TableName}");

            // The root stands for the schema's own table and is seeded with an empty list, so the
            // final group always gets a parent list even when parent groups are skipped.
            var graph = GrivisHierarchyGraphBuilder.BuildTree(schema);
            var parentGroups = new Dictionary<GrivisGraphNode, List<FieldGroup>>
            {
                [graph] = new List<FieldGroup>()
            };

            using (var iterator = new GrivisHierarchyIterator(graph))
            {
                iterator.Skip();
                // When includeParentGroups is false the loop never runs and only the root group is
                // built, with an empty parent list.
                while (includeParentGroups && iterator.HasNext())
                {
                    var node = iterator.NextNode();
                    if (!parentGroups.ContainsKey(node))
                    {
                        parentGroups[node] = new List<FieldGroup>();
                    }

                    // Every incoming edge of a walked node needs a suffix map in
                    // columnSuffixesByRelation; otherwise the whole call fails with
                    // InvalidOperationException.
                    foreach (var edge in node.IncomingEdges)
                    {
                        if (!columnSuffixesByRelation.ContainsKey(edge))
                        {
                            throw new InvalidOperationException($"no suffixes for table {schema.TableName}");
                        }

                        // One group is built per pair of edge and parent edge, so a source node
                        // with no incoming edges adds no group for this edge. The parent edge
                        // decides which foreign-key alias the reference GID is read from.
                        foreach (var parentEdge in edge.Source.IncomingEdges)
                        {
                            if (!parentGroups.ContainsKey(edge.Source))
                            {
                                parentGroups[edge.Source] = new List<FieldGroup>();
                            }

                            var refGid = GetRefGidFromRecord(record, edge, parentEdge);

                            // The new group gets the list collected for node as its parents and is
                            // itself added to the list of edge.Source. Groups gathered under a
                            // node thus become parents of any group built later for that node, and
                            // the root's list reaches the returned group.
                            var parentGroup = CreateFieldGroupInternal(edge, columnSuffixesByRelation[edge], refGid, record,
                                lookupRecords, _visibleColumnsService.GetVisibleColumns(edge),
                                parentGroups[node]);
                            
                            parentGroups[edge.Source].Add(parentGroup);
                        }
                    }
                }
                // Single throws when the root has no incoming edge or more than one; the indexer
                // fails when that edge has no suffix map.
                var edgeFromParent = graph.IncomingEdges.Single();

                // The returned group carries the caller's id, while parent groups carry the
                // reference GID read from the record.
                return CreateFieldGroupInternal(edgeFromParent, columnSuffixesByRelation[edgeFromParent], id, record, lookupRecords,
                    _visibleColumnsService.GetVisibleColumns(edgeFromParent),
                    parentGroups[graph]);
            }
        }

        /// <inheritdoc />
        public IEnumerable<LookupObject> CreateLookupObjects(IEnumerable<IDictionary<string, object>> lookupRecord, Lookup lookup)
        {
            // Each record becomes one entry: its GID column as text, and the values of the
            // lookup's attribute columns joined with " | " in the record's key order. For example,
            // attributes Name and Code over {GID: 7, Name: A, Code: B} give GID "7" and "A | B".
            return lookupRecord
                .Select(record => new LookupObject
                {
                    GID = record[_geosProConstants.GIDColumn].ToString(),
                    ValueString = string.Join(" | ",
                        record.Keys.Where(k => lookup.LookupAttributes.Contains(k))
                            .Select(k => record[k]))
                })
                .ToList();
        }

        private static string GetRefGidFromRecord(IDictionary<string, object> record, GrivisGraphEdge edge, GrivisGraphEdge parentEdge)
        {
            // The alias is that of the edge's foreign-key column as reached through parentEdge. A
            // missing alias throws, while a present null value yields null.
            var columnAlias = SqlNameUtils.GetColumnAlias(edge.ForeignKey.KeyColumn, parentEdge);

            if (!record.TryGetValue(columnAlias, out var value))
            {
                throw new InvalidOperationException($"expected value in record for column {columnAlias} but found none");
            }

            return value?.ToString();
        }

        private FieldGroup CreateFieldGroupInternal(GrivisGraphEdge edge, IDictionary<ColumnSchema, int> suffixesByColumn, string id, IDictionary<string, object> record,
            IDictionary<string, IEnumerable<LookupObject>> lookupRecords, ISet<ColumnSchema> visibleColumns, IList<FieldGroup> parentGroups)
        {
            var graph = edge.Target;
            var schema = graph.Table;
            var gid = GetGidFromRecord(record, edge);
            // The suffix map is indexed for every column before filtering, so each column of the
            // table needs an entry. A column is kept only if its suffixed field name has dialog
            // settings and it is in visibleColumns.
            var fieldObjects = schema.ColumnList
                // find columns that should be displayed
                .Where(column => _dialogSettings.ContainsKey(
                    column.Name.GetFieldName(suffixesByColumn[column])))
                .Select(column => new
                {
                    Column = column,
                    Settings = _dialogSettings[column.Name.GetFieldName(suffixesByColumn[column])]
                })
                .Where(cs => visibleColumns.Contains(cs.Column))
                .Select(cs => CreateFieldObject(schema.TableName, cs.Column, suffixesByColumn[cs.Column], cs.Settings, GetValue(edge, cs.Column, record), lookupRecords))
                .ToList();

            // The first primary-key column names the group's display column; without one it is
            // null.
            var displayColumn =
                schema.ColumnList.FirstOrDefault(c => c.IsPrimaryKey)?.Name;

            return new FieldGroup(id, gid, displayColumn, schema.TableName, fieldObjects, parentGroups);
        }

        private static object GetValue(GrivisGraphEdge edge, ColumnSchema column, IDictionary<string, object> record)
        {
            var columnAlias = SqlNameUtils.GetColumnAlias(column, edge);

            if (record == null)
            {
                return null;
            }

            // Point columns are read from the companion key formed by the alias plus WktGeometry,
            // and interpolation turns a null value into an empty string.
            if (IsPoint(column))
            {
                return $"{record?[$"{columnAlias}WktGeometry"]}";
            }

            return record?[columnAlias];
        }

        private string GetGidFromRecord(IDictionary<string, object> record, GrivisGraphEdge edge)
        {
            // The GID is read under the target table's alias combined with the GID column. A null
            // record or a missing key gives null rather than an error, unlike GetRefGidFromRecord.
            var tableAlias = SqlNameUtils.GetTableAlias(edge.Target, edge.ForeignKey);
            var columnAlias = SqlNameUtils.GetColumnAlias(tableAlias, _geosProConstants.GIDColumn);

            if (record == null)
            {
                return null;
            }

            if (!record.TryGetValue(columnAlias, out object value))
            {
                return null;
            }

            return value?.ToString();
        }

        private FieldObject CreateFieldObject(string tableName, ColumnSchema schema, int attributeSuffix, IDictionary<string, G5Setting> settings, object value, IDictionary<string, IEnumerable<LookupObject>> lookupRecords)
        {
            var name = schema.Name.GetFieldName(attributeSuffix);
            var columnNumberSetting = settings.GetValueOrDefault(G5SettingsConstants.ColumnIndex);
            var labelSetting = settings.GetValueOrDefault(G5SettingsConstants.Label);

            // Label falls back to the column name. Type comes from TypeLookup by schema type,
            // otherwise from the value's runtime type, which is null for a null value. Geometry
            // values are sent as strings, and SortIndex is set only when the column-index setting
            // exists and its value is in the sort lookup.
            var fieldObject = new FieldObject
            {
                TableName = tableName,
                DbName = schema.Name,
                Name = name,
                Label = labelSetting?.Value ?? schema.Name,
                Type = GeosProConstants.TypeLookup.ContainsKey(schema.Type) ? GeosProConstants.TypeLookup[schema.Type] : value?.GetType(),
                InterlisType = schema.Type,
                Value = IsGeometry(schema) ? value?.ToString() : value,
                IsReadOnly = schema.IsReadonly,
                IsRequired = schema.IsRequired,
                Precision = schema.Precision,
                SortIndex = columnNumberSetting != null && _sortIndexLookup.ContainsKey(columnNumberSetting.Value) ? (int?) _sortIndexLookup[columnNumberSetting.Value] : null,
                EGeometry = GetEGeometry(schema.EGeometry),
                EPoint = GetEPoint(schema.EPoint)
            };

            // Enum values and lookup entries, matched by suffixed field name, are appended to the
            // lists the FieldObject already holds.
            var populatedEnums = schema.EnumValues.Select(CreateEnumObject).ToList();
            if (populatedEnums.Any())
            {
                fieldObject.EnumList.AddRange(populatedEnums);
            }

            if (lookupRecords.ContainsKey(name))
            {
                fieldObject.Lookup.AddRange(lookupRecords[name]);
            }

            return fieldObject;
        }
        
        private static bool IsPoint(ColumnSchema column)
        {
            return column.Type == "ePoint";
        }

        private static bool IsGeometry(ColumnSchema column)
        {
            return column.Type == "eGeometry";
        }

        private static EnumObject CreateEnumObject(EnumValue enumValue)
        {
            return new EnumObject
            {
                Value = enumValue.Value,
                Name = enumValue.Name
            };
        }

        /// <summary>
        /// Both geometry mappers copy model settings to DTOs and pass null through.
        /// </summary>
        private static Dto.Dialog.EGeometry GetEGeometry(Models.EGeometry eGeometry)
        {
            if (eGeometry == null)
            {
                return null;
            }

            return new Dto.Dialog.EGeometry
            {
                Dim = eGeometry.Dim,
                Topo = eGeometry.Topo,
                LineType = eGeometry.LineType
            };
        }

        private static Dto.Dialog.EPoint GetEPoint(Models.EPoint ePoint)
        {
            if (ePoint == null)
            {
                return null;
            }

            return new Dto.Dialog.EPoint
            {
                Xmin = ePoint.Xmin,
                Xmax = ePoint.Xmax,
                Ymin = ePoint.Ymin,
                Ymax = ePoint.Ymax
            };
        }
    }
}
