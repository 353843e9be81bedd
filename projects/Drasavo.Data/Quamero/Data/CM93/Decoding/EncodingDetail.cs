namespace Quamero.Data.CM93.Decoding
{
    public class EncodingDetail
    {
        public uint RecordCount { get; set; }

        public uint ByteCount { get; set; }

        /// <summary>
        /// Included in byte count
        /// </summary>
        public uint NameBytes { get; set; }
    }
}
