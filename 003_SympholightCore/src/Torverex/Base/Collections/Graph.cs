using System.Collections.Generic;

namespace Torverex.Base.Collections
{
    /// <summary>
    /// A work list ordered by dependencies: a node is a root, and may be taken, only while none of
    /// its predecessors is still in the graph. An object is held at most once.
    /// </summary>
    public sealed class Graph<T>
    {
        private readonly bool _allowCycles;
        private readonly Dictionary<T, GraphNode> _nodes = new Dictionary<T, GraphNode>();
        private readonly List<GraphNode> _roots = new List<GraphNode>();

        /// <param name="allowCycles">When false, a predecessor that would close a cycle is refused.</param>
        public Graph(bool allowCycles)
        {
            _allowCycles = allowCycles;
        }

        /// <summary>
        /// The nodes without predecessors, in the order they became roots.
        /// </summary>
        public IList<GraphNode> Roots
        {
            get { return _roots; }
        }

        public int Count
        {
            get { return _nodes.Count; }
        }

        /// <summary>
        /// Adds the object, or returns its node, marked as added again, when it is already held.
        /// </summary>
        public GraphNode Add(T nodeObject)
        {
            GraphNode node;
            if (!_nodes.TryGetValue(nodeObject, out node))
            {
                node = new GraphNode(nodeObject);
                _nodes.Add(nodeObject, node);
                _roots.Add(node);
            }
            else
            {
                node.AddedAgain = true;
            }
            return node;
        }

        /// <summary>
        /// Puts the given objects ahead of the node. Returns false when none could be added.
        /// </summary>
        public bool AddPredecessors(GraphNode node, IList<T> predecessors)
        {
            bool added = false;
            for (int i = 0; i < predecessors.Count; i++)
            {
                var predecessor = Add(predecessors[i]);
                if (predecessor == node || node.Predecessors.Contains(predecessor))
                    continue;
                if (!_allowCycles && IsReachable(node, predecessor))
                    continue;
                node.Predecessors.Add(predecessor);
                predecessor.Successors.Add(node);
                added = true;
            }
            if (node.Predecessors.Count > 0)
                _roots.Remove(node);
            return added;
        }

        /// <summary>
        /// Removes the object's node, if the object is held.
        /// </summary>
        public void Remove(T nodeObject)
        {
            GraphNode node;
            if (_nodes.TryGetValue(nodeObject, out node))
                Remove(node);
        }

        /// <summary>
        /// Removes the node; successors left without predecessors become roots.
        /// </summary>
        public void Remove(GraphNode node)
        {
            if (!_nodes.Remove(node.NodeObject))
                return;
            _roots.Remove(node);
            foreach (var predecessor in node.Predecessors)
                predecessor.Successors.Remove(node);
            foreach (var successor in node.Successors)
            {
                successor.Predecessors.Remove(node);
                if (successor.Predecessors.Count == 0 && !_roots.Contains(successor))
                    _roots.Add(successor);
            }
            node.Predecessors.Clear();
            node.Successors.Clear();
        }

        public void Clear()
        {
            _nodes.Clear();
            _roots.Clear();
        }

        private static bool IsReachable(GraphNode from, GraphNode to)
        {
            var pending = new Stack<GraphNode>();
            var seen = new HashSet<GraphNode>();
            pending.Push(from);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                if (current == to)
                    return true;
                if (!seen.Add(current))
                    continue;
                foreach (var successor in current.Successors)
                    pending.Push(successor);
            }
            return false;
        }

        /// <summary>
        /// One object in the graph with its links.
        /// </summary>
        public sealed class GraphNode
        {
            internal GraphNode(T nodeObject)
            {
                NodeObject = nodeObject;
            }

            public T NodeObject { get; }

            /// <summary>
            /// Set when the object is added while its node is already held; the graph never clears it.
            /// </summary>
            public bool AddedAgain { get; set; }

            internal List<GraphNode> Predecessors { get; } = new List<GraphNode>();

            internal List<GraphNode> Successors { get; } = new List<GraphNode>();
        }
    }
}
