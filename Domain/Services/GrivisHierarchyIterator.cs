/*
 * Walks the graph breadth-first from a root and hands out one node per NextNode call, with its
 * depth available through Level. A node is marked visited when it is queued, not when it is
 * returned. So each node is queued at most once and is returned at the smallest depth where it is
 * reached. Outgoing edges of nodes at MaxAllowedHierarchyDepth are not followed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services
{
    public sealed class GrivisHierarchyIterator : IGrivisHierarchyIterator, IDisposable
    {
        private GrivisGraphNode _currentNode;

        private int _currentLevel;

        private readonly Queue<(GrivisGraphNode node, int level)> _queue = new Queue<(GrivisGraphNode node, int level)>();

        private readonly ISet<GrivisGraphNode> _visitedNodes = new HashSet<GrivisGraphNode>();

        public GrivisHierarchyIterator(GrivisGraphNode rootNode)
        {
            _queue.Enqueue((rootNode, 0));
            _visitedNodes.Add(rootNode);
        }

        public bool HasNext()
        {
            return _queue.Any();
        }

        /// <summary>
        /// When the queue is empty nothing changes, and the node returned last is returned again.
        /// That is null before the first call and after Dispose.
        /// </summary>
        public GrivisGraphNode NextNode()
        {
            if (HasNext())
            {
                (GrivisGraphNode node, int level) = _queue.Dequeue();

                _currentNode = node;
                _currentLevel = level;

                if (level < GeosProConstants.MaxAllowedHierarchyDepth)
                {
                    foreach (GrivisGraphEdge adjacentEdge in node.OutgoingEdges)
                    {
                        if (_visitedNodes.Contains(adjacentEdge.Target))
                        {
                            continue;
                        }

                        _queue.Enqueue((adjacentEdge.Target, level + 1));
                        _visitedNodes.Add(adjacentEdge.Target);
                    }
                }
            }

            return _currentNode;
        }

        /// <summary>
        /// Depth of the node last returned by NextNode, 0 for the root.
        /// </summary>
        public int Level()
        {
            return _currentLevel;
        }

        /// <summary>
        /// Consumes the next node exactly as NextNode does, so its children are still queued.
        /// </summary>
        public void Skip()
        {
            NextNode();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clearing both collections makes HasNext return false after disposal.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _queue.Clear();
                _visitedNodes.Clear();
                _currentNode = null;
                _currentLevel = 0;
            }
        }

    }
}
