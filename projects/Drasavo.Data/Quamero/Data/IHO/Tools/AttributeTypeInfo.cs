using System;

namespace Quamero.Data.IHO.Tools
{
	/// <summary>
	/// Holds the value type of one attribute.
	/// </summary>
	public class AttributeTypeInfo
	{
		public AttributeTypeInfo()
		{
		}
		/// <summary>Type of this attribute</summary>
		public Type Type { get; set; }
	}
}
