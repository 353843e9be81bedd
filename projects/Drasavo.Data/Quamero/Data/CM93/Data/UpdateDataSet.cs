using System.Collections.Generic;
using Quamero.Data.CM93.Records;

namespace Quamero.Data.CM93.Data
{
    /// <summary>
    /// The records of one decoded update, in the order read (UpdateDecoder).
    /// </summary>
    public class UpdateDataSet
    {
        public List<NodeRecord> NodeRecords { get; } = new List<NodeRecord>();

        public List<EdgeRecord> EdgeRecords { get; } = new List<EdgeRecord>();

        public List<ThreeDRecord> ThreeDRecords { get; } = new List<ThreeDRecord>();

        public List<FeatureRecord> Features { get; } = new List<FeatureRecord>();
    }
}
