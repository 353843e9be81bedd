// Stand-in for ClipperLib 6 (the C# Clipper library, namespace ClipperLib), which the registry does
// not serve. It keeps the version 6 surface that the tree calls (Clipper, ClipperOffset, IntPoint,
// PolyTree, PolyNode and the enums) and hands the work on to Clipper2 (Clipper2Lib).
// Differences: Clipper2 takes one fill rule, so Execute uses the subject fill type for both sets.
using System;
using System.Collections.Generic;
using System.Linq;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    // --- enums (values as in ClipperLib 6)
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
    public enum PolyType { ptSubject, ptClip };
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };
    public enum JoinType { jtSquare, jtRound, jtMiter };
    public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound };

    // --- IntPoint
    public struct IntPoint : IEquatable<IntPoint>
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public IntPoint(double x, double y)
        {
            X = (long)x;
            Y = (long)y;
        }

        public IntPoint(IntPoint pt)
        {
            X = pt.X;
            Y = pt.Y;
        }

        public static bool operator ==(IntPoint a, IntPoint b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(IntPoint a, IntPoint b) => !(a == b);
        public bool Equals(IntPoint other) => this == other;
        public override bool Equals(object obj) => obj is IntPoint p && this == p;
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => X + "," + Y;

        internal C2.Point64 ToPoint64() => new C2.Point64(X, Y);
        internal static IntPoint From(C2.Point64 p) => new IntPoint(p.X, p.Y);
    }

    // --- PolyNode / PolyTree
    public class PolyNode
    {
        internal PolyNode parent;
        internal List<IntPoint> polygon = new List<IntPoint>();
        internal int index;
        internal List<PolyNode> childs = new List<PolyNode>();

        public int ChildCount => childs.Count;
        public List<IntPoint> Contour => polygon;
        public List<PolyNode> Childs => childs;
        public PolyNode Parent => parent;
        public bool IsOpen { get; internal set; }

        /// <summary>
        /// An outer contour has an even depth below the root; a hole an odd one.
        /// </summary>
        public bool IsHole
        {
            get
            {
                bool result = true;
                PolyNode node = parent;
                while (node != null)
                {
                    result = !result;
                    node = node.parent;
                }
                return result;
            }
        }

        internal void AddChild(PolyNode child)
        {
            child.parent = this;
            child.index = childs.Count;
            childs.Add(child);
        }

        /// <summary>
        /// Next node in a depth-first walk of the tree, or null after the last.
        /// </summary>
        public PolyNode GetNext()
        {
            if (childs.Count > 0)
                return childs[0];
            return GetNextSiblingUp();
        }

        internal PolyNode GetNextSiblingUp()
        {
            if (parent == null)
                return null;
            if (index == parent.childs.Count - 1)
                return parent.GetNextSiblingUp();
            return parent.childs[index + 1];
        }
    }

    public class PolyTree : PolyNode
    {
        public void Clear()
        {
            childs.Clear();
        }

        public PolyNode GetFirst()
        {
            return childs.Count > 0 ? childs[0] : null;
        }

        /// <summary>
        /// Number of nodes below the root.
        /// </summary>
        public int Total
        {
            get
            {
                int count = 0;
                for (PolyNode node = GetFirst(); node != null; node = node.GetNext())
                    count++;
                return count;
            }
        }
    }

    // --- Clipper
    public class Clipper
    {
        private readonly C2.Paths64 subjects = new C2.Paths64();
        private readonly C2.Paths64 openSubjects = new C2.Paths64();
        private readonly C2.Paths64 clips = new C2.Paths64();

        public Clipper(int InitOptions = 0)
        {
        }

        public bool AddPath(List<IntPoint> pg, PolyType polyType, bool Closed)
        {
            if (pg == null || pg.Count < (Closed ? 3 : 2))
                return false;
            var path = new C2.Path64(pg.Select(p => p.ToPoint64()));
            if (polyType == PolyType.ptClip)
            {
                // Open clip paths are not supported by Clipper 6 either.
                if (!Closed)
                    return false;
                clips.Add(path);
            }
            else if (Closed)
            {
                subjects.Add(path);
            }
            else
            {
                openSubjects.Add(path);
            }
            return true;
        }

        public bool AddPaths(List<List<IntPoint>> ppg, PolyType polyType, bool closed)
        {
            bool result = false;
            foreach (var pg in ppg)
            {
                if (AddPath(pg, polyType, closed))
                    result = true;
            }
            return result;
        }

        public void Clear()
        {
            subjects.Clear();
            openSubjects.Clear();
            clips.Clear();
        }

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType FillType = PolyFillType.pftEvenOdd)
        {
            return Execute(clipType, solution, FillType, FillType);
        }

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            solution.Clear();
            var closed = new C2.Paths64();
            var open = new C2.Paths64();
            if (!Run(clipType, subjFillType, closed, open))
                return false;
            solution.AddRange(closed.Select(ToList));
            return true;
        }

        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType FillType = PolyFillType.pftEvenOdd)
        {
            return Execute(clipType, polytree, FillType, FillType);
        }

        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            polytree.Clear();
            var clipper = Create();
            var tree = new C2.PolyTree64();
            var open = new C2.Paths64();
            if (!clipper.Execute(Convert(clipType), Convert(subjFillType), tree, open))
                return false;
            CopyChildren(tree, polytree);
            // Clipper 6 returns open paths as open children of the root.
            foreach (var path in open)
            {
                polytree.AddChild(new PolyNode { polygon = ToList(path), IsOpen = true });
            }
            return true;
        }

        /// <summary>
        /// Returns 0 when the point is outside, 1 when inside and -1 when on the boundary.
        /// </summary>
        public static int PointInPolygon(IntPoint pt, List<IntPoint> path)
        {
            var result = C2.Clipper.PointInPolygon(pt.ToPoint64(), new C2.Path64(path.Select(p => p.ToPoint64())));
            switch (result)
            {
                case C2.PointInPolygonResult.IsInside:
                    return 1;
                case C2.PointInPolygonResult.IsOn:
                    return -1;
                default:
                    return 0;
            }
        }

        private bool Run(ClipType clipType, PolyFillType fillType, C2.Paths64 closed, C2.Paths64 open)
        {
            return Create().Execute(Convert(clipType), Convert(fillType), closed, open);
        }

        private C2.Clipper64 Create()
        {
            var clipper = new C2.Clipper64();
            if (subjects.Count > 0)
                clipper.AddSubject(subjects);
            if (openSubjects.Count > 0)
                clipper.AddOpenSubject(openSubjects);
            if (clips.Count > 0)
                clipper.AddClip(clips);
            return clipper;
        }

        private static void CopyChildren(C2.PolyPath64 from, PolyNode to)
        {
            for (int i = 0; i < from.Count; i++)
            {
                var child = (C2.PolyPath64)from[i];
                var node = new PolyNode { polygon = ToList(child.Polygon) };
                to.AddChild(node);
                CopyChildren(child, node);
            }
        }

        internal static List<IntPoint> ToList(C2.Path64 path)
        {
            return path == null ? new List<IntPoint>() : path.Select(IntPoint.From).ToList();
        }

        internal static C2.ClipType Convert(ClipType clipType)
        {
            switch (clipType)
            {
                case ClipType.ctIntersection:
                    return C2.ClipType.Intersection;
                case ClipType.ctUnion:
                    return C2.ClipType.Union;
                case ClipType.ctDifference:
                    return C2.ClipType.Difference;
                default:
                    return C2.ClipType.Xor;
            }
        }

        internal static C2.FillRule Convert(PolyFillType fillType)
        {
            switch (fillType)
            {
                case PolyFillType.pftNonZero:
                    return C2.FillRule.NonZero;
                case PolyFillType.pftPositive:
                    return C2.FillRule.Positive;
                case PolyFillType.pftNegative:
                    return C2.FillRule.Negative;
                default:
                    return C2.FillRule.EvenOdd;
            }
        }
    }

    // --- ClipperOffset
    public class ClipperOffset
    {
        private readonly C2.ClipperOffset offset;

        public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25)
        {
            offset = new C2.ClipperOffset(miterLimit, arcTolerance);
        }

        public void Clear()
        {
            offset.Clear();
        }

        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            offset.AddPath(new C2.Path64(path.Select(p => p.ToPoint64())), Convert(joinType), Convert(endType));
        }

        public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType)
        {
            foreach (var path in paths)
                AddPath(path, joinType, endType);
        }

        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            var result = new C2.Paths64();
            offset.Execute(delta, result);
            solution = result.Select(Clipper.ToList).ToList();
        }

        private static C2.JoinType Convert(JoinType joinType)
        {
            switch (joinType)
            {
                case JoinType.jtRound:
                    return C2.JoinType.Round;
                case JoinType.jtMiter:
                    return C2.JoinType.Miter;
                default:
                    return C2.JoinType.Square;
            }
        }

        private static C2.EndType Convert(EndType endType)
        {
            switch (endType)
            {
                case EndType.etClosedLine:
                    return C2.EndType.Joined;
                case EndType.etOpenButt:
                    return C2.EndType.Butt;
                case EndType.etOpenSquare:
                    return C2.EndType.Square;
                case EndType.etOpenRound:
                    return C2.EndType.Round;
                default:
                    return C2.EndType.Polygon;
            }
        }
    }
}
