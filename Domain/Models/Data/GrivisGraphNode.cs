/*
 * Wraps a TableSchema as a graph node and keeps its incoming and outgoing GrivisGraphEdge lists,
 * exposed only as read-only views. Equality and hash code come from the table, and since
 * TableSchema does not override Equals, two nodes are equal only when they hold the same
 * TableSchema instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Data
{
    public sealed class GrivisGraphNode
    {
        private readonly List<GrivisGraphEdge> _incomingEdges;
        private readonly List<GrivisGraphEdge> _outgoingEdges;

        public GrivisGraphNode(TableSchema table)
        {
            Table = table;
            _incomingEdges = new List<GrivisGraphEdge>();
            _outgoingEdges = new List<GrivisGraphEdge>();
        }

        public TableSchema Table { get; }

        public IReadOnlyList<GrivisGraphEdge> IncomingEdges => _incomingEdges.AsReadOnly();
        public IReadOnlyList<GrivisGraphEdge> OutgoingEdges => _outgoingEdges.AsReadOnly();

        /// <summary>
        /// Links both ends: adds the edge here, then registers it on the target's incoming list.
        /// Duplicates are found by edge equality in a linear scan and throw
        /// InvalidOperationException; if only the target already holds the edge, the throw comes
        /// after the edge was added here.
        /// </summary>
        public void AddChild(GrivisGraphEdge outgoing)
        {
            if (OutgoingEdges.Contains(outgoing))
            {
                throw new InvalidOperationException(
                    $"outgoing edge {outgoing} has already been added to tree");
            }

            _outgoingEdges.Add(outgoing);
            outgoing.Target.AddIncoming(outgoing);
        }

        public void AddIncoming(GrivisGraphEdge incoming)
        {
            if (IncomingEdges.Contains(incoming))
            {
                throw new InvalidOperationException(
                    $"incoming edge {incoming} has already been added to tree");
            }

            _incomingEdges.Add(incoming);
        }

        public override string ToString()
        {
            return Table.TableName;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((GrivisGraphNode) obj);
        }

        public override int GetHashCode()
        {
            if (Table == null) return 0;
            return Table.GetHashCode();
        }

        private bool Equals(GrivisGraphNode other)
        {
            return Equals(Table, other.Table);
        }
    }
}
