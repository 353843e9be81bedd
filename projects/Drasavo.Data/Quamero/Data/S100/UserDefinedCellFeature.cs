/*
 * Models one feature of a user-defined cell whose geometry lives in Spatial as a point, curve or
 * surface, chosen by GeometricPrimitive. The primitive decides which empty geometry the
 * constructor and Read create, and how GetShape takes a shape from it; a new surface starts with
 * one empty curve in its exterior. Read and Write mirror each other after the base part:
 * identifier, primitive, three optional strings each preceded by an int flag, the custom-style
 * flag, then a presence flag and the geometry. OnUpdate forwards to the geometry's own update
 * action.
 */
using Drasavo.Data;
using Drasavo.Data.IHO;
using Drasavo.IO.DBF;
using Drasavo.IO.SHP;
using Quamero.Data.IHO.Model;
using Quamero.Data.S101;
using System;
using System.IO;

namespace Quamero.Data.S100
{
    /// <summary>
    /// Models a UserDefinedCell feature.
    /// </summary>
    public class UserDefinedCellFeature : GM_Object, IFeature, ICellFeature
    {
        GeometricPrimitive geometricPrimitive;
        /// <summary>
        /// Assigned by the owning UserDefinedCell's Add from its running feature count.
        /// </summary>
        public int Identifier { get; set; }

        public GeometricPrimitive GeometricPrimitive
        {
            get { return geometricPrimitive; }
            // Setting the primitive resets Style to empty but leaves Spatial as it is.
            set
            {
                geometricPrimitive = value;
                Style = string.Empty;

            }
        }

        public string Style { get; set; }

        public string Fill { get; set; }

        public bool UseCustomStyle { get; set; }

        public string CustomStyle { get; set; }
        public Action OnUpdate
        {
            // Casts Spatial to IDBItem, so a geometry must already be in place; with a null
            // Spatial this fails.
            get { return ((IDBItem)Spatial).OnUpdate; }
            set { ((IDBItem)Spatial).OnUpdate = value; }
        }


        public UserDefinedCell UserDefinedCell { get; set; }
        /// <summary>
        /// Leaves Spatial null and the primitive at its default; Read fills both.
        /// </summary>
        public UserDefinedCellFeature()
        {
            Style = string.Empty;
            Fill = string.Empty;
            CustomStyle = string.Empty;
        }
        public UserDefinedCellFeature(GeometricPrimitive geometricPrimitive)
        {
            Style = string.Empty;
            Fill = string.Empty;
            CustomStyle = string.Empty;

            this.geometricPrimitive = geometricPrimitive;
            // A primitive not listed here leaves Spatial null.
            switch (GeometricPrimitive)
            {
                case GeometricPrimitive.Point:
                    this.Spatial = new GM_Point();
                    break;
                case GeometricPrimitive.Curve:
                    Spatial = new GM_Curve();
                    break;
                case GeometricPrimitive.Surface:
                    Spatial = new GM_Surface();
                    GM_Surface s = Spatial as GM_Surface;
                    if (s != null)
                    {
                        s.Exterior.Curves.Add(new GM_Curve());
                    }
                    break;
                default:
                    break;
            }
        }
        #region GM_Object

        /// <summary>
        /// A surface uses its exterior ring's shape, retyped as a polygon. An unlisted primitive
        /// returns null.
        /// </summary>
        public override Shape GetShape()
        {
            Shape shape = null;
            switch (GeometricPrimitive)
            {
                case GeometricPrimitive.Surface:

                    shape = (Spatial as GM_Surface).Exterior.Shape;
                    shape.Type = ShapeType.Polygon;
                    break;
                case GeometricPrimitive.Curve:

                    shape = (Spatial as GM_Curve).Shape;
                    break;
                case GeometricPrimitive.Point:

                    shape = (Spatial as GM_Point).Shape;
                    break;
                default:

                    break;
            }
            return shape;
        }



        #region IDBItem Members
        public override void Read(BinaryReader r)
        {
            base.Read(r);
            Identifier = r.ReadInt32();
            // This goes through the setter, which empties Style; that is harmless only because
            // Style is read after it.
            GeometricPrimitive = (GeometricPrimitive)r.ReadInt32();
            // Each optional string is preceded by an int. Zero means absent and keeps the empty
            // default; a positive value means the string follows. Only its sign is checked.
            if (r.ReadInt32() > 0)
            {
                Style = r.ReadString();
            }
            if (r.ReadInt32() > 0)
            {
                Fill = r.ReadString();
            }
            UseCustomStyle = r.ReadBoolean();
            if (r.ReadInt32() > 0)
            {
                CustomStyle = r.ReadString();
            }
            // Rebuilds an empty geometry of the primitive just read, as the constructor does, so
            // the geometry's own data can be read into it.
            switch (GeometricPrimitive)
            {

                case GeometricPrimitive.Point:
                    Spatial = new GM_Point();
                    break;
                case GeometricPrimitive.Curve:
                    Spatial = new GM_Curve();
                    break;
                case GeometricPrimitive.Surface:
                    Spatial = new GM_Surface();
                    GM_Surface s = Spatial as GM_Surface;
                    if (s != null)
                    {
                        s.Exterior.Curves.Add(new GM_Curve());
                    }
                    break;
                default:
                    break;

            }
            int hasSpatial = r.ReadInt32();
            // Write stores 1 or 0 here, depending on whether Spatial was null.
            if (hasSpatial > 0)
            {
                ((IDBItem)Spatial).Read(r);
            }
        }
        public override void Write(BinaryWriter w)
        {
            base.Write(w);
            w.Write(Identifier);
            w.Write((int)GeometricPrimitive);
            // Example: Style "abc" is written as the int 3 followed by the string, while an empty
            // Style is a single int 0, which Read treats as absent.
            if (Style != String.Empty)
            {
                w.Write(Style.Length);
                w.Write(Style);
            }
            else
            {
                w.Write(0);
            }
            if (Fill != String.Empty)
            {
                w.Write(Fill.Length);
                w.Write(Fill);
            }
            else
            {
                w.Write(0);
            }
            w.Write(UseCustomStyle);
            if (CustomStyle != String.Empty)
            {
                w.Write(CustomStyle.Length);
                w.Write(CustomStyle);
            }
            else
            {
                w.Write(0);
            }
            // The 1 or 0 flag tells Read whether geometry data follows.
            if (Spatial != null)
            {
                w.Write(1);
                ((IDBItem)Spatial).Write(w);
            }
            else
            {
                w.Write(0);
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// When the constructor or Read sets it for a listed primitive, it holds a GM_Point,
        /// GM_Curve or GM_Surface.
        /// </summary>
        public IGM_Object Spatial { get; set; }
    }


}
