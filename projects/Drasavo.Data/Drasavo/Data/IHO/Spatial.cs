/*
 * Holds one spatial record's 2D and 3D coordinate lists, its bounds and the features that use it.
 * It serialises them after the base IHOObject fields in a fixed order: feature identifiers,
 * bounds, 2D points, then 3D points. The numeric encoding follows FileVersion: version 5 stores
 * ints scaled by scaleFactor, versions above 5 store floats and lower versions store doubles, so a
 * record must be read at the version it was written with. Read fills FeatureID with identifiers
 * only and leaves the features list alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Drasavo.IO.Spatial;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;

namespace Drasavo.Data.IHO
{
    /// <summary>
    /// Generic spatial object representing nodes, edges etc. inaddition to 
    /// adding a simple collection of 2d and 3d points to help the spatial model 
    /// live in the Drasavo world
    /// </summary>
    public class Spatial : IHOObject
    {
        /// <summary>
        /// Creats a spatial object
        /// </summary>
        /// <param name="identifier"></param>
        public Spatial(ulong identifier)
            : base(identifier)
        {
            // Init has to run in every constructor, because the lists and FeatureID stay null
            // until it does.
            this.Init();
        }

        protected Spatial(IVectorRecordId encodingID)
            : base(encodingID.RecordIdentifier)
        {
            // Copies the given id into a VectorRecordID; objects built with the ulong constructor
            // keep EncodingID null.
            this.encodingID = new VectorRecordID(encodingID);
            this.Init();
        }


        /// <summary>
        /// Each added feature is written out by Write; duplicates are not filtered.
        /// </summary>
        internal void AddFeatureReference(Feature feature)
        {
            this.features.Add(feature);
        }


        /// <summary>
        /// Holds the list of features using this object
        /// </summary>
        public List<Feature> Features
        {
            get { return this.features; }
        }

        /// <summary>
        /// Gets the list of 2d points
        /// </summary>
        public List<GPoint> CoordinateList2D
        {
            get { return this.coordinateList2D; }
        }

        /// <summary>
        /// Gets the list of 3d points
        /// </summary>
        public List<GPoint3> CoordinateList3D
        {
            get { return this.coordinateList3D; }
        }


        /// <summary>
        /// Defines the bounds of the spatial
        /// </summary>
        public GBounds Bounds { get; set; }


        private List<Feature> features;

        private List<GPoint> coordinateList2D;

        private List<GPoint3> coordinateList3D;

        private VectorRecordID encodingID;


        public VectorRecordID EncodingID
        {
            get { return encodingID; }
        }

        /// <summary>
        /// Scale for version 5 values: 12.34567 is stored as (int)123456.7 = 123456 and read back
        /// as 12.3456, which keeps four decimal places; magnitudes above about 214748 do not fit in
        /// an int.
        /// </summary>
        private int scaleFactor = 10000;

        private void Init()
        {
            this.features = new List<Feature>();

            // Starts zeroed until Read or a caller sets it.
            this.Bounds = GBounds.Zeroed;

            this.coordinateList2D = new List<GPoint>();
            this.coordinateList3D = new List<GPoint3>();

            this.FeatureID = new List<ulong>();

        }

        /// <summary>
        /// Identifiers read from the file; Write emits the features list, not this one.
        /// </summary>
        public List<ulong> FeatureID { get; private set; }

        public override void Write(BinaryWriter w)
        {

            // pipe the write to the parent
            base.Write(w);

            // write the features. Note spatial objects can be linked to multiple 
            // features
            int count = features.Count;
            // After the count, each feature goes out as its 64-bit Identifier.
            w.Write(count);
            foreach (Feature feature in features)
            {
                w.Write(feature.Identifier);
            }

            // write the bounds
            if (UseVersion5)
            {
                // Bounds go out as top, left, bottom, right, the same order Read takes them in.
                this.WriteAsScaledInt(Bounds.top, w);
                this.WriteAsScaledInt(Bounds.left, w);
                this.WriteAsScaledInt(Bounds.bottom, w);
                this.WriteAsScaledInt(Bounds.right, w);
            }
            else if (UseVersion6)
            {
                this.WriteAsFloat(Bounds.top, w);
                this.WriteAsFloat(Bounds.left, w);
                this.WriteAsFloat(Bounds.bottom, w);
                this.WriteAsFloat(Bounds.right, w);
            }
            else
            {
                w.Write(Bounds.top);
                w.Write(Bounds.left);
                w.Write(Bounds.bottom);
                w.Write(Bounds.right);
            }

            // write the 2d  coordinate values
            count = this.coordinateList2D.Count();
            // Points are written one value at a time, but consecutive x, y pairs give the same
            // bytes as a contiguous array, which is what lets Read take them as one block.
            w.Write(count);
            foreach (GPoint gp in this.CoordinateList2D)
            {
                if (UseVersion5)
                {
                    this.WriteAsScaledInt(gp.x, w);
                    this.WriteAsScaledInt(gp.y, w);
                }
                else if (UseVersion6)
                {
                    this.WriteAsFloat(gp.x, w);
                    this.WriteAsFloat(gp.y, w);
                }
                else
                {
                    w.Write(gp.x);
                    w.Write(gp.y);
                }
            }

            // write the 3d coordinates
            count = this.CoordinateList3D.Count();
            // Three values per point, x, y, z, in the chosen encoding.
            w.Write(count);

            foreach (GPoint3 gp in this.CoordinateList3D)
            {
                if (UseVersion5)
                {
                    this.WriteAsScaledInt(gp.x, w);
                    this.WriteAsScaledInt(gp.y, w);
                    this.WriteAsScaledInt(gp.z, w);
                }
                else if (UseVersion6)
                {


                    this.WriteAsFloat(gp.x, w);
                    this.WriteAsFloat(gp.y, w);
                    this.WriteAsFloat(gp.z, w);
                }
                else
                {
                    w.Write(gp.x);
                    w.Write(gp.y);
                    w.Write(gp.z);
                }
            }
        }

        public override void Read(BinaryReader r)
        {
            // call the parents.
            base.Read(r);

            // read the features
            int count = r.ReadInt32();

            // Up to four identifiers are read one at a time; larger counts are read as one block
            // of count × 8 bytes and copied into a ulong array in machine byte order.
            if (count <= 4)
            {
                for (int index = 0; index < count; index++)
                {
                    this.FeatureID.Add(r.ReadUInt64());
                }
            }
            else
            {
                byte[] featureBytes = r.ReadBytes(count * 8);
                ulong[] featureIds = new ulong[featureBytes.Length / 8];
                Buffer.BlockCopy(featureBytes, 0, featureIds, 0, featureIds.Length * 8);

                foreach (ulong f in featureIds)
                {
                    this.FeatureID.Add(f);
                }
            }

            // read the bounds
            double[] v = ReadDoubleBlocks(r, 4);
            var top = v[0];
            var left = v[1];
            var bottom = v[2];
            var right = v[3];
            // GBounds takes left, bottom, right, top, so the stored top, left, bottom, right
            // values are reordered here.
            Bounds = new GBounds(left, bottom, right, top);

            // read the coordinates into block

            count = r.ReadInt32();
            // With two or more points the list is read as one block of count × 2 values; with zero
            // or one point the single-value reads below are used, and both take the same bytes.
            if (count > 1)
            {
                double[] c = this.ReadDoubleBlocks(r, count * 2);
                for (int i = 0; i < c.Length; i++)
                {
                    GPoint gp = new GPoint();
                    gp.x = c[i];
                    // The pre-increment takes the y value, so together with the loop's own i++
                    // each pass takes two values: [x0, y0, x1, y1] yields two points.
                    gp.y = c[++i];
                    CoordinateList2D.Add(gp);
                }
            }
            else
            {
                for (int index = 0; index < count; index++)
                {
                    GPoint gp = new GPoint();

                    if (UseVersion5)
                    {
                        gp.x = this.ReadIntAsDouble(r);
                        gp.y = this.ReadIntAsDouble(r);
                    }
                    else if (UseVersion6)
                    {
                        gp.x = this.ReadFloatAsDouble(r);
                        gp.y = this.ReadFloatAsDouble(r);
                    }
                    else
                    {
                        gp.x = r.ReadDouble();
                        gp.y = r.ReadDouble();
                    }

                    this.CoordinateList2D.Add(gp);
                }
            }

            // read the 3d coordinates
            count = r.ReadInt32();             // gp3d
            // The same block or single-value split as for 2D points, with three values per point.
            if (count > 1)
            {
                double[] c = this.ReadDoubleBlocks(r, count * 3);
                for (int i = 0; i < c.Length; i += 3)
                {
                    GPoint3 gp = new GPoint3();
                    gp.x = c[i];
                    gp.y = c[i + 1];
                    gp.z = c[i + 2];
                    CoordinateList3D.Add(gp);
                }
            }
            else
            {
                for (int index = 0; index < count; index++)
                {
                    GPoint3 gp = new GPoint3();

                    if (UseVersion5)
                    {
                        gp.x = this.ReadIntAsDouble(r);
                        gp.y = this.ReadIntAsDouble(r);
                        gp.z = this.ReadIntAsDouble(r);
                    }
                    else if (UseVersion6)
                    {
                        gp.x = this.ReadFloatAsDouble(r);
                        gp.y = this.ReadFloatAsDouble(r);
                        gp.z = this.ReadFloatAsDouble(r);
                    }
                    else
                    {
                        gp.x = r.ReadDouble();
                        gp.y = r.ReadDouble();
                        gp.z = r.ReadDouble();
                    }

                    this.CoordinateList3D.Add(gp);
                }
            }

        }

        /// <summary>
        /// Reads count values in the file's encoding and returns them as doubles: 4 bytes each for
        /// version 5 and above, 8 bytes each below that.
        /// </summary>
        private double[] ReadDoubleBlocks(BinaryReader r, int count)
        {
            if (UseVersion5)
            {
                return this.ReadIntasDoubleBlock(r, count);
            }
            else if (UseVersion6)
            {
                return this.ReadFloatAsDoubleBlocks(r, count);
            }
            else
            {
                byte[] bytes = r.ReadBytes(count * 8);
                double[] doubles = new double[bytes.Length / 8];
                // If the stream ends early, ReadBytes returns fewer bytes and the array shrinks to
                // match.
                Buffer.BlockCopy(bytes, 0, doubles, 0, bytes.Length);
                return doubles;
            }
        }


        private double[] ReadIntasDoubleBlock(BinaryReader r, int count)
        {
            byte[] bytes = r.ReadBytes(count * 4);

            var v = new int[bytes.Length / 4];

            System.Buffer.BlockCopy(bytes, 0, v, 0, bytes.Length);

            // convert the ints to doubles using the multipication factor
            var d = new double[count];

            // A stored int of 123456 becomes 12.3456.
            for (var i = 0; i < count; i++)
                d[i] = (double)v[i] / this.scaleFactor;

            return d;
        }

        private double ReadIntAsDouble(BinaryReader r)
        {
            return ((double)r.ReadInt32()) / this.scaleFactor;
        }

        private void WriteAsScaledInt(double dValue, BinaryWriter w)
        {
            // The cast truncates toward zero: -1.23456 × 10000 = -12345.6 becomes -12345.
            int v1 = (int)(dValue * this.scaleFactor);
            w.Write(v1);
        }

        private bool UseVersion5
        {
            get
            {
                // Only exactly 5 selects scaled ints.
                return this.FileVersion == 5;
            }
        }

        private double[] ReadFloatAsDoubleBlocks(BinaryReader r, int count)
        {
            var bytes = r.ReadBytes(count * 4);

            var v = new float[bytes.Length / 4];

            System.Buffer.BlockCopy(bytes, 0, v, 0, bytes.Length);

            // convert the floats to doubles
            var d = new double[count];

            for (var i = 0; i < count; i++)
                d[i] = v[i];

            return d;
        }

        private double ReadFloatAsDouble(BinaryReader r)
        {
            return r.ReadSingle();
        }

        private void WriteAsFloat(double dValue, BinaryWriter w)
        {
            // Narrowing to float keeps about seven significant digits.
            float v1 = (float)dValue;
            w.Write(v1);
        }

        private void WriteFloatAsBlock(BinaryWriter w, float[] fArray)
        {
            byte[] tmpBytes = new byte[fArray.Length * 4];

            Buffer.BlockCopy(fArray, 0, tmpBytes, 0, tmpBytes.Length);

            w.Write(fArray.Length);
            w.Write(tmpBytes);
        }

        private bool UseVersion6
        {
            get
            {
                // Every version above 5 uses floats.
                return this.FileVersion > 5;
            }
        }
    }
}
