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
        /// Every pair is read under the same two names, the key and value type names.
        /// </summary>
        protected SerialzableDictionary(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            var kvpCount = (int)info.GetValue("Count", typeof(int));
            for (int index = 0; index < kvpCount; index++)
            {
                var key = (TKey)info.GetValue(KeyType.Name, KeyType);
                // valueType may still be null here, because only the ValueType getter fills it in.
                var value = (TValue)info.GetValue(ValueType.Name, valueType);
                this.Add(key, value);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Count", this.Count());
            // The count is written even when no pairs follow, so reading back expects pairs that
            // are not there.
            if (IsSerialisableBaseType)
            {
                foreach (var kvp in this)
                {
                    info.AddValue(KeyType.Name, kvp.Key);
                    info.AddValue(ValueType.Name, kvp.Value);
                }
            }
        }
        // ISerialisable methods

        public void WriteToStream(Stream s)
        {
            // The writer is not disposed, so the stream stays open for the caller.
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

        /// <summary>
        /// Reads the count and then the pairs, in the same order WriteToStream writes them. Entries
        /// are added to whatever the dictionary already holds, and a duplicate key throws.
        /// </summary>
        public void ReadFromStream(Stream s)
        {
            var br = new BinaryReader(s);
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
        /// Only bool and byte produce any bytes; any other type writes nothing.
        /// </summary>
        private void WriteValue(object value, BinaryWriter bw)
        {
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
        }

        /// <summary>
        /// Only bool and byte are read; any other type returns null, and the cast then fails for
        /// value types.
        /// </summary>
        private object ReadValue(Type t, BinaryReader br)
        {
            object value = null;
            if (t == Type.GetType("System.Boolean"))
            {
                value = br.ReadBoolean();
            }
            else if (t == Type.GetType("System.Byte"))
            {
                value = br.ReadByte();
            }
            return value;
        }

        public bool IsSerialisableBaseType
        {
            get
            {
                return IsAttributable(KeyType) && IsAttributable(ValueType);
            }
        }

        private static bool IsAttributable(Type t)
        {
            return attributableTypes.Contains(t);
        }

        /// <summary>
        /// typeof(Enum) and typeof(Object) match only those exact types, not specific enums or
        /// other classes. The C# aliases repeat entries already in the list.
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
