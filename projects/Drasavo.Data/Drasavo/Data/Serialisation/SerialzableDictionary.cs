/*
 * A Dictionary that can round-trip its pairs in two ways: through .NET's SerializationInfo, using
 * GetObjectData and the protected constructor, and through a raw binary stream, using
 * WriteToStream and ReadFromStream. Both paths write the pair count first and then the pairs.
 * Pairs are written and read only when both TKey and TValue appear in the attributableTypes list,
 * which IsSerialisableBaseType checks. On the stream path each key and value goes through
 * WriteValue and ReadValue, whose type branches must stay in step so every value is read back with
 * the width and encoding it was written with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace Drasavo.Data.Serialisation
{
    [Serializable]
    public class SerialzableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializable, ISerialisable
    {
        /// <summary>
        /// Lazily filled by the KeyType and ValueType getters; read the properties rather than
        /// these fields unless the matching getter has already run.
        /// </summary>
        private Type keyType;
        private Type valueType;

        public Type KeyType
        {
            get
            {
                if (keyType == null)
                {
                    keyType = typeof(TKey);
                }
                return keyType;
            }
        }

        public Type ValueType
        {
            get
            {
                if (valueType == null)
                {
                    valueType = typeof(TValue);
                }
                return valueType;
            }
        }

        public SerialzableDictionary()
        {

        }

        /// <summary>
        /// Each pair is read under the key and value type names, suffixed by its index after the first;
        /// a value of the key's own type is named "Value" plus its type name.
        /// </summary>
        protected SerialzableDictionary(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Count is read before any pair; if the info holds no Count entry, GetValue throws.
            var kvpCount = (int)info.GetValue("Count", typeof(int));
            for (int index = 0; IsSerialisableBaseType && index < kvpCount; index++)
            {
                var suffix = index == 0 ? "" : index.ToString();
                var key = (TKey)info.GetValue(KeyType.Name + suffix, KeyType);
                // By this point the loop condition has evaluated IsSerialisableBaseType, which
                // read ValueType and so filled the valueType field passed here as the type.
                var value = (TValue)info.GetValue((KeyType == ValueType ? "Value" : "") + ValueType.Name + suffix, valueType);
                // Add throws on a duplicate key, so data holding the same key twice fails partway,
                // with the earlier pairs already added.
                this.Add(key, value);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Count", this.Count());
            // The count is written even when no pairs follow; reading back then skips the pairs.
            if (IsSerialisableBaseType)
            {
                var index = 0;
                foreach (var kvp in this)
                {
                    var suffix = index == 0 ? "" : index.ToString();
                    // Names match the constructor's reading scheme. For a Dictionary<string, int>
                    // with three pairs, keys go under String, String1 and String2 and values under
                    // Int32, Int321 and Int322. For a Dictionary<int, int> the values become
                    // ValueInt32 and ValueInt321, so they do not collide with the keys.
                    info.AddValue(KeyType.Name + suffix, kvp.Key);
                    info.AddValue((KeyType == ValueType ? "Value" : "") + ValueType.Name + suffix, kvp.Value);
                    index++;
                }
            }
        }
        // ISerialisable methods

        public void WriteToStream(Stream s)
        {
            // The layout is an Int32 count followed by key then value for each pair, each encoded
            // by WriteValue, and ReadFromStream expects exactly this order. The count is written
            // even when the types allow no pairs to follow.
            var bw = new BinaryWriter(s);
            bw.Write(this.Count());
            if (IsSerialisableBaseType)
            {
                foreach (var kvp in this)
                {
                    WriteValue(kvp.Key, bw);
                    WriteValue(kvp.Value, bw);
                }
            }
        }

        public void ReadFromStream(Stream s)
        {
            var br = new BinaryReader(s);
            // The count is consumed even when the pairs are skipped, so the stream is always
            // positioned past it.
            var count = br.ReadInt32();
            if (IsSerialisableBaseType)
                for (var i = 0; i < count; i++)
                {
                    var key = (TKey)ReadValue(KeyType, br);
                    var value = (TValue)ReadValue(ValueType, br);
                    this.Add(key, value);
                }
        }

        /// <summary>
        /// The concrete base types produce bytes; any other type writes nothing.
        /// </summary>
        private void WriteValue(object value, BinaryWriter bw)
        {
            // Boolean and Byte are matched by exact runtime type; the other branches use is tests.
            // Each branch fixes its width: a Guid writes its 16-byte array, a DateTime its
            // ToBinary Int64, a TimeSpan its tick count, and a string carries BinaryWriter's
            // length prefix.
            if (value.GetType() == Type.GetType("System.Boolean"))
            {
                var temp = (bool)Convert.ChangeType(value, value.GetType());
                bw.Write(temp);
            }
            else if (value.GetType() == Type.GetType("System.Byte"))
            {
                var temp = (byte)Convert.ChangeType(value, value.GetType());
                bw.Write(temp);
            }
            else if (value is char) bw.Write((char)value);
            else if (value is decimal) bw.Write((decimal)value);
            else if (value is double) bw.Write((double)value);
            else if (value is float) bw.Write((float)value);
            else if (value is int) bw.Write((int)value);
            else if (value is long) bw.Write((long)value);
            else if (value is sbyte) bw.Write((sbyte)value);
            else if (value is short) bw.Write((short)value);
            else if (value is uint) bw.Write((uint)value);
            else if (value is ulong) bw.Write((ulong)value);
            else if (value is ushort) bw.Write((ushort)value);
            else if (value is string) bw.Write((string)value);
            else if (value is DateTime) bw.Write(((DateTime)value).ToBinary());
            else if (value is Guid) bw.Write(((Guid)value).ToByteArray());
            else if (value is TimeSpan) bw.Write(((TimeSpan)value).Ticks);
        }

        /// <summary>
        /// The concrete base types are read; any other type returns null, and the cast then fails for
        /// value types.
        /// </summary>
        private object ReadValue(Type t, BinaryReader br)
        {
            object value = null;
            // Each branch mirrors the WriteValue branch for the same type: a DateTime is rebuilt
            // with FromBinary from the Int64 written by ToBinary, and a Guid from exactly 16
            // bytes.
            if (t == Type.GetType("System.Boolean"))
            {
                value = br.ReadBoolean();
            }
            else if (t == Type.GetType("System.Byte"))
            {
                value = br.ReadByte();
            }
            else if (t == typeof(char)) value = br.ReadChar();
            else if (t == typeof(decimal)) value = br.ReadDecimal();
            else if (t == typeof(double)) value = br.ReadDouble();
            else if (t == typeof(float)) value = br.ReadSingle();
            else if (t == typeof(int)) value = br.ReadInt32();
            else if (t == typeof(long)) value = br.ReadInt64();
            else if (t == typeof(sbyte)) value = br.ReadSByte();
            else if (t == typeof(short)) value = br.ReadInt16();
            else if (t == typeof(uint)) value = br.ReadUInt32();
            else if (t == typeof(ulong)) value = br.ReadUInt64();
            else if (t == typeof(ushort)) value = br.ReadUInt16();
            else if (t == typeof(string)) value = br.ReadString();
            else if (t == typeof(DateTime)) value = DateTime.FromBinary(br.ReadInt64());
            else if (t == typeof(Guid)) value = new Guid(br.ReadBytes(16));
            else if (t == typeof(TimeSpan)) value = TimeSpan.FromTicks(br.ReadInt64());
            return value;
        }

        /// <summary>
        /// True only when both the key type and the value type are listed in attributableTypes;
        /// otherwise both serialisation paths handle just the count.
        /// </summary>
        public bool IsSerialisableBaseType
        {
            get
            {
                return IsAttributable(KeyType) && IsAttributable(ValueType);
            }
        }

        private static bool IsAttributable(Type t)
        {
            // List.Contains compares Type objects for equality, so only the exact types listed
            // qualify, not types derived from them.
            return attributableTypes.Contains(t);
        }

        /// <summary>
        /// Some entries name the same type twice through a C# alias, such as Int32 and int; the
        /// duplicates do not change the Contains result.
        /// </summary>
        private static readonly List<Type> attributableTypes = new List<Type>() {
            typeof (Boolean),
            typeof (Byte),
            typeof (Char),
            typeof (DateTime),
            typeof (Decimal),
            typeof (Double),
            typeof (Single),
            typeof (Int32),
            typeof (Int64),
            typeof (Object),
            typeof (SByte),
            typeof (Int16),
            typeof (UInt32),
            typeof (UInt64),
            typeof (UInt16),
            typeof (Enum),
            typeof (Guid),
            typeof (short),
            typeof (int),
            typeof (long),
            typeof (sbyte),
            typeof (float),
            typeof (string),
            typeof(TimeSpan),
            typeof (ushort),
            typeof (uint),
            typeof (ulong)
        };

    }
}
