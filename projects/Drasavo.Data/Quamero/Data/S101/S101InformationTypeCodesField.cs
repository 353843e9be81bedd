using System;

namespace Quamero.Data.S101
{
	/// <summary>
	/// Information Type Codes Field Class
	/// Used within Information type area class
	/// </summary>
	public class S101InformationTypeCodesField : S101BaseCodeField
	{
		/// <summary>
		/// All parsing is done by S101BaseCodeField. This type only names the field.
		/// </summary>
		public S101InformationTypeCodesField(S101FieldArea fieldArea) : base(fieldArea) { }
	}
}
