using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Quamero.Data.IHO.Model;
using Quamero.Data.IHO.Tools;

namespace Quamero.Data.IHO.Data
{
	/// <summary>
	/// Chart object keyed by a 64-bit identifier. Attributes are held as strings keyed by int
	/// label; tags are held in memory only.
	/// </summary>
	public class IHOObject : IBinaryStreamObject, IHOElement
	{
		/// <summary>
		/// Char/Byte to be used for deleting IHOAttribtues
		/// </summary>
		public static readonly char cDeleteChar = BitConverter.ToChar(new byte[] { 0x00, 0x7f }, 0);
		public static readonly string cToDelete = cDeleteChar.ToString();

		/// <summary>
		/// Default value for unknown attribute values.
		/// </summary>
		public const string cUnknownAttrValue = "";

		/// <summary>
		/// Identifier to use for internal "tags"
		/// </summary>
		public static class Tags
		{
			public const string IsolatedHazard = "ISOHAZARD";

			public const string UserHighlight = "USERHIGHLIGHT";

			public const string UserSelection = "USERSELECTION";

			public const string FixedTimeDependence = "FIXEDTIMEDEPENDENT";

			public const string PeriodicTimeDependence = "PERIODICTIMEDEPENDENT";
		}

		/// <summary>
		/// Starts with no attributes and no tags.
		/// </summary>
		public IHOObject(ulong identifier)
		{
			this.identifier = identifier;
			this.attributeHashtable = new Hashtable();
		}

        public ulong Identifier {
			get => identifier;
			set => identifier = value;
		}

		public void RemoveAttribute(int key)
		{
			this.attributeHashtable.Remove(key);
		}

		public string GetAttribute(int key)
		{
			// A missing key returns null; a stored value that is not a string makes the cast
			// throw.
			return (string)this.attributeHashtable[key];
		}

		public void SetAttribute(int key, string value)
		{
			this.attributeHashtable[key] = value;
		}

		public void SetAttribute(IHOAttribute key, string value)
		{
			this.attributeHashtable[(int)key] = value;
		}

        public void EncodeAttribute(IHOAttribute key, object value)
        {
            SetAttribute(key, IHOStrings.EncodeAttribute(key, value));
        }

		/// <summary>
		/// Update the attribute dictionary with given updates, deleting any items
		/// for which there is a delete flag value.
		/// (Since it is not actually possible to remove on item from an attribute
		/// string via an ADRL update.)
		/// </summary>
		/// <param name="updates"></param>
		public void UpdateAttributes(IEnumerable<IHOAttrValue> updates)
		{
			// Same rule as Extensions.Merge: the delete marker removes an existing label only. A
			// new label stores the value as given, marker included.
			foreach (var entry in updates)
			{
				var label = entry.Label;
				if (attributeHashtable.ContainsKey(label))
				{
					// A null Value on an existing label throws here.
					if (entry.Value.Length > 0 && entry.Value[0] == cDeleteChar)
					{
						attributeHashtable.Remove(label);
					}
					else
					{
						attributeHashtable[label] = entry.Value;
					}
				}
				else
				{
					attributeHashtable[label] = entry.Value;
				}
			}
		}

		/// <summary>
		/// Get a string attribute value for given key.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public string GetStringAttribute(IHOAttribute key, string defaultValue = null)
		{
			var value = GetAttribute((int)key);
			if (value != null) return value;
			return defaultValue;
		}

		/// <summary>
		/// Get the attribute value for the given key and split it into a list.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public string[] GetStringAttributeList(IHOAttribute key)
		{
			var value = GetAttribute((int)key);
			if (string.IsNullOrEmpty(value))
				return null;
			// Both commas and slashes split the list, so "1,2/3" gives three items.
			return value.Split(',', '/');
		}

