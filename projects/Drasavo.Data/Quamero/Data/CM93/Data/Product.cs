/*
 * Holds one decoded product section: its name, specification, issue and version numbers,
 * signature, and a bit set of flags from which the four IsEncrypted properties are read.
 */
using System;

namespace Quamero.Data.CM93.Data
{
    /// <summary>
    /// One product section of the ._ID file. The bit values of Flags are not documented.
    /// </summary>
    public class Product
    {
        /// <summary>
        /// The bits combine. For example, Flagset 0x05 makes IsEncryptedDataset and
        /// IsEncryptedCatalogue true and the other two false.
        /// </summary>
        [Flags]
        public enum Flags : ushort
        {
            None = 0,
            EncryptedDataset = 0x01,
            EncryptedCoverage = 0x02,
            EncryptedCatalogue = 0x04,
            EncryptedByDongleId = 0x08
        }

        public string ExchangeSetName { get; set; }

        public int ProductSpecification { get; set; }

        public int IssueNumber { get; set; }

        public int Version { get; set; }

        public int SubVersion { get; set; }

        public bool IsCM93 { get; set; }

        public string Signature { get; set; }

        public Flags Flagset { get; set; }

        /// <summary>
        /// Each property tests one bit, so a Flagset of None makes all four false.
        /// </summary>
        public bool IsEncryptedDataset => Flagset.HasFlag(Flags.EncryptedDataset);

        public bool IsEncryptedCoverage => Flagset.HasFlag(Flags.EncryptedCoverage);

        public bool IsEncryptedCatalogue => Flagset.HasFlag(Flags.EncryptedCatalogue);

        public bool IsEncryptedByDongleId => Flagset.HasFlag(Flags.EncryptedByDongleId);
    }
}
