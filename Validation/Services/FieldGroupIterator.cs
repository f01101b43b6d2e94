using System;
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;

namespace Garrolor.CH.GeosProServicesApi.Validation.Services
{
    /// <summary>
    /// Class to iterate a ViewObject's FieldGroup objects from bottom to top (using Breadth First Search Algorithm).
    /// </summary>
    public sealed class FieldGroupIterator : IDisposable
    {
        /// <summary>
        /// Queue to process the view groups in a BFS matter.
        /// </summary>
        private readonly Queue<FieldGroup> _queue = new Queue<FieldGroup>();

        /// <summary>
        /// Set to maintain and sync the visited view groups.
        /// </summary>
        private readonly ISet<FieldGroup> _visitedNodes = new HashSet<FieldGroup>();

        /// <summary>
        /// Current view group being processed.
        /// </summary>
        private FieldGroup _currentNode;
                
        /// <summary>
        /// Creates an instance of the FieldGroupIterator class for a given ViewObject.
        /// </summary>
        /// <param name="viewObject">The view object to iterate.</param>
        public FieldGroupIterator(ViewObject viewObject)
        {
            if (viewObject == null)
            {
                throw new ArgumentNullException("viewObject");
            }

            _queue.Enqueue(viewObject.FieldGroup);
            // The root is marked visited here so a parent chain that loops back to it cannot
            // enqueue it a second time.
            _visitedNodes.Add(viewObject.FieldGroup);
        }

        /// <summary>
        /// Tells if there is an next view group in context to process
        /// </summary>
        /// <returns>True if there is a next view group to process, false otherwise.</returns>
        public bool HasNext()
        {
            return _queue.Any();
        }

        /// <summary>
        /// Returns the next view group to process.
        /// </summary>
        /// <returns>The next element.</returns>
        public FieldGroup NextNode()
        {
            // Once the queue is empty, this returns the last group again instead of throwing, so
            // callers must check HasNext to stop.
            if (!HasNext()) return _currentNode;

            FieldGroup currentFieldGroup = _queue.Dequeue();
            _currentNode = currentFieldGroup;

            // Only parents are followed, so the walk climbs upward from the view's own group, one
            // level at a time.
            foreach (FieldGroup parentFieldGroup in currentFieldGroup.ParentGroups)
            {
                // A group shared by several children is returned only once, and cycles among
                // groups still end.
                if (_visitedNodes.Contains(parentFieldGroup)) continue;
                _queue.Enqueue(parentFieldGroup);
                // Marking on enqueue rather than on dequeue keeps a group from sitting in the
                // queue twice.
                _visitedNodes.Add(parentFieldGroup);
            }
            
            return _currentNode;
        }


        #region IDisposable implementation.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing) return;

            _queue.Clear();
            _visitedNodes.Clear();
            _currentNode = null;
        }
        #endregion
    }
}
