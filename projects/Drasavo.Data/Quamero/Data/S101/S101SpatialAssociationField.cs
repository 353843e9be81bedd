using Drasavo.Data.General;
using System.Diagnostics;

namespace Quamero.Data.S101
{
	/// <summary>
	/// Spatial Association Field CLass for the S-101.
	/// Spatial Association is an aggregate relationship class that joins a set of Geometric Primitives together to form a more complex Spatial Object. Examples:
	/// Point and Line Spatial Object can be identified for 1 Point and a Line joined together.
	/// A Surface Spatial Object can be identified for a pocket of Spatial Objects enclosed by a set of Edge Spatial Objects(joined together into a Ring). 
	/// The relationship between the Spatial Object and its geometry is defined by the SpatialAssociation class.
	/// </summary>
	[DebuggerDisplay(" SPASpatialAssociationField O={Orientation}, smin = {ScaleMinimum}, smax = {ScaleMaximum} Refrec={ReferencedRecordIdentifier.NumericRecordName} RecordID={ReferencedRecordIdentifier.RecordIdentificationNumberString} {RecordUpdateInstruction} Xpix={XpixString},Ypix={YpixString} {Ytyp}{Xtyp}")]
	public class S101SpatialAssociationField : S101ReferenceRecordBaseIdentificationField
	{
        #region PRIVATES 
        private Orientation ornt;
        private uint smin;
        private uint smax;
        private RecordUpdateInstruction saui;
        #endregion
        #region PROPERTIES

        /// <summary>
        /// Spatail Association Field
        /// </summary>
        public Orientation Orientation
        {
            get { return ornt; }
        }

        /// <summary>
        /// Gets the Scale Minimum
        /// </summary>
        public uint ScaleMinimum
        {
            get { return smin; }
        }
        /// <summary>
        /// Gets the Scale Maximum
        /// </summary>
        public uint ScaleMaximum
        {
            get { return smax; }
        }
        /// <summary>
        /// RemoveAmendRecordInstruction
        /// </summary>
        public RecordUpdateInstruction RecordUpdateInstruction { get { return saui; } }
        #endregion
        #region INIT
        /// <summary>
        /// Index 0 means the referenced record identifier is read from the start of the field. The
        /// values below follow it in field order.
        /// </summary>
        public S101SpatialAssociationField(S101FieldArea fieldArea)
			: base(new S101BinaryReferenceRecordIdentifier(fieldArea, 0))
		{
			// The reads must stay in this order: orientation, scale minimum, scale maximum, update
			// instruction. Each one advances offset.
			ornt = (Orientation)fieldArea.GetB11(ref offset);

			// The scale limits are read with GetB14 as unsigned values, so they are never
			// negative.
			smin = fieldArea.GetB14(ref offset);
			smax = fieldArea.GetB14(ref offset);

			saui = (RecordUpdateInstruction)fieldArea.GetB11(ref offset);
		}
        #endregion
    }
}
