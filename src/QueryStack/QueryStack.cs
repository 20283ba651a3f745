using System.Collections.Generic;
using UnityEngine;

namespace QueryStack
{
    /// <summary>
    /// Runs queued queries one at a time, in order, over frames.
    /// </summary>
    public class QueryStack : MonoBehaviour
    {
        private static QueryStack instance;

        private readonly List<IQuery> queries = new List<IQuery>();
        private IQuery current;

        /// <summary>
        /// Made on first use, on a GameObject of its own.
        /// </summary>
        public static QueryStack Instance
        {
            get {
                if (instance == null) {
                    instance = new GameObject("QueryStack").AddComponent<QueryStack>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Queues the query, unless it is queued already.
        /// </summary>
        public void request(IQuery query)
        {
            if (!queries.Contains(query)) {
                queries.Add(query);
            }
        }

        /// <summary>
        /// Terminates the running query once it is complete, then executes the next.
        /// </summary>
        private void Update()
        {
            if (current != null && current.IsComplete) {
                current.terminate();
                queries.Remove(current);
                current = null;
            }

            if (current == null && queries.Count > 0) {
                current = queries[0];
                current.execute();
            }
        }
    }
}
