/*
 * Represents a two-dimensional point with float X and Y, built from a line string, converted to
 * and from GPoint and GeogPosition, and read or written in binary. Read takes an identifier and
 * then X and Y; Write emits the identifier, X and Y in that order. Equality compares the
 * coordinates only, and the Shape is built on first use and then cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;

namespace Quamero.Data.S100
{
	public class GM_Point : GM_Object
	{
		public static List<GM_Point> CreatePointsFromLineString( string linesString )
		{
			List<GM_Point> result = new List<GM_Point>();

			List<GPoint> gpoints = GPoint.CreatePointsFromLineString( linesString );
			for ( int i = 0; i < gpoints.Count; i++ ) {
				GPoint point = gpoints[i];
				// Each coordinate is narrowed to float, so digits beyond float precision are
				// dropped.
				result.Add( new GM_Point( (float)point.x, (float)point.y ) );
			}

			return result;
		}

		public GM_Point()
		{

		}

		public GM_Point( float x, float y )
		{
			X = x;
			Y = y;
		}

		public GM_Point( double x, double y ) :
			this( (float)x, (float)y )
		{
		}

		public float X { get; set; }
		public float Y { get; set; }
		public uint RCID { get; set; }

		public GeogPosition AsGeogPosition {
			get {
				// GeogPosition takes latitude first, so Y is passed as latitude and X as
				// longitude; normalize is false, so the stored values are kept as they are.
				return new GeogPosition( Y, X, normalize: false );
			}
			set {
				X = (float)value.Point.x;
				Y = (float)value.Point.y;
			}
		}

		public override void Read( BinaryReader r )
		{
			Identifier = (ulong)r.ReadInt64();
			// Two floats are read as one block: X first, then Y.
			float[] vs = S100_DatabaseReadWriter.ReadFloatAsBlock( r, 2 );
			X = vs[0];
			Y = vs[1];

		}

		public override void Write( BinaryWriter w )
		{
			w.Write( Identifier );
			w.Write( (float)X );
			w.Write( (float)Y );
		}

		#region Non-Complex Attributes [Public]

		Shape shape;
		public Shape Shape {
			get {
				// Built on first access only; later changes to X or Y do not rebuild the cached
				// shape.
				if ( shape == null ) {
					shape = S100ShapeBuilder.GetShapePoint( this );
				}
				return shape;
			}
		}
		#endregion

		public Action OnUpdate { get; set; }
		public void DoUpdate()
		{
			if ( OnUpdate != null ) {
				OnUpdate();
			}
		}

		#region Spatial Attributes [Public]

		public GPoint GPoint { get { return new GPoint( X, Y ); } }

		public override string ToString()
		{
			return GPoint.ToString();
		}

		public bool Equals( GM_Point p )
		{
			// if parameter is null, return false.
			if ( ((object)p) == null ) {
				return false;
			}
			// Optimization for a common success case.
			if ( (object)this == (object)p ) {
				return true;
			}
			if ( (object)this == null ) {
				return false;
			}
			// Exact float comparison; RCID, Identifier and OnUpdate play no part in equality.
			return X == p.X && Y == p.Y;
		}

		public override bool Equals( object obj )
		{
			return Equals( obj as GM_Point );
		}

		public override int GetHashCode()
		{
			int latitudeHash = AsGeogPosition.Latitude.GetHashCode();
			return AsGeogPosition.Longitude.GetHashCode() + ( 1 << 12 ) + latitudeHash;
		}

		public static bool operator ==( GM_Point lhs, GM_Point rhs )
		{
			// If left hand side is null...
			if ( (object)lhs == null ) {
				// ...and right hand side is null...
				if ( (object)rhs == null ) {
					// ...both are null and are Equal.
					return true;
				}

				// ...right hand side is not null, therefore not Equal.
				return false;
			}
			// Return true if the field match:
			return lhs.Equals( rhs );
		}

		public static bool operator !=( GM_Point lhs, GM_Point rhs )
		{
			return !( lhs == rhs );
		}

		#endregion
	}
}
