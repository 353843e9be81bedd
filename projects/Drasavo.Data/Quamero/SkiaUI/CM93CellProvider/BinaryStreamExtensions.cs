using System;
using System.IO;

namespace Quamero.SkiaUI.CM93CellProvider
{
    /// <summary>
    /// Reads and writes the array and optional-date fields of CM93DatasetDiscovery; each reader
    /// matches its writer's layout.
    /// </summary>
    public static class BinaryStreamExtensions
    {
        // --- string arrays: count, then each string

        public static void WriteStringArray(this BinaryWriter w, string[] values)
        {
            values = values ?? Array.Empty<string>();
            w.Write(values.Length);
            foreach (string value in values)
            {
                w.Write(value ?? "");
            }
        }

        public static string[] ReadStringArray(this BinaryReader r)
        {
            string[] values = new string[r.ReadInt32()];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = r.ReadString();
            }
            return values;
        }

        // --- optional dates: a presence flag, then the ticks

        public static void Write(this BinaryWriter w, DateTime? value)
        {
            w.Write(value.HasValue);
            if (value.HasValue)
            {
                w.Write(value.Value.Ticks);
            }
        }

        public static DateTime? ReadOptionalDateTime(this BinaryReader r)
        {
            if (!r.ReadBoolean())
            {
                return null;
            }
            return new DateTime(r.ReadInt64());
        }
    }
}
