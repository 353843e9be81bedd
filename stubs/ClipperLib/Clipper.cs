// Stands in for ClipperLib 6 (Angus Johnson's Clipper, class Clipper and its IntPoint and
// PolyTree types), which no registry serves. The clipping itself is handed on to Clipper2 2.0.0
// (Clipper2Lib.Clipper64); only the members the tree calls are here. The ClipperLib enums
// (ClipType, PolyType, PolyFillType, JoinType, EndType) are the project's own (022).
using System.Collections.Generic;
using System.Linq;

using Clipper2Lib;

namespace ClipperLib
{
    // --- points and paths
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Truncates, as ClipperLib 6 does.
        /// </summary>
        public IntPoint(double x, double y)
        {
            X = (long)x;
            Y = (long)y;
        }

        public override string ToString()
        {
            return X + "," + Y;
        }
    }

    /// <summary>
    /// A node of a clipping result: its contour and the nodes it contains (holes in an outer
    /// polygon, islands in a hole). Open paths are children of the tree marked IsOpen.
    /// </summary>
    public class PolyNode
    {
        internal readonly List<PolyNode> children = new List<PolyNode>();

        public PolyNode Parent { get; internal set; }
        public List<IntPoint> Contour { get; internal set; } = new List<IntPoint>();
        public List<PolyNode> Childs => children;
        public int ChildCount => children.Count;
        public bool IsOpen { get; internal set; }

        public bool IsHole
        {
            get
            {
                bool hole = true;
                for (var node = Parent; node != null; node = node.Parent)
                {
                    hole = !hole;
                }
                return !IsOpen && hole && Parent != null && !(this is PolyTree);
            }
        }

        /// <summary>
        /// The next node in depth-first order: the first child, else the next sibling of this
        /// node or of the nearest parent that has one; null after the last node.
        /// </summary>
        public PolyNode GetNext()
        {
            if (children.Count > 0)
            {
                return children[0];
            }
            for (PolyNode node = this; node.Parent != null; node = node.Parent)
            {
                List<PolyNode> siblings = node.Parent.children;
                int index = siblings.IndexOf(node);
                if (index + 1 < siblings.Count)
                {
                    return siblings[index + 1];
                }
            }
            return null;
        }

        internal void Add(PolyNode child)
        {
            child.Parent = this;
            children.Add(child);
        }
    }

    public class PolyTree : PolyNode
    {
        /// <summary>
        /// The first node below the root, or null for an empty tree.
        /// </summary>
        public PolyNode GetFirst()
        {
            return children.Count > 0 ? children[0] : null;
        }

        public void Clear()
        {
            children.Clear();
        }

        /// <summary>
        /// Number of nodes in the whole tree.
        /// </summary>
        public int Total
        {
            get
            {
                int total = 0;
                var stack = new Stack<PolyNode>(children);
                while (stack.Count > 0)
                {
                    var node = stack.Pop();
                    total++;
                    foreach (var child in node.children)
                    {
                        stack.Push(child);
                    }
                }
                return total;
            }
        }
    }

    // --- clipping
    public class Clipper
    {
        readonly Paths64 subjects = new Paths64();
        readonly Paths64 openSubjects = new Paths64();
        readonly Paths64 clips = new Paths64();

        public Clipper(int initOptions = 0)
        {
        }

        public bool AddPath(List<IntPoint> path, PolyType polyType, bool closed)
        {
            if (path == null || path.Count < (closed ? 3 : 2))
            {
                return false;
            }
            var converted = ToPath64(path);
            if (polyType == PolyType.ptClip)
            {
                if (!closed)
                {
                    return false;
                }
                clips.Add(converted);
            }
            else if (closed)
            {
                subjects.Add(converted);
            }
            else
            {
                openSubjects.Add(converted);
            }
            return true;
        }

        public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            bool added = false;
            foreach (var path in paths)
            {
                added |= AddPath(path, polyType, closed);
            }
            return added;
        }

        public void Clear()
        {
            subjects.Clear();
            openSubjects.Clear();
            clips.Clear();
        }

        /// <summary>
        /// Closed results only; Clipper2 takes one fill rule, the subject's.
        /// </summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution,
            PolyFillType subjFillType = PolyFillType.pftEvenOdd, PolyFillType clipFillType = PolyFillType.pftEvenOdd)
        {
            var closed = new Paths64();
            var open = new Paths64();
            bool ok = Engine().Execute(ToClipType(clipType), ToFillRule(subjFillType), closed, open);
            solution.Clear();
            solution.AddRange(closed.Select(FromPath64));
            return ok;
        }

        public bool Execute(ClipType clipType, PolyTree polytree,
            PolyFillType subjFillType = PolyFillType.pftEvenOdd, PolyFillType clipFillType = PolyFillType.pftEvenOdd)
        {
            var tree = new PolyTree64();
            var open = new Paths64();
            bool ok = Engine().Execute(ToClipType(clipType), ToFillRule(subjFillType), tree, open);
            polytree.Clear();
            CopyTree(tree, polytree);
            foreach (var path in open)
            {
                polytree.Add(new PolyNode() { Contour = FromPath64(path), IsOpen = true });
            }
            return ok;
        }

        /// <summary>
        /// 1 inside, -1 on the boundary, 0 outside.
        /// </summary>
        public static int PointInPolygon(IntPoint pt, List<IntPoint> path)
        {
            switch (Clipper2Lib.Clipper.PointInPolygon(new Point64(pt.X, pt.Y), ToPath64(path)))
            {
                case PointInPolygonResult.IsInside:
                    return 1;
                case PointInPolygonResult.IsOn:
                    return -1;
                default:
                    return 0;
            }
        }

        Clipper64 Engine()
        {
            var engine = new Clipper64();
            engine.AddSubject(subjects);
            engine.AddOpenSubject(openSubjects);
            engine.AddClip(clips);
            return engine;
        }

        static void CopyTree(PolyPath64 from, PolyNode to)
        {
            for (int i = 0; i < from.Count; i++)
            {
                var child = from[i];
                var node = new PolyNode() { Contour = FromPath64(child.Polygon) };
                to.Add(node);
                CopyTree(child, node);
            }
        }

        // --- conversions
        internal static Path64 ToPath64(List<IntPoint> path)
        {
            var result = new Path64(path.Count);
            foreach (var p in path)
            {
                result.Add(new Point64(p.X, p.Y));
            }
            return result;
        }

        internal static List<IntPoint> FromPath64(Path64 path)
        {
            var result = new List<IntPoint>(path?.Count ?? 0);
            if (path != null)
            {
                foreach (var p in path)
                {
                    result.Add(new IntPoint(p.X, p.Y));
                }
            }
            return result;
        }

        static Clipper2Lib.ClipType ToClipType(ClipType clipType)
        {
            switch (clipType)
            {
                case ClipType.ctUnion:
                    return Clipper2Lib.ClipType.Union;
                case ClipType.ctDifference:
                    return Clipper2Lib.ClipType.Difference;
                case ClipType.ctXor:
                    return Clipper2Lib.ClipType.Xor;
                default:
                    return Clipper2Lib.ClipType.Intersection;
            }
        }

        internal static FillRule ToFillRule(PolyFillType fillType)
        {
            switch (fillType)
            {
                case PolyFillType.pftNonZero:
                    return FillRule.NonZero;
                case PolyFillType.pftPositive:
                    return FillRule.Positive;
                case PolyFillType.pftNegative:
                    return FillRule.Negative;
                default:
                    return FillRule.EvenOdd;
            }
        }
    }
}
