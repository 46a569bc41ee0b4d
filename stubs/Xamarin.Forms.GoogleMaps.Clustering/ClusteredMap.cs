// Stand-in for Xamarin.Forms.GoogleMaps.Clustering (not served by the registry): a map that also
// keeps the clustering settings it is given (the colour buckets and the algorithm). Nothing is
// drawn or clustered on screen.
using System.Collections.Generic;

namespace Xamarin.Forms.GoogleMaps.Clustering
{
    public enum ClusterAlgorithm
    {
        NonHierarchicalDistanceBased,
        GridBased
    }

    public sealed class ClusterOptions
    {
        private readonly SortedDictionary<int, Color> _buckets = new SortedDictionary<int, Color>();

        public ClusterAlgorithm Algorithm { get; set; }

        /// <summary>
        /// Cluster sizes (lowest first) with the colour a cluster of at least that many pins gets.
        /// </summary>
        public IReadOnlyDictionary<int, Color> Buckets => _buckets;

        public void SetBuckets(Dictionary<int, Color> buckets)
        {
            _buckets.Clear();
            foreach (var bucket in buckets)
            {
                _buckets[bucket.Key] = bucket.Value;
            }
        }
    }

    public class ClusteredMap : Map
    {
        public ClusterOptions ClusterOptions { get; } = new ClusterOptions();
    }
}
