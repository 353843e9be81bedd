using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quamero.Data.IHO.Tools;

namespace Quamero.Data.IHO.Data
{
	/// <summary>
	/// File format ATT field on 8211 reader.
	///
	/// Every attribute field consists of a 2-byte (16 bit) unsigned integer attribute label ATTL followed by a variable length ascii
	/// string of attribute values, ATVL.
	///
	/// 	ATTL-ATVL-ATTL-ATVL....
	///
	/// Where:  a)  ATTL is the attribute label. It is an unsigned 2-byte binary integer.
	///         b)  ATVL is the attribute parameter. Multiple values are to be delimited by
	///             commas.
	///
	/// In the case of an enumerated list where the attribute value can take more than one, the
	/// values are separated by commas.
	/// 
	/// While it is possible to receive attribute labels whose values have not been given, this is unlikely. However, where an attribute
	/// label with no value is received it shall be considered that there is no default value and it should be processed in accordance
	/// with 5.4.4.2.
	/// </summary>
	public struct IHOAttrValue
	{
		/// <summary>
		/// Minimum number of bytes required to contain an attribute label.
		/// </summary>
		const int cMinAttributeSubFieldByteCount = 2; 

		/// <summary>
		/// Both extra constructors pass the label on as an int.
		/// </summary>
		public IHOAttrValue(IHOAttribute attr, string value) : this((int)attr, value)
		{
		}

		/// <summary>
		/// A uint above int.MaxValue wraps to a negative label in this unchecked cast.
		/// </summary>
		public IHOAttrValue(uint attr, string value) : this((int)attr, value)
		{
		}

		public IHOAttrValue(int attr, string value)
		{
			iATTL = attr;
			sATVL = value;
		}

		/// <summary>
		/// Only label 0 with a null value counts as unset; an empty string value is a set value.
		/// </summary>
		public bool IsUnset => (iATTL == 0 && sATVL == null); 

		/// <summary>
		/// Attribute label
		/// </summary>
		public int Label => iATTL;

		/// <summary>
		/// Attribute parameter, where attribute values are given as a comma separated string.
		/// </summary>
		public string Value
		{
			get => sATVL;

			set => sATVL = value;
		}

		private int iATTL;      //  Attribute description
		private string sATVL;   //  Attribute value

		public override string ToString()
		{
			// The label is cast to IHOAttribute for display, so an unknown label prints as its
			// number.
			return $"{Label}/{(IHOAttribute)Label}='{Value}'";
		}

		/// <summary>
		/// Writes one CSV line per attribute as "index,description,label,value", joined with CRLF.
		/// Values are not quoted, so a value with commas adds columns.
		/// </summary>
		public static string ToCSVString(IEnumerable<IHOAttrValue> attributes, string description)
		{
			// Count() may enumerate a lazy sequence once before the loop enumerates it again.
			string[] lines = new string[attributes.Count()];
			int index = 0;
			foreach (var attrVal in attributes)
			{
				lines[index] = $"{index},{description},{attrVal.Label},{attrVal.Value}";
				index++;
			}
			return string.Join("\r\n", lines);
		}

        public static readonly IHOAttrValue Unset = new IHOAttrValue(0, null);
    }
}
