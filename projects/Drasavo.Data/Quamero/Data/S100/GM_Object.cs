/*
 * Reads and writes S-100 geometry in a compact binary form. The types are points, 3D soundings,
 * multipoints, curves with an optional circle segment, composite curves, rings and surfaces. Each
 * derived class reads and writes its base's fields before its own, so a record starts with the
 * 64-bit identifier and the subclass data follows. Containers nest: a surface holds an exterior
 * ring and a counted list of interior rings, and a ring is a composite curve plus two bytes. A
 * composite curve is a counted list of curves, and each curve carries boundary floats and one
 * segment. Display shapes are built by S100ShapeBuilder on first access and then cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Drasavo.IO.SHP;
using Quamero.Data.IHO.Model;
using Quamero.Data.S101;

namespace Quamero.Data.S100
{
    /// <summary>
    /// Holds the identifier that every derived geometry writes first. Each override here calls the
    /// base Read or Write before its own fields, which keeps the identifier at the head of the
    /// record.
    /// </summary>
    public class GM_Object : IGM_Object, IDBItem, IGMLItem, ICellFeature
    {
        /// <summary>
        /// Cache behind Shape. Nothing in this class resets it, so changes made to the geometry
        /// after the first Shape access do not rebuild the shape.
        /// </summary>
        protected Shape bz;
        public string GMLID { get; set; } = string.Empty;

        public GM_Object()
        {
        }

        public ulong Identifier { get; set; }

        public virtual void Read(BinaryReader r)
        {
            // The value is read as a signed 64-bit number and reinterpreted as unsigned. Write
            // emits the ulong in the same eight bytes, so values above long.MaxValue survive the
            // round trip.
            this.Identifier = (ulong)r.ReadInt64();
        }

        public virtual void Write(BinaryWriter w)
        {
            w.Write(this.Identifier);
        }

        public Shape Shape
        {
            get
            {
                if (bz == null)
                    this.bz = GetShape();
                return bz;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can build its shape another way. The Shape getter calls it only
        /// while the cache is empty.
        /// </summary>
        public virtual Shape GetShape()
        {
            return S100ShapeBuilder.GetShape(this);
        }

        public Action OnUpdate { get; set; }

        public void DoUpdate() => OnUpdate?.Invoke();

        /// <summary>
        /// Reads a type-name tag, then lets the matching class read its own payload. Only the five
        /// names below are recognized. Any other name returns null with the payload unread, which
        /// leaves the stream positioned inside that record. The Write methods here do not emit the
        /// tag, so the writer must put the name, via BinaryWriter.Write(string), before the
        /// payload.
        /// </summary>
        public static IGM_Object ReadObject(BinaryReader r)
        {
            var typename = r.ReadString();
            if (typename == typeof(GM_Point).Name)
            {
                var p = new GM_Point();
                p.Read(r);
                return p;
            }
            if (typename == typeof(GM_MultiPoint).Name)
            {
                var p = new GM_MultiPoint();
                p.Read(r);
                return p;
            }

            if (typename == typeof(GM_Curve).Name)
            {
                var c = new GM_Curve();
                c.Read(r);
                return c;
            }
            if (typename == typeof(GM_CompositeCurve).Name)
            {
                var c = new GM_CompositeCurve();
                c.Read(r);
                return c;
            }
            if (typename == typeof(GM_Surface).Name)
            {
                var s = new GM_Surface();
                s.Read(r);
                return s;
            }
            return null;
        }
    }

    /// <summary>
    /// Stand-alone 3D point that does not derive from GM_Object. Its own record carries the
    /// identifier, S-101 feature names and attribute associations ahead of X, Y and Z.
    /// </summary>
    public class GM_Point3 : IGM_Object, IDBItem, IGMLItem, ICellFeature
    {
        private bool adjusted;
        public string GMLID { get; set; } = string.Empty;

        public Shape shape;
        private string strAdjustedRecord = string.Empty;
        /// <summary>
        /// Starts with an empty feature set. AttributeAssociations stays null until Read finds at
        /// least one entry.
        /// </summary>
        public GM_Point3(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.S101Features = new();
        }

        /// <summary>
        /// Narrows each double to float, so precision beyond about seven significant digits is
        /// lost.
        /// </summary>
        public GM_Point3(double x, double y, double z) : this((float)x, (float)y, (float)z)
        {
        }

        public ulong Identifier { get; set; }

        public HashSet<string> S101Features { get; set; }
        public Dictionary<S101AttributeAssociation, S101InformationAssociation> AttributeAssociations { get; set; }

        /// <summary>
        /// Longitude
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// Latitude
        /// </summary>
        public float Y { get; set; }

        /// <summary>
        /// Depth is always positive in S100 regardless of the vertical datum
        /// </summary>
        public float Z { get; private set; }

        public uint RCID { get; set; }
        public Drasavo.IO.Spatial.GPoint AsPoint { get { return new Drasavo.IO.Spatial.GPoint() { x = this.X, y = this.Y }; } }

        /// <summary>
        /// Only the first accepted correction applies: once adjusted is set, later calls are
        /// ignored, and a value equal to S102Reading.FillValue is never accepted. The record keeps
        /// the old Z and the new value to two decimals; for example Z 12.5 and newValue 12.347 give
        /// "from 12.5 to 12.35".
        /// </summary>
        public void AdjustReading(double newValue)
        {
            if (!adjusted && newValue != S102.S102Reading.FillValue)
            {
                strAdjustedRecord = $"Value adjusted from {Z} to {newValue:F2} - [WLA]";
                Z = (float)newValue;
                adjusted = true;
            }
        }
        public bool Adjusted { get { return adjusted; } }
        public string AdjustedRecord { get { return strAdjustedRecord; } }

        /// <summary>
        /// Order must match Write: identifier, feature count and names, association count and
        /// key/value pairs, then X, Y and Z as singles. A zero count leaves that collection as it
        /// was, so a fresh instance keeps its empty feature set and null associations.
        /// </summary>
        public void Read(BinaryReader r)
        {
            this.Identifier = (ulong)r.ReadInt64();
            int s101ItemsCount = r.ReadInt32();
            if(s101ItemsCount > 0)
            {
                S101Features = new();
                for (int i = 0; i < s101ItemsCount; i++)
                    this.S101Features.Add(r.ReadString());
            }
            var aaCount = r.ReadInt32();
            if(aaCount > 0)
            {
                this.AttributeAssociations = new();
                for (int i = 0; i < aaCount; i++)
                { 
                    var k = new S101AttributeAssociation();
                    k.Read(r);
                    var v = new S101InformationAssociation();
                    v.Read(r);
                    // Indexer assignment, so a key equal to an earlier one keeps the later value
                    // instead of throwing.
                    AttributeAssociations[k] = v;
                }
            }

            this.X = r.ReadSingle();
            this.Y = r.ReadSingle();
            this.Z = r.ReadSingle();
        }

        public void Write(BinaryWriter w)
        {
            w.Write(this.Identifier);
            // A null collection is written as count 0, which Read cannot tell apart from an empty
            // one.
            if (this.S101Features != null)
            {
                w.Write(this.S101Features.Count);
                foreach (var item in this.S101Features)
                    w.Write(item);
            }
            else
                w.Write(0);
            if (this.AttributeAssociations != null)
            {
                w.Write(this.AttributeAssociations.Count);
                foreach (var k in this.AttributeAssociations.Keys)
                {
                    k.Write(w);
                    this.AttributeAssociations[k].Write(w);
                }
            }
            else
                w.Write(0);

            w.Write(this.X);
            w.Write(this.Y);
            w.Write(this.Z);
        }

        /// <summary>
        /// Built once through S100ShapeBuilder and cached in the public shape field. Setting that
        /// field to null makes the next access rebuild it.
        /// </summary>
        public Shape Shape
        {
            get
            {
                if (shape == null)
                    this.shape = S100ShapeBuilder.GetShape(this);
                return shape;
            }
        }

        public Action OnUpdate { get; set; }

        public void DoUpdate() => OnUpdate?.Invoke();
    }

    /// <summary>
    /// Point set whose Type is the number of coordinates per point. Read builds GM_Point items when
    /// Type is 2 and GM_Point3 items for any other value.
    /// </summary>
    public class GM_MultiPoint : GM_Object
    {
        /// <summary>
        /// Points stays null and Type stays 0 until Read or the other constructor sets them.
        /// </summary>
        public GM_MultiPoint() { }

        public GM_MultiPoint(int type)
        {
            this.Type = type;
            this.Points = new();
        }

        public int Type { get; private set; }
        public bool Is2D => this.Type == 2;
        public List<IGM_Object> Points { get; set; }
        public uint RCID { get; set; }

        public override void Read(BinaryReader r)
        {
            base.Read(r);
            Type = r.ReadInt32();
            Points = new();
            int count = r.ReadInt32();
            // The block holds count * Type floats. For example, count 4 with Type 3 gives 12
            // floats, and the loop steps through 0, 3, 6 and 9 to build four GM_Point3 values.
            var flat = S100_DatabaseReadWriter.ReadFloatAsBlock(r, count * Type);
            for (int i = 0; i < flat.Length; i += Type)
            {
                if (Type == 2)
                    Points.Add(new GM_Point(flat[i], flat[i + 1]));
                else
                    Points.Add(new GM_Point3(flat[i], flat[i + 1], flat[i + 2]));
            }
        }

        public override void Write(BinaryWriter w)
        {
            base.Write(w);
            w.Write(Type);
            w.Write(Points.Count);
            // When Type is 2 each point must be a GM_Point, and when it is 3 a GM_Point3;
            // otherwise the cast throws InvalidCastException. For any other Type the slots stay
            // zero.
            float[] flat = new float[Points.Count * this.Type];
            for (int i = 0; i < Points.Count; i++)
            {
                if (this.Type == 2)
                {
                    flat[Type * i] = ((GM_Point)Points[i]).X;
                    flat[Type * i + 1] = ((GM_Point)Points[i]).Y;
                }
                else if (this.Type == 3)
                {
                    flat[Type * i] = ((GM_Point3)Points[i]).X;
                    flat[Type * i + 1] = ((GM_Point3)Points[i]).Y;
                    flat[Type * i + 2] = ((GM_Point3)Points[i]).Z;
                }
            }
            S100_DatabaseReadWriter.WriteFloatAsBlock(w, flat);
        }
    }

    /// <summary>
    /// Note : A valid curve contains a minimum of two points, 
    /// i.e., boundary array is having a minimum size of 2
    /// </summary>
    public class GM_Curve : GM_Object
    {
        /// <summary>
        /// Both start empty, so Read can append boundary points straight away.
        /// </summary>
        public GM_Curve()
        {
            this.Boundary = new();
            this.Curve_Segment = new();
        }

        /// <summary>
        /// NULL : Implies N/A
        ///+ : Implies the curve follows the standard orientation
        ///- : Implies the curve follows the inverse orientation
        /// </summary>
        public Orientation Orientation { get; set; }
        public Interpolation Interpolation { get; set; }
        /// <summary>
        /// Note :The actual locations of the begin and end points are specified in the bounding
        /// array, which contains ordered moving instructions used to build the curve.  They should
        /// coincide with, and be reconciled with, the coordinates of the begin and end points as given
        /// by curve segments.
        /// </summary>
        public List<GM_Point> Boundary { get; set; }
        /// <summary>
        /// A possibly empty array of Curve Segments used to specify non-linear geometry
        /// of portions of the curve joining consecutive position pairs in the bounding
        /// array.
        /// </summary>
        public GM_Curve_Segment Curve_Segment { get; set; }

        /// <summary>
        /// Returns a line made up of the boundary points
        /// </summary>
        public Drasavo.Data.Navigation.Line AsLine
        {
            // Each boundary point goes through AsGeogPosition and is added latitude first, then
            // longitude, the order LinePoint takes.
            get
            {
                var line = new Drasavo.Data.Navigation.Line();
                foreach (var gm_point in this.Boundary)
                {
                    var pos = gm_point.AsGeogPosition;
                    line.Add(new Drasavo.Data.Navigation.LinePoint(pos.Latitude, pos.Longitude));
                }
                return line;
            }
            // Replaces the whole boundary, copying each line point's x and y into X and Y narrowed
            // to float.
            set
            {
                this.Boundary.Clear();
                foreach (var gp in value.LinePoints)
                {
                    this.Boundary.Add(new GM_Point() { X = (float)gp.Point.x, Y = (float)gp.Point.y });
                }
            }
        }

        /// <summary>
        /// True only when the segment has exactly two control points, keyed Begining and End. Any
        /// other count or mix of keys gives false.
        /// </summary>
        public bool IsEdge
        {
            get
            {
                var answer = false;
                if (this.Curve_Segment.ControlPoints.Count == 2)
                {
                    answer = this.Curve_Segment.ControlPoints.ContainsKey(TopologyIndicator.Begining)
                                && this.Curve_Segment.ControlPoints.ContainsKey(TopologyIndicator.End);
                }

                return answer;
            }
        }

        public bool IsArc
        {
            get { return false; }
        }

        public uint RCID { get; set; }

        /// <summary>
        /// Closes the boundary by appending the first point when it differs from the last. With two
        /// or fewer points nothing happens. The comparison is exact, so coordinates that differ by
        /// any amount count as open.
        /// </summary>
        public void Close()
        {
            if (this.Boundary.Count > 2)
            {
                var first = this.Boundary.FirstOrDefault();
                var last = this.Boundary.LastOrDefault();
                if (first.X != last.X || first.Y != last.Y)
                    this.Boundary.Add(first);
            }
        }

        public override void Read(BinaryReader r)
        {
            base.Read(r);
            this.Orientation = (Orientation)r.ReadByte();
            // Interpolation codes run 1 to 11, so the top bit of the byte is free to mark a
            // circle-by-center-point segment; a curve without one is stored as before.
            byte interpolation = r.ReadByte();
            // For example, byte 0x85 gives Interpolation 5 with a circle segment, and 0x05 gives
            // the same interpolation with a plain segment.
            this.Interpolation = (Interpolation)(interpolation & 0x7F);

            int count = r.ReadInt32();
            var flat = S100_DatabaseReadWriter.ReadFloatAsBlock(r, count * 2);
            for (int i = 0; i < flat.Length; i += 2)
            {
                // Points are appended, so Read expects a fresh instance whose Boundary is still
                // empty.
                this.Boundary.Add(new GM_Point(flat[i], flat[i + 1]));
            }

            // A circle segment is read as one, so its radius and angles are consumed too.
            this.Curve_Segment = (interpolation & 0x80) != 0 ? new GM_CircleByCenterPoint() : new GM_Curve_Segment();
            this.Curve_Segment.Read(r);
        }

        public override void Write(BinaryWriter w)
        {
            base.Write(w);
            w.Write((byte)this.Orientation);
            // Sets the top bit for a circle segment so that Read picks the same segment type.
            // Interpolation values must stay below 0x80 or they would collide with that flag.
            w.Write((byte)((byte)this.Interpolation | (this.Curve_Segment is GM_CircleByCenterPoint ? 0x80 : 0)));
            w.Write(this.Boundary.Count);
            float[] flat = new float[this.Boundary.Count * 2];
            for (int i = 0; i < this.Boundary.Count; i++)
            {
                flat[2 * i] = this.Boundary[i].X;
                flat[2 * i + 1] = this.Boundary[i].Y;
            }
            S100_DatabaseReadWriter.WriteFloatAsBlock(w, flat);
            this.Curve_Segment.Write(w);
        }
    }

    public class GM_CompositeCurve : GM_Object
    {
        public GM_CompositeCurve()
        {
            Curves = new();
        }

        /// <summary>
        /// Gets or sets a collection of GM_Curve objects even though this
        /// should really be interface IList of GM_CurveSegment objects.
        /// </summary>
        public List<GM_Curve> Curves { get; set; }

        /// <summary>
        /// A count is followed by that many full curve records, each with its own identifier, all
        /// after the composite's identifier.
        /// </summary>
        public override void Read(BinaryReader r)
        {
            base.Read(r);
            int count = r.ReadInt32();
            this.Curves = new();
            for (int i = 0; i < count; i++)
            {
                var c = new GM_Curve();
                c.Read(r);
                this.Curves.Add(c);
            }
        }

        public override void Write(BinaryWriter w)
        {
            base.Write(w);
            w.Write(Curves.Count);
            foreach (var c in Curves)
                c.Write(w);
        }
    }

    /// <summary>
    /// Just a composite curve enhanced with a usage indicator and orientation
    /// </summary>
    public class GM_Ring : GM_CompositeCurve
    {
        public GM_Ring()
        {
        }

        /// <summary>
        /// Gets or sets usage indicator for the value of the Curves in the 
        /// base class.
        /// </summary>
        public UsageIndicator UsageIndicator { get; set; }
        /// <summary>
        /// This is a rendering instruction that applies to the whole value 
        /// of the base class Curves.
        /// </summary>
        public Orientation Orientation { get; set; }

        /// <summary>
        /// The usage and orientation bytes follow the curve list rather than preceding it.
        /// </summary>
        public override void Read(BinaryReader r)
        {
            base.Read(r);
            this.UsageIndicator = (UsageIndicator)r.ReadByte();
            this.Orientation = (Orientation)r.ReadByte();
        }

        public override void Write(BinaryWriter w)
        {
            base.Write(w);
            w.Write((byte)this.UsageIndicator);
            w.Write((byte)this.Orientation);
        }
    }

    public class GM_Curve_Segment : IDBItem
    {
        public GM_Curve_Segment()
        {
            this.ControlPoints = new();
        }

        /// <summary>
        /// Key : Topology Indicator
        /// Value : Geometric Point
        /// </summary>
        public Dictionary<TopologyIndicator, GM_Point> ControlPoints { get; set; }

        /// <summary>
        /// Each entry is a topology byte followed by the point's own record. A repeated topology
        /// byte overwrites the earlier point rather than failing.
        /// </summary>
        public virtual void Read(BinaryReader r)
        {
            var cgtCount = r.ReadInt32();
            this.ControlPoints = new();
            for (int i = 0; i < cgtCount; i++)
            { 
                var ti = (TopologyIndicator)r.ReadByte();
                var gp = new GM_Point();
                gp.Read(r);
                ControlPoints[ti] = gp;
            }
        }

        public virtual void Write(BinaryWriter w)
        {
            w.Write(this.ControlPoints.Count);
            // Entries go out in dictionary enumeration order. Read rebuilds them by key, so the
            // order does not matter to it.
            foreach(var ti in this.ControlPoints.Keys)
            {
                w.Write((byte)ti);
                this.ControlPoints[ti].Write(w);
            }
        }

        public Action OnUpdate { get; set; }

        public void DoUpdate() => OnUpdate?.Invoke();
    }

    /// <summary>
    /// Stored as an ordinary segment's control points followed by radius, start angle and angular
    /// distance. GM_Curve marks it with the top interpolation bit so that Read consumes these three
    /// extra floats.
    /// </summary>
    public class GM_CircleByCenterPoint : GM_Curve_Segment, IDBItem, IShape
    {
        public float Radius { get; set; }
        public float StartAngle { get; set; }

        /// <summary>
        /// -180 .. 180 is the range of angles whose arcs should encompass the arc defined by
        ///            start angle + angular distance.
        /// </summary>
        public float AngularDistance { get; set; }

        public Drasavo.Data.Navigation.GeogPosition Center
        {
            get
            {
                // The center is the control point keyed BeginingAndEnd. Without that key, Center
                // returns null.
                if (this.ControlPoints.TryGetValue(TopologyIndicator.BeginingAndEnd, out var c))
                    return c.AsGeogPosition;

                return null;
            }
        }

        public override void Read(BinaryReader r)
        {
            base.Read(r);
            Radius = r.ReadSingle();
            StartAngle = r.ReadSingle();
            AngularDistance = r.ReadSingle();
        }

        public override void Write(BinaryWriter w)
        {
            base.Write(w);
            w.Write(this.Radius);
            w.Write(this.StartAngle);
            w.Write(this.AngularDistance);
        }
    }

    public class GM_Surface : GM_Object
    {
        /// <summary>
        /// Public fields that start with an empty exterior ring and no interior rings; Read
        /// replaces both.
        /// </summary>
        public GM_Ring Exterior = new ();
        public List<GM_Ring> Interior = new ();

        public GM_Surface() { }

        /// <summary>
        /// The record is the identifier, the exterior ring, the interior count, then each interior
        /// ring.
        /// </summary>
        public override void Read(BinaryReader r)
        {
            base.Read(r);
            Exterior = new();
            Exterior.Read(r);
            int count = r.ReadInt32();
            Interior = new();
            for (int i = 0; i < count; i++)
            {
                var ring = new GM_Ring();
                ring.Read(r);
                this.Interior.Add(ring);
            }
        }

        public override void Write(BinaryWriter w)
        {
            base.Write(w);
            this.Exterior.Write(w);
            w.Write(this.Interior.Count);
            foreach (var item in this.Interior)
                item.Write(w);
        }
    }
}
