namespace Quamero.Data.S101
{
	/// <summary>
	/// Vertical Datum Field Class
	/// </summary>
	public class S101VerticalDatumField : S101BaseField
	{
		#region PRIVATES 
		/// <summary>
		/// Vertical Datum Name 
		/// </summary>
		private readonly string dtnm;
		/// <summary>
		/// Vertical Datuem Auth. Identifier
		/// </summary>
		private readonly string dtid;
		/// <summary>
		/// Vertical Datum Source
		/// </summary>
		private readonly DatumSource dtsr;
		/// <summary>
		///  Source Comment
		/// </summary>
		private readonly string scri;
        #endregion
        #region PROPERTIES
        /// <summary>
        /// Datum Name
        /// Corresponds to the official list of datums used.
        /// </summary>
        public string DatumName { get { return dtnm; } }

		/// <summary>
		/// Authority Identifier corresponding to DatumName
		/// </summary>
		public string DatumIdentifier { get { return dtid; } }

		/// <summary>
		/// A vertical datum source identifier
		/// </summary>
		public DatumSource DatumSource { get { return dtsr; } }

		/// <summary>
		/// information of the DatumSource
		/// </summary>
		public string DatumSourceInformation { get { return scri; } }
        #endregion
        #region INIT
        /// <summary>
        /// The three strings are variable length. Each read moves offset past its string, so the
        /// later reads depend on this order.
        /// </summary>
        public S101VerticalDatumField(S101FieldArea fieldArea) : base()
		{
			dtnm = fieldArea.GetVariableUTF8String(ref offset);
			dtid = fieldArea.GetVariableUTF8String(ref offset);
			// The datum source sits between the identifier string and the comment string. Moving
			// this read would misalign both strings.
			dtsr = (DatumSource)fieldArea.GetB11(ref offset);
			scri = fieldArea.GetVariableUTF8String(ref offset);
        }
        #endregion
    }
}
