/*
 * Decodes a binary stream of area records into AreaSet entries and records failures as messages
 * instead of throwing. Decode reads records until the stream's end. For each record,
 * ReadAreaRecord reads a type byte and a packed 32-bit identifier, which ProcessAreaCode unpacks
 * according to that type, then a name and a list of polygons made of scaled integer coordinates.
 * Areas and DecodeErrors are never cleared, so repeated calls to Decode add to earlier results.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Decoding;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Quamero.Data.CM93.Decoders
{
    public class AreaDecoder
    {
        public AreaSet Areas { get; private set; } = new AreaSet();
        public List<string> DecodeErrors { get; private set; } = new List<string>();

        /// <summary>
        /// Fixed-point scale for coordinates: a stored Int32 of 123456789 becomes 12.3456789.
        /// </summary>
        private const double multiplicationFactor = 10000000D;

        public bool Decode(Stream input)
        {
            try
            {
                if (input == null)
                {
                    throw new ArgumentNullException(nameof(input));
                }

                // The leaveOpen argument is true, so disposing the reader leaves the caller's
                // stream open.
                using (BinaryReader reader = new BinaryReader(input, Encoding.UTF8, true))
                {
                    // Reading Length needs a seekable stream. A record cut short at the end throws
                    // from the reader and is caught below, while records already decoded stay in
                    // Areas.
                    while (reader.BaseStream.Position < reader.BaseStream.Length)
                    {
                        ReadAreaRecord(reader);
                    }
                }
            }
            catch (Exception exp)
            {
                // Decoding stops at the first failure and keeps only its message. A null input
                // ends up here too rather than reaching the caller.
                DecodeErrors.Add(exp.Message);
            }

            // Errors left over from earlier calls also make this false.
            return DecodeErrors.Count == 0;
        }

        private void ReadAreaRecord(BinaryReader reader)
        {
            long pos = reader.BaseStream.Position;
            uint recordSize = reader.ReadUInt32();
            AreaType type = (AreaType)reader.ReadByte();

            var area = new AreaDescription()
            {
                AreaType = type,
            };

            // The identifier's bit layout depends on the type, so the type byte has to be read
            // before it.
            uint recordIdentifier = reader.ReadUInt32();
            ProcessAreaCode(area, recordIdentifier);
            byte textLength = reader.ReadByte();
            area.Name = reader.ReadNullPaddedString(textLength);
            ushort polygonCount = reader.ReadUInt16();
            for (int areaIndex = 0; areaIndex < polygonCount; areaIndex++)
            {
                ReadPolygon(area, reader);
            }

            Areas.Areas.Add(area);
        }

        private void ProcessAreaCode(AreaDescription area, uint areaCode)
        {
            switch (area.AreaType)
            {
                case AreaType.A:
                    {
                        // Type A keeps only the low 16 bits. Type B below puts the low half in
                        // ParentCode and the high half in Code.
                        area.Code = areaCode & 0xFFFF;
                        break;
                    }
                case AreaType.B:
                    {
                        area.ParentCode = areaCode & 0xFFFF;
                        area.Code = areaCode >> 16;
                        break;
                    }
                case AreaType.C:
                case AreaType.D:
                case AreaType.E:
                    {
                        // The two region letters are packed as 5-bit groups starting from the low
                        // bits. For example, 0x22 (binary 00001 00010) gives first 'b' and second
                        // 'a', so Region is "ba".
                        char first = ToChar((byte)(areaCode & 0x1F));
                        areaCode = areaCode >> 5;
                        char second = ToChar((byte)(areaCode & 0x1F));
                        areaCode = areaCode >> 5;
                        area.Region = new string(new char[] { first, second });

                        byte generationByte = (byte)(areaCode & 0x1F);
                        areaCode = areaCode >> 5;
                        area.Generation = new string(ToChar(generationByte), 1);

                        area.Sequence = (int)(areaCode & 0x3FF); // 10 bits only
                        areaCode = areaCode >> 10;

                        // After 25 bits have been consumed, only the top 7 bits remain, so Version
                        // ranges from 0 to 127.
                        area.Version = (int)areaCode;
                        break;
                    }
                case AreaType.L:
                case AreaType.Z:
                    {
                        area.AreaId = areaCode;
                        break;
                    }
                case AreaType.X:
                    {
                        // Type X discards the low 16 bits and keeps only the high half as
                        // ProducingAgency.
                        areaCode = areaCode >> 16;
                        area.ProducingAgency = (int)areaCode;
                        break;
                    }
                case AreaType.Y:
                    {
                        area.ExchangeSetId = (int)(areaCode & 0xFFFF);
                        areaCode = areaCode >> 16;
                        area.ProducingAgency = (int)areaCode;
                        break;
                    }
                case AreaType.DataSet:
                case AreaType.DataSetUpdate:
                    {
                        area.DataSetId = areaCode;
                        break;
                    }
            }
        }

        private void ReadPolygon(AreaDescription area, BinaryReader reader)
        {
            ushort index = reader.ReadUInt16();
            GPoint[] points = ReadPoints(reader);
            // Each polygon is built as a shape with a single ring.
            Shape shape = new Shape(ShapeType.Polygon, new GPoint[][] { points });
            area.Polygons.Add(new AreaPolygon(index, shape));
        }

        private GPoint[] ReadPoints(BinaryReader reader)
        {
            ushort count = reader.ReadUInt16();

            GPoint[] points = new GPoint[count];
            for (int i = 0; i < count; i++)
            {
                // Each pair is stored with x first, then y.
                var x = (long)reader.ReadInt32();
                var y = (long)reader.ReadInt32();
                double xv = x / multiplicationFactor;
                double yv = y / multiplicationFactor;
                var point = new GPoint(xv, yv);
                points[i] = point;
            }

            return points;
        }

        private char ToChar(byte b)
        {
            // Shifts 0–31 into the range starting at 0x60, so 1 maps to 'a' and 26 maps to 'z'.
            return (char)(b + 0x60);
        }
    }
}
