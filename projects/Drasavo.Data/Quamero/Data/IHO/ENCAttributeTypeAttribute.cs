/*
 * Attribute that records a Type, fixed at construction and exposed as Value.
 */
using System;

namespace Quamero.Data.IHO
{
	public class ENCAttributeTypeAttribute : Attribute
	{
		public ENCAttributeTypeAttribute(Type type)
		{
			this.Value = type;
		}

		public Type Value { get; private set; }
	}
}