		/// <summary>
		/// Attempt to get a numeric attribute for given key (stored as a string).
		/// </summary>
		/// <param name="key"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		public bool GetDoubleAttribute(IHOAttribute key, ref double result)
		{
			var value = GetAttribute((int)key);
			// An empty value counts as absent, the same as a missing key.
			if (string.IsNullOrEmpty(value))  return false;
			// Invariant culture keeps "1.5" parsing the same on every locale. NumberStyles.Number
			// allows thousands separators but no exponent.
			if (double.TryParse(value, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out var doubleResult))
			{
				result = doubleResult;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Attempt to get a numeric attribute for given key (stored as a string).
		/// </summary>
		/// <param name="key"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		public bool GetIntegerAttribute(IHOAttribute key, ref int result)
		{
			var value = GetAttribute((int)key);
			if (string.IsNullOrEmpty(value))  return false;
			// Parsed with the current culture, unlike the double parse above.
			if (int.TryParse(value, out var intResult))
			{
				result = intResult;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Given an attribute key that is supposed to map to an enumeration
		/// value, attempt to update an enumeration instance, or return false
		/// if unsuccessful
		/// </summary>
		public bool GetEnumAttribute<TEnum>(IHOAttribute key, ref TEnum result)
		{
			var type = IHOAttributeMeta.MetaType(key);
			// Asking with the wrong enum type throws rather than returning false; only an absent
			// or non-integer value returns false.
			if (type != typeof(TEnum))
			{
				throw new FormatException("Given attribute does not match the output enumeration");
			}
			int stateInt = 0;
			if (GetIntegerAttribute(key, ref stateInt))
			{
				// Any integer converts, including one with no named member.
				result = (TEnum)Enum.ToObject(type, stateInt);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Given an attribute key that is supposed to map to an array of
		/// enumeration values, attempt to update an enumeration array,
		/// or return false if unsuccessful
		/// </summary>
		public bool GetEnumAttribute<TEnum>(IHOAttribute key, ref TEnum[] result)
		{
			var metaType = IHOAttributeMeta.MetaType(key);
			if (!metaType.IsArray)
			{
				throw new FormatException("Given attribute is not a list type");
			}

			var type = metaType.GetElementType();
			if (type != typeof(TEnum))
			{
				throw new FormatException("Given attribute does not match the output enumeration");
			}

			var stringItems = GetStringAttributeList(key);
			if (stringItems == null)
				return false;
			var resultList = new List<TEnum>();
			for (int n = 0; n < stringItems.Length; n++)
			{
				// Items that fail to parse are skipped silently, so the array may be shorter than
				// the list or empty while the method still returns true.
				if (int.TryParse(stringItems[n], out var stateInt))
					resultList.Add((TEnum)Enum.ToObject(type, stateInt));
			}

			result = resultList.ToArray();
			return true;
		}

		/// <summary>
		/// Given an attribute key that is supposed to map to an array of
		/// enumeration values, attempt to update an enumeration array,
		/// or return false if unsuccessful
		/// </summary>
		public bool GetEnumAttribute<TEnum>(IHOAttribute key, ref HashSet<TEnum> result)
		{
			var metaType = IHOAttributeMeta.MetaType(key);
			if (!metaType.IsArray)
			{
				throw new FormatException("Given attribute is not a list type");
			}

			var type = metaType.GetElementType();
			var enumType = typeof(TEnum);
			if (type != enumType)
			{
				throw new FormatException("Given attribute does not match the output enumeration");
			}

			var stringItems = GetStringAttributeList(key);
			if (stringItems == null)
				return false;
			// A passed-in set is added to, not replaced, so earlier members remain.
			if (result == null)
			{
				result = new HashSet<TEnum>();
			}
			foreach (var item in stringItems)
			{
				if (int.TryParse(item, out var stateInt))
					result.Add((TEnum)Enum.ToObject(enumType, stateInt));
			}

			return true;
		}

		/// <summary>
		/// Exposes the live key collection; changing attributes while enumerating it throws.
		/// </summary>
		public ICollection AttributeKeys => attributeHashtable.Keys;

		/// <summary>
		/// Defaults to clearing all attributes, otherwise specific attributes
		/// can be cleared by passing in a specific key.
		/// </summary>
		/// <param name="key"></param>
		public void ClearAttributes(IHOAttribute? key = null)
		{
			// Removing an absent key is a no-op.
			if (key != null)
			{ // specific attribute given as key
				if (attributeHashtable.ContainsKey((int)key.Value))
				{
					attributeHashtable.Remove((int)key.Value);
				}
			}
			else
			{ // no key given - clear everything
				attributeHashtable.Clear();
			}
		}

		/// <summary>
		/// Retrieve a "tag" previously set against this object.
		/// </summary>
		/// <param name="tagKey"></param>
		/// <returns></returns>
		public object GetTag(object tagKey, object defaultValue = null)
		{
			// A missing tag returns the default; a tag explicitly set to null returns null.
			if (!tags.TryGetValue(tagKey, out var tagValue))
				return defaultValue;
			return tagValue;
		}

		/// <summary>
		/// Allows an arbitrary tag object to be associated with an instance of
		/// IHOObject.  Note that the tags are not serialized in any way.
		/// </summary>
		/// <param name="tagKey"></param>
		/// <param name="tagValue"></param>
		public void SetTag(object tagKey, object tagValue)
		{
			tags[tagKey] = tagValue;
		}

		/// <summary>
		/// Clear a particular tag from the object, or all tags if none is given.
		/// </summary>
		/// <param name="tag"></param>
		public void ClearTags(object tag = null)
		{
			if (tag != null)
			{
				if (tags.ContainsKey(tag))
				{
					tags.Remove(tag);
				}
			}
			else
			{
				tags.Clear();
			}
		}

		private readonly Dictionary<object, object> tags = new Dictionary<object, object>();

		/// <summary>
		/// Hash code derived from the identifier.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Equals is not overridden, so equal hash codes do not make two instances equal.
			return identifier.GetHashCode();
		}

		/// <summary>
		/// Assume a BinaryWriter is wanted by default.
		/// </summary>
		/// <param name="s"></param>
		public virtual void WriteToStream(Stream s)
		{
			// The writer is not disposed, so the caller's stream stays open.
			BinaryWriter bw = new BinaryWriter(s);
			Write(bw);
		}

		/// <summary>
		/// Assume a BinaryReader is required by default.
		/// </summary>
		/// <param name="s"></param>
		public virtual void ReadFromStream(Stream s)
		{
			BinaryReader br = new BinaryReader(s);
			Read(br);
		}

		/// <summary>
		/// Serialize to the binary writer.
		/// </summary>
		/// <param name="bw"></param>
		public virtual void Write(BinaryWriter bw)
		{
			// Write and Read must keep the same order: identifier, then attributes, in the format
			// chosen by FileVersion.
			bw.Write(Identifier);
			// Version 4 and earlier store the whole table with BinaryFormatter; later versions
			// store a count then key and string pairs.
			if (FileVersion <= 4)
			{
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf;
				bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				bf.Serialize(bw.BaseStream, attributeHashtable);
			}
			else
			{
				bw.Write(attributeHashtable.Count);
				foreach (int key in attributeHashtable.Keys)
				{
					bw.Write(key);
					// ToString is called on each value, so a null value throws here.
					var stringValue = attributeHashtable[key].ToString();
					// BinaryWriter prefixes the string with its length, which ReadString expects.
					bw.Write(stringValue);
				}
			}
		}

		/// <summary>
		/// Read from the binary reader.
		/// </summary>
		/// <param name="br"></param>
		public virtual void Read(BinaryReader br)
		{
			this.Identifier = br.ReadUInt64();
			// FileVersion must be set, through Accept, to the file's version before reading, or
			// the wrong format is used.
			if (FileVersion <= 4)
			{
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf;
				bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				// The binder limits deserialized types to Hashtable and IHOAttrValue.
				bf.Binder = new AttributeBinder();
				attributeHashtable = (Hashtable)bf.Deserialize(br.BaseStream);
			} else
			{
				var count = br.ReadInt32();
				// The table is replaced, so attributes held before the read are lost.
				attributeHashtable = new Hashtable();
				for (int n = 0; n < count; n++)
				{
					var key = br.ReadInt32();
					var stringValue = br.ReadString();
					SetAttribute(key, stringValue);
				}
			}
		}

		/// <summary>
		/// Restricts the types accepted when reading attribute tables of older files.
		/// </summary>
		private sealed class AttributeBinder : System.Runtime.Serialization.SerializationBinder
		{
			static readonly Dictionary<string, Type> allowedTypes = new Dictionary<string, Type>
			{
				{ typeof(Hashtable).FullName, typeof(Hashtable) },
				{ typeof(IHOAttrValue).FullName, typeof(IHOAttrValue) },
			};

			public override Type BindToType(string assemblyName, string typeName)
			{
				// Matches on the type name alone; the assembly name is ignored.
				if (typeName != null && allowedTypes.TryGetValue(typeName, out var type))
					return type;
				throw new System.Runtime.Serialization.SerializationException($"Unexpected type in attribute data: {typeName}");
			}
		}

		public virtual void Accept(IHOModelVisitor visitor)
		{
			// FileVersion is taken from the visitor before the visit, so a Read or Write run by
			// the visitor uses that version.
			this.FileVersion = visitor.FileVersion;
			visitor.Visit(this);
		}

		/// <summary>
		/// Version of ER file this instance was extracted from.
		/// </summary>
		public int FileVersion { get; private set; }

		private ulong identifier;
		private Hashtable attributeHashtable;
	}
}
