/*
 * Builds a graph of tables from a starting table by following foreign keys depth-first with an
 * explicit stack, down to MaxAllowedHierarchyDepth levels. Each table gets at most one node,
 * reused through the visited map, and every followed foreign key adds an edge from the referring
 * node to the referenced node. The root gets an incoming edge without a key, so later passes that
 * read incoming edges handle it like any other node.
 */
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services
{
    public static class GrivisHierarchyGraphBuilder
    {
        public static GrivisGraphNode BuildTree(TableSchema schema)
        {
            Dictionary<TableSchema, GrivisGraphNode> visited = new Dictionary<TableSchema, GrivisGraphNode>();

            Dictionary<TableSchema, TraversalState> state = new Dictionary<TableSchema, TraversalState>();

            // An entry either enters a node, which expands its children, or exits it. The Exit
            // entry is pushed before the children, so it pops after all of them.
            Stack<(GrivisGraphNode next, int level, TraversalAction action)> stack = new Stack<(GrivisGraphNode, int, TraversalAction)>();

            GrivisGraphNode root = new GrivisGraphNode(schema);

            //dummy root edge with no FK
            root.AddIncoming(new GrivisGraphEdge(null, null, root));

            stack.Push((root, 0, TraversalAction.Enter));

            while (stack.Any())
            {
                (GrivisGraphNode node, int level, TraversalAction action) = stack.Pop();

                // On Exit the table is marked Traversed, and the check that follows then skips it,
                // so an Exit entry does nothing more.
                if (action == TraversalAction.Exit)
                {
                    state[node.Table] = TraversalState.Traversed;
                }

                if (state.ContainsKey(node.Table) && state[node.Table] == TraversalState.Traversed)
                {
                    continue;
                }

                // Nodes at the depth limit are neither expanded nor marked, so the same table met
                // again at a shallower depth can still be expanded.
                if (level >= GeosProConstants.MaxAllowedHierarchyDepth)
                {
                    continue;
                }

                state[node.Table] = TraversalState.InTraversal;
                stack.Push((node, level, TraversalAction.Exit));

                foreach (ForeignKey fk in node.Table.ForeignKeyList)
                {
                    foreach (TableSchema childSchema in fk.ForeignTables)
                    {
                        // References to the table itself and back to the root table are not
                        // followed.
                        if (childSchema == root.Table || childSchema == node.Table)
                        {
                            continue;
                        }

                        // Only fully traversed tables are skipped. A table still InTraversal, such
                        // as an ancestor on the current path, gets an edge and is entered again
                        // one level deeper, which the depth limit bounds.
                        if (state.ContainsKey(childSchema) && state[childSchema] == TraversalState.Traversed)
                        {
                            continue;
                        }

                        GrivisGraphNode child;

                        if (visited.ContainsKey(childSchema))
                        {
                            child = visited[childSchema];
                        }
                        else
                        {
                            child = new GrivisGraphNode(childSchema);
                            visited[childSchema] = child;
                        }

                        // A child is pushed and linked once per referencing key, so two keys to
                        // the same table give two edges to one shared node.
                        stack.Push((child, level + 1, TraversalAction.Enter));

                        GrivisGraphEdge edge = new GrivisGraphEdge(fk, node, child);
                        node.AddChild(edge);
                    }
                }
            }

            return root;
        }
    }
}
