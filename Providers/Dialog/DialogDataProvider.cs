/*
 * Loads one dialog record and writes dialog field groups back to the database, using SqlKata
 * queries. GetDialogData validates its input, filters the root table by a key column and selects
 * its visible, key and foreign-key columns. When asked, it also left-joins every table below the
 * root in the table graph, in topological order. Geometry and point columns are read as WKT
 * through raw selects that depend on the database type. UpdateViewObject and InsertViewObject both
 * build their column values in GetData, which for area and surface geometries also runs statements
 * against a companion segment table as it goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Services;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.Sql.SqlKata;
using SqlKata;
using static SqlKata.Expressions;

namespace Garrolor.CH.GeosProServicesApi.Providers.Dialog
{
    public sealed class DialogDataProvider : IDialogDataProvider
    {
        private readonly IQueryFactory _queryFactory;
        private readonly DatabaseType _databaseType;
        private readonly GeosProConstants _geosProConstants;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public DialogDataProvider(IQueryFactory queryFactory, DatabaseType databaseType)
        {
            _queryFactory = queryFactory;
            _databaseType = databaseType;
            // Built once from the database type; supplies the GID and ID column names and the
            // other dialect-specific names used below.
            _geosProConstants = new GeosProConstants(databaseType);
        }

        /// <summary>
        /// Returns the first result row as a map from selected column or alias to value, or null
        /// when no row matches; with joins the query can yield several rows, but only the first is
        /// returned.
        /// </summary>
        public IDictionary<string, object> GetDialogData(TableSchema schema, string id, string idColumn,
            IVisibleColumnsService visibleColumnsService, bool includeReferencedTableJoins, GrivisGraphNode grivisHierarchyRoot)
        {
            CheckArguments(schema, id, idColumn, visibleColumnsService, grivisHierarchyRoot);
            return BuildAndExecuteQuery(schema, id, idColumn, visibleColumnsService, includeReferencedTableJoins, grivisHierarchyRoot);
        }

        /// <summary>
        /// Fails fast, before any SQL is built; the bool joins flag needs no check.
        /// </summary>
        private static void CheckArguments(TableSchema schema, string id, string idColumn, IVisibleColumnsService visibleColumnsService, GrivisGraphNode grivisHierarchyRoot)
        {
            if (schema == null) throw new ArgumentNullException(nameof(schema));
            if (string.IsNullOrEmpty(schema.TableName)) throw new ArgumentException("table name property must not be null or empty", nameof(schema));
            if (string.IsNullOrEmpty(id)) throw new ArgumentNullException(nameof(id));
            if (string.IsNullOrEmpty(idColumn)) throw new ArgumentNullException(nameof(idColumn));
            if (visibleColumnsService == null) throw new ArgumentNullException(nameof(visibleColumnsService));
            if (grivisHierarchyRoot == null) throw new ArgumentNullException(nameof(grivisHierarchyRoot));
        }

        private IDictionary<string, object> BuildAndExecuteQuery(TableSchema schema, string id, string idColumn,
            IVisibleColumnsService visibleColumnsService, bool addJoins, GrivisGraphNode grivisHierarchyRoot)
        {
            Log.Debug($"get data from table '{schema.TableName}' for id '{id}'");
            var query = BuildQuery(grivisHierarchyRoot, idColumn, id, visibleColumnsService);
            var joinQuery = addJoins ? AddJoins(query, grivisHierarchyRoot, visibleColumnsService) : query;
            LoggingUtils.CompileQueryForLog(joinQuery, _queryFactory);
            // The row comes back untyped and is cast to a dictionary; FirstOrDefault gives null
            // for no match, and casting null succeeds.
            return (IDictionary<string, object>)joinQuery.FirstOrDefault();
        }

        private IQuery BuildQuery(GrivisGraphNode rootNode, string idColumn, string id, IVisibleColumnsService visibleColumnsService)
        {
            // Single() requires the root node to have exactly one incoming edge, which supplies
            // the table alias and the visible-column set; zero or several edges throw
            // InvalidOperationException.
            var incomingEdge = rootNode.IncomingEdges.Single();
            var tableName = SqlNameUtils.GetAliasedTableName(incomingEdge);
            var qualifiedIdColumn = string.IsNullOrEmpty(idColumn) ? _geosProConstants.GIDColumn : idColumn;
            var qualifiedKeyColumn =
                SqlNameUtils.GetQualifiedColumnName(SqlNameUtils.GetTableAlias(rootNode), qualifiedIdColumn);
            // The key filter compares as an integer only when the ID column is used and the id
            // parses, e.g. "42" becomes 42; otherwise, e.g. "abc" or any GID lookup, it compares
            // as text.
            var initialQuery = _queryFactory.Query(tableName);
            // GetAttrValue always returns the GID as a string by default, and set the it as the Id in the view object (not as integer, as it should be)
            var query = qualifiedIdColumn == _geosProConstants.IDColumn && int.TryParse(id, out var idValue)
                ? initialQuery.Where(qualifiedKeyColumn, idValue)
                : initialQuery.Where(qualifiedKeyColumn, id);
            // Selects for the root table use the root's incoming edge, so its columns are aliased
            // the same way as joined tables.
            AddSelects(query, incomingEdge, visibleColumnsService.GetVisibleColumns(incomingEdge));
            return query;
        }

        /// <summary>
        /// Adds a left join for every node of the graph below the root, in topological order,
        /// so queries can return multiple rows.
        /// </summary>
        private IQuery AddJoins(IQuery query, GrivisGraphNode rootNode, IVisibleColumnsService visibleColumnsService)
        {
            // First node is the root parent and does not need to be joined
            foreach (var nodeWithIncomingEdges in TopologicalSortGrivisGraph(rootNode).Skip(1))
            {
                // Parents come before children in the sorted order, so each join's ON clause only
                // refers to aliases that are already joined.
                AddJoinForTable(query, visibleColumnsService, nodeWithIncomingEdges);
            }
            return query;
        }

        /// <summary>
        /// Graph is ALREADY the reverse of the DAG
        /// This Algorithm implies the fact that the incoming edge set is only really ever filled with
        /// one edge, but the ordering of legs is still done through it. So edges are only ever going from parent node to
        /// child node
        /// </summary>
        private static IList<GrivisGraphNode> TopologicalSortGrivisGraph(GrivisGraphNode rootNode)
        {
            // Kahn's algorithm with a stack: a node is pushed only after every one of its incoming
            // edges has been removed. Nodes not reachable from the root, or caught in a cycle,
            // never appear in the result.
            var nodesWithoutIncomingEdges = new Stack<GrivisGraphNode>();
            nodesWithoutIncomingEdges.Push(rootNode);
            var removedEdges = new HashSet<GrivisGraphEdge>();
            var sortedList = new List<GrivisGraphNode>();
            while (nodesWithoutIncomingEdges.Any())
            {
                var node = nodesWithoutIncomingEdges.Pop();
                sortedList.Add(node);
                foreach (var edge in node.OutgoingEdges)
                {
                    removedEdges.Add(edge);
                    // Example: edges root→A, root→B, A→C, B→C. Popping root pushes A and B.
                    // Popping B removes B→C, but A→C remains, so C waits. Popping A then releases
                    // C. The resulting order is root, B, A, C.
                    if (edge.Target.IncomingEdges.All(incomingEdge => removedEdges.Contains(incomingEdge)))
                    {
                        nodesWithoutIncomingEdges.Push(edge.Target);
                    }
                }
            }
            return sortedList;
        }

        /// <summary>
        /// Adds one join per incoming edge, each under that edge's alias, so a table reached
        /// through two edges is joined and selected twice.
        /// </summary>
        private void AddJoinForTable(IQuery query, IVisibleColumnsService visibleColumnsService, GrivisGraphNode node)
        {
            var foreignTable = node.Table;
            foreach (var incoming in node.IncomingEdges)
            {
                // The ON clause folds OrOn over the parent's incoming edges. Each condition
                // matches the foreign-key column, qualified by the parent's alias, against this
                // table's primary key under the current alias. A parent reached through two edges
                // therefore yields two ORed conditions.
                query.LeftJoin(SqlNameUtils.GetAliasedTableName(incoming),
                    join => incoming.Source.IncomingEdges.Aggregate(join, (current, parentEdge) => current.OrOn(
                        SqlNameUtils.GetQualifiedColumnName(incoming.ForeignKey.KeyColumn, parentEdge),
                        SqlNameUtils.GetQualifiedColumnName(foreignTable.PrimaryKey, incoming),
                        "=")));
                AddSelects(query, incoming, visibleColumnsService.GetVisibleColumns(incoming));
            }
        }

        /// <summary>
        /// Point columns end up selected twice: as a plain column and as a WKT coordinate column.
        /// Geometry columns are selected only as WKT.
        /// </summary>
        private void AddSelects(IQuery query, GrivisGraphEdge edge, ISet<ColumnSchema> visibleColumns)
        {
            var visibleAndKeyColumns = AddKeyColumns(visibleColumns, edge.Target.Table);
            AddColumnSelects(query, edge, visibleAndKeyColumns);
            AddGeometrySelects(query, edge, visibleAndKeyColumns);
            AddPointSelects(query, edge, visibleAndKeyColumns);
        }

        private IList<ColumnSchema> AddKeyColumns(ISet<ColumnSchema> visibleColumns, TableSchema table)
        {
            // Union removes duplicates, so a key column that is also visible is selected once. The
            // primary key, the GID and every foreign-key column are always selected, and the joins
            // and callers rely on these.
            var visibleAndKeyColumns = visibleColumns.Union(new HashSet<ColumnSchema>() { table.PrimaryKey, table.Columns[_geosProConstants.GIDColumn] });
            return visibleAndKeyColumns.Union(table.ForeignKeyList.Select(foreignKey => foreignKey.KeyColumn)).ToList();
        }

        private static void AddColumnSelects(IQuery query, GrivisGraphEdge edge, IList<ColumnSchema> visibleAndKeyColumns)
        {
            // Only eGeometry columns are excluded here; their raw value is replaced by the text
            // form in AddGeometrySelects.
            foreach (var qualifiedColumnName in SqlNameUtils.GetQualifiedColumnNamesForColumns(
                         visibleAndKeyColumns.Where(x => x.Type != "eGeometry").ToList(), edge))
            {
                query.Select(qualifiedColumnName);
            }
        }

        private void AddGeometrySelects(IQuery query, GrivisGraphEdge edge, IList<ColumnSchema> visibleAndKeyColumns)
        {
            foreach (var geometryColumn in visibleAndKeyColumns.Where(column => column.Type == "eGeometry"))
            {
                var qualifiedGeometry = SqlNameUtils.GetQualifiedColumnName(geometryColumn, edge);
                var geometryAlias = SqlNameUtils.GetColumnAlias(geometryColumn, edge);
                var (select, raw) = GetGeometrySelect(qualifiedGeometry, geometryAlias);
                AddToQuery(query, select, raw);
            }
        }

        private void AddPointSelects(IQuery query, GrivisGraphEdge edge, IList<ColumnSchema> visibleAndKeyColumns)
        {
            foreach (var pointColumn in visibleAndKeyColumns.Where(column => column.Type == "ePoint"))
            {
                var qualifiedPoint = SqlNameUtils.GetQualifiedColumnName(pointColumn, edge);
                var pointAlias = SqlNameUtils.GetColumnAlias(pointColumn, edge);
                var (select, raw) = GetCoordinateSelect(qualifiedPoint, pointAlias, "WktGeometry");
                AddToQuery(query, select, raw);
            }
        }

        /// <summary>
        /// Returns the select text and whether it must go through SelectRaw. SQL Server calls the
        /// column's STAsText method, PostgreSQL wraps the escaped name in ST_AsText, and other
        /// databases select the column unchanged.
        /// </summary>
        private (string, bool) GetGeometrySelect(string qualifiedGeometry, string geometryAlias)
        {
            switch (_databaseType)
            {
                case DatabaseType.SqlServer:
                    return ($"{qualifiedGeometry}.STAsText() AS {geometryAlias}", true);
                case DatabaseType.PostGreSQL:
                    var escapedGeometry = SqlNameUtils.Escape(qualifiedGeometry ?? "");
                    // The alias sits in SqlKata's [ ] identifier syntax, which the compiler
                    // rewrites into the dialect's quoting inside raw SQL.
                    return ($"ST_AsText({escapedGeometry}) AS [{geometryAlias}]", true);
                default:
                    return ($"{qualifiedGeometry} AS {geometryAlias}", false);
            }
        }

        /// <summary>
        /// Reads the companion coordinate column, not the point column itself. For qualified point
        /// t.P with alias A on SQL Server, this yields "t.P_SPA.STAsText() AS AWktGeometry";
        /// PostgreSQL uses the lowercase _spa suffix.
        /// </summary>
        private (string, bool) GetCoordinateSelect(string qualifiedPoint, string pointAlias, string postfix)
        {
            var finalColumnName = $"{pointAlias}{postfix}";
            switch (_databaseType)
            {
                case DatabaseType.SqlServer:
                    return ($"{qualifiedPoint}_SPA.STAsText() AS {finalColumnName}", true);
                case DatabaseType.PostGreSQL:
                    var escapedColumnName = SqlNameUtils.Escape($"{qualifiedPoint}_spa");
                    return ($"ST_AsText({escapedColumnName}) AS [{finalColumnName}]", true);
                default:
                    return ($"{qualifiedPoint} AS {finalColumnName}", false);
            }
        }

        /// <summary>
        /// Raw text is passed through to SQL as written, apart from identifier wrapping; a non-raw
        /// select lets SqlKata parse "col AS alias".
        /// </summary>
        private static void AddToQuery(IQuery query, string select, bool raw)
        {
            if (raw)
            {
                query.SelectRaw(select);
            }
            else
            {
                query.Select(select);
            }
        }

        /// <summary>
        /// Only the view object's field group and its parents are written; the view object itself
        /// carries no columns.
        /// </summary>
        public void UpdateViewObject(ViewObject viewObject)
        {
            if (viewObject == null) throw new ArgumentNullException(nameof(viewObject));
            UpdateFieldGroup(viewObject.FieldGroup);
        }

        /// <summary>
        /// Updates every row whose GID matches, then recurses into parent groups that are non-null
        /// and have at least one field. Each update runs as its own statement.
        /// </summary>
        private void UpdateFieldGroup(FieldGroup fieldGroup)
        {
            if (fieldGroup == null) throw new ArgumentNullException(nameof(fieldGroup));
            if (string.IsNullOrEmpty(fieldGroup.TableName)) throw new ArgumentException("TableName must not be null or empty", nameof(fieldGroup));
            if (string.IsNullOrEmpty(fieldGroup.GID)) throw new ArgumentException("GID must not be null or empty", nameof(fieldGroup));
            Log.Debug($"update field group {fieldGroup.GID}");
            var affectedRows = _queryFactory.Query(fieldGroup.TableName)
                .Where(_geosProConstants.GIDColumn, fieldGroup.GID)
                .Update(GetData(fieldGroup));
            // The affected-row count is only logged; zero rows raises no error.
            Log.Debug($"update of field group {fieldGroup.GID} affected {affectedRows} row(s)");

            foreach (var parentFieldGroup in fieldGroup.ParentGroups)
            {
                if (parentFieldGroup != null && parentFieldGroup.FieldObjects.Count > 0)
                {
                    UpdateFieldGroup(parentFieldGroup);
                }
            }
        }

        /// <summary>
        /// Maps writable fields to column values. Read-only fields are skipped. A null or empty
        /// value sets the column to null. Area and surface geometries also change the companion
        /// table named "&lt;table&gt;_&lt;column&gt;" right away, before the caller's update or
        /// insert runs.
        /// </summary>
        private Dictionary<string, object> GetData(FieldGroup fieldGroup)
        {
            var data = new Dictionary<string, object>();
            GeosProConstants constants = new(_databaseType);
            foreach (var fieldObject in fieldGroup.FieldObjects)
            {
                if (fieldObject.IsReadOnly) { continue; }
                if (fieldObject.Value == null || string.IsNullOrEmpty(fieldObject.Value.ToString()))
                {
                    var dbName = fieldObject.DbName;
                    // An emptied point clears its companion coordinate column rather than the
                    // point column.
                    if (fieldObject.InterlisType == "ePoint")
                    {
                        dbName += constants.SpaPostfix;
                    }
                    if (fieldObject.EGeometry != null)
                    {
                        if (fieldObject.EGeometry.Topo == "eTopoArea" || fieldObject.EGeometry.Topo == "eTopoSurface")
                        {
                            // Clearing an area or surface geometry deletes all of its stored
                            // segments for this GID; the GID is a bound parameter, while the table
                            // name is interpolated.
                            _queryFactory.Select($"Delete FROM {fieldGroup.TableName}_{fieldObject.DbName} WHERE {constants.G5Gid}=@gid;",
                                new { gid = fieldGroup.GID });
                        }
                    }
                    // Dictionary.Add throws ArgumentException if two fields map to the same column
                    // name.
                    data.Add(dbName, null);
                    continue;
                }
                switch (fieldObject.InterlisType)
                {
                    case "eGeometry":
                        var convertedField = GeometryUtils.UpdateGeometryFieldFromWkt(_databaseType,
                            fieldObject.Value);
                        // The converted WKT expression is wrapped in UnsafeLiteral, so it goes
                        // into the SQL as literal text instead of a bound parameter and is
                        // evaluated by the database.
                        data.Add(fieldObject.DbName, UnsafeLiteral(convertedField, false));
                        if (!(fieldObject.EGeometry is null) && (fieldObject.EGeometry.Topo == "eTopoArea" || fieldObject.EGeometry.Topo == "eTopoSurface"))
                        {
                            // Builds a statement that writes the polygon's line segments for this
                            // GID into the companion table, using the constants' GID, line-number
                            // and geometry column names.
                            var createViewQuery = GeometryUtils.ConvertPolygonToLineSegments(_databaseType, fieldObject.Value.ToString(), $"{fieldGroup.TableName}_{fieldObject.DbName}", fieldGroup.GID, constants.G5Gid, constants.G5Lnum, constants.Geometry);
                            // createViewQuery is null when fieldObject.Value was "POLYGON EMPTY"
                            // Because it will be empty (no line segments) until the user adds new one
                            if (string.IsNullOrEmpty(createViewQuery))
                            {
                                continue;
                            }
                            // Runs the segment statement at once, independently of the main update
                            // or insert.
                            _queryFactory.Select(createViewQuery);
                        }
                        break;
                    case "ePoint":
                        var spaDbName = fieldObject.DbName + "_SPA";
                        // Uses the same suffix case as GetCoordinateSelect, uppercase for SQL
                        // Server and lowercase for PostgreSQL, so reads and writes hit the same
                        // column.
                        if (_databaseType == DatabaseType.PostGreSQL) { spaDbName = fieldObject.DbName + "_spa"; }
                        data.Add(spaDbName, UnsafeLiteral(GeometryUtils.UpdateGeometryFieldFromWkt(_databaseType,
                            fieldObject.Value), false));
                        break;
                    default:
                        // Plain values go to SqlKata unchanged and are bound as parameters.
                        data.Add(fieldObject.DbName, fieldObject.Value);
                        break;
                }
            }

            return data;
        }

        /// <summary>
        /// Inserts only the top field group; unlike the update path, parent groups are not visited.
        /// </summary>
        public void InsertViewObject(ViewObject viewObject)
        {
            if (viewObject == null) throw new ArgumentNullException(nameof(viewObject));
            InsertFieldGroup(viewObject.FieldGroup);
        }

        /// <summary>
        /// Unlike UpdateFieldGroup, this does not require a GID. The GID is written explicitly, and
        /// any segment statements from GetData have already run for that GID before the row is
        /// inserted.
        /// </summary>
        private void InsertFieldGroup(FieldGroup fieldGroup)
        {
            if (fieldGroup == null) throw new ArgumentNullException(nameof(fieldGroup));
            if (string.IsNullOrEmpty(fieldGroup.TableName)) throw new ArgumentException("TableName must not be null or empty", nameof(fieldGroup));
            Log.Debug($"insert field group {fieldGroup.GID}");
            var data = GetData(fieldGroup);
            // Throws ArgumentException if a writable field already maps to the GID column.
            data.Add(_geosProConstants.GIDColumn, fieldGroup.GID);
            var affectedRows = _queryFactory.Query(fieldGroup.TableName).Insert(data);
            Log.Debug($"insert of field group {fieldGroup.GID} affected {affectedRows} row(s)");
        }
    }
}
