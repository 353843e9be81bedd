/*
 * Wraps a trimmed string identifier so that equality, hashing and conversions all go by that
 * string.
 */
using System;
using System.Text;

namespace Quamero.Data.CM93.OEMProcesses
{
    public class CM93SystemId
    {
        public String Id { get; private set; }

        /// <summary>
        /// A new UTF-8 array is encoded on every access, so callers may change it without affecting
        /// the id.
        /// </summary>
        public Byte[] IdBytes { get { return Encoding.UTF8.GetBytes(Id); } }

        public static implicit operator String (CM93SystemId id)
        {
            return id.Id;
        }

        public static explicit operator Byte[] (CM93SystemId id)
        {
            return id.IdBytes;
        }

        public static bool operator == (CM93SystemId left, CM93SystemId right)
        {
            // The casts to Object stop this operator from calling itself; two nulls compare equal.
            if (((Object) left) == null)
                return ((Object) right) == null;
            return left.Equals(right);
        }

        public static bool operator != (CM93SystemId left, CM93SystemId right)
        {
            return !(left == right);
        }

        public override bool Equals(Object obj)
        {
            var systemId = obj as CM93SystemId;
            // Ordinal, case-sensitive string comparison.
            return ((Object) systemId) != null && Id.Equals(systemId.Id);
        }

        public override Int32 GetHashCode()
        {
            return Id.GetHashCode();
        }

        internal CM93SystemId(string systemId)
        {
            // Trimming makes " A1 " and "A1" equal ids; a null argument throws here.
            systemId = systemId.Trim();

            Id = systemId;
        }
    }
}
