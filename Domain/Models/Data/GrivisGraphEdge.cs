/*
 * Represents a directed QuikGraph edge between two GrivisGraphNode instances, labelled by the
 * ForeignKey linking their tables, with value equality over key, source and target.
 */
using QuikGraph;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Data
{
    public sealed class GrivisGraphEdge : IEdge<GrivisGraphNode>
    {
        public GrivisGraphEdge(ForeignKey foreignKey, GrivisGraphNode source, GrivisGraphNode target)
        {
            ForeignKey = foreignKey;
            Source = source;
            Target = target;
        }

        public ForeignKey ForeignKey { get; }

        // IEdge<T> Implementation
        public GrivisGraphNode Source { get; }
        public GrivisGraphNode Target { get; }

        public override string ToString()
        {
            // For example, nodes whose tables are Haltung and Rohrprofil with key column
            // RohrprofilRef render as "Haltung --RohrprofilRef--> Rohrprofil".
            return $"{Source} --{ForeignKey.KeyColumn.Name}--> {Target}";
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((GrivisGraphEdge) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the three hashes with multiplier 397 in unchecked arithmetic, so
                // overflow wraps instead of throwing; a null member counts as 0.
                var hashCode = (ForeignKey != null ? ForeignKey.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Source != null ? Source.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Target != null ? Target.GetHashCode() : 0);
                return hashCode;
            }
        }

        private bool Equals(GrivisGraphEdge other)
        {
            // ForeignKey does not override Equals, so edges match only when they share the same
            // ForeignKey instance; nodes compare by their tables.
            return Equals(ForeignKey, other.ForeignKey) && Equals(Source, other.Source) && Equals(Target, other.Target);
        }
    }
}
