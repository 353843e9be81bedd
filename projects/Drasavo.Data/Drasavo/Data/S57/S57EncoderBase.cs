/*
 * Writes a whole exchange file to a binary stream. The subclass-built descriptive record goes
 * first, then one data record per data set item, numbered from 1 in write order. The order is:
 * general information and geographic reference records when present, then catalogue, vector and
 * feature records.
 */
using System.Collections.Generic;

namespace Drasavo.Data.S57
{
    public abstract class S57EncoderBase
    {
        protected S57ENCDataSet dataSet;
        private List<IEC8211LogicalRecord> drRecords = new List<IEC8211LogicalRecord>();

        public S57EncoderBase(S57ENCDataSet dataSet)
        {
            this.dataSet = dataSet;
        }

        public S57ENCDataSet DataSet => dataSet;
        protected abstract IEC8211LogicalRecord BuildDDR();

        public void Encode(System.IO.BinaryWriter streamWriter)
        {
            BuildDDR().Encode(streamWriter);

            // The index advances only when a record is written. With both leading records and two
            // catalogue records present, the first vector record gets 5.
            var index = 1;
            if (dataSet.DataSetGeneralInformationRecord != null)
                dataSet.DataSetGeneralInformationRecord.GetRecord(index++).Encode(streamWriter);

            if (dataSet.DataSetGeographicReferenceRecord != null)
                dataSet.DataSetGeographicReferenceRecord.GetRecord(index++).Encode(streamWriter);

            foreach (var cd in dataSet.CatalogRecordList)
                cd.GetRecord(index++).Encode(streamWriter);

            // Entries of other types are skipped without using an index. Vector and feature
            // records read lexical levels from the general information record, so it must be set
            // whenever either list holds such records.
            foreach (var vr in dataSet.VectorRecords)
                if (vr is S57VectorRecord svr)
                        svr.GetRecord(index++, dataSet.DataSetGeneralInformationRecord.DataSetStructureInformation.LexicalLevelATTF).Encode(streamWriter);

            foreach (var vf in dataSet.FeatureRecords)
                if (vf is S57FeatureRecord sfr)
                    sfr.GetRecord(index++, dataSet.DataSetGeneralInformationRecord.DataSetStructureInformation.LexicalLevelATTF, dataSet.DataSetGeneralInformationRecord.DataSetStructureInformation.LexicalLevelNATF).Encode(streamWriter);
        }
    }
}
