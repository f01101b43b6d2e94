/*
 * Two small enums for graph walks: entering or exiting, and whether traversal is still in progress
 * or finished.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Services {
    public enum TraversalAction { Enter, Exit }
    public enum TraversalState { InTraversal, Traversed }
}
