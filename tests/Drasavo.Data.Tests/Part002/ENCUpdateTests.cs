using System.Collections.Generic;
using System.IO;
using System.Linq;
using Drasavo.Data.ENC;
using Drasavo.Data.S57;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class ENCUpdateTests
    {
        /// <summary>
        /// Records go through the encoder and decoder, so the updater works on data as read from a
        /// file.
        /// </summary>
        static S57ENCDataSet RoundTrip(S57ENCDataSet dataSet, bool update)
        {
            var stream = new MemoryStream();
            if (update) new CellUpdateEncoder(dataSet).Encode(new BinaryWriter(stream));
            else new BaseCellEncoder(dataSet).Encode(new BinaryWriter(stream));
            stream.Position = 0;
            return new S57Decoder().Decode(stream);
        }

        static S57ENCDataSet DataSet(string updateNumber, params S57FeatureRecord[] features)
        {
            var dataSet = new S57ENCDataSet();
            dataSet.DataSetGeneralInformationRecord = new S57DataSetGeneralInformationRecord(1);
            dataSet.DataSetGeneralInformationRecord.DataSetIdentification.DataSetName = "GB5X01NE.000";
            dataSet.DataSetGeneralInformationRecord.DataSetIdentification.EditionNumber = "3";
            dataSet.DataSetGeneralInformationRecord.DataSetIdentification.UpdateNumber = updateNumber;
            foreach (var feature in features) dataSet.AddFeature(feature);
            return dataSet;
        }

        static S57FeatureRecord Feature(uint id, int objectLabel, int version, UpdateInstruction instruction, string name)
        {
            var feature = new S57FeatureRecord(new S57FeatureRecordIdentifierField(id, GeometricPrimitive.Point, 2, objectLabel, version, instruction));
            feature.ObjectIdentifierField = new S57FeatureRecordObjectIdentifierField(540, id, 1);
            feature.AddAttributes(new[] { new IHOAttrValue(116, name) });
            return feature;
        }

        [Fact]
        public void AppliesAnUpdateFileToTheCell()
        {
            var cell = RoundTrip(DataSet("0", Feature(9, 17, 1, UpdateInstruction.Insert, "Buoy A")), false);
            // Feature 9 is modified to version 2 and renamed. Feature 10 is inserted.
            var update = RoundTrip(DataSet("1",
                Feature(9, 17, 2, UpdateInstruction.Modify, "Buoy B"),
                Feature(10, 18, 1, UpdateInstruction.Insert, "Beacon C")), true);

            var results = new List<S63ImportResult>();
            // ApplyUpdate returns 1 when the update is applied and 0 when it is refused, as the
            // next test shows.
            Assert.Equal(1, new Updater(cell).ApplyUpdate(update, false, results));

            Assert.Empty(results);
            Assert.Equal(2, cell.FeatureRecords.Count());
            var modified = cell.FeatureRecords.Single(f => f.RecordId.RecordIdentificationNumber == 9);
            Assert.Equal("Buoy B", modified.Attributes.Single().Value);
            Assert.Equal(2, modified.RecordId.RecordVersion);
            // Both the modified and the inserted record count as automatically updated.
            Assert.Equal(2, cell.AutomaticallyUpdatedFeatureRecords.Count());
        }

        [Fact]
        public void RefusesAnUpdateOutOfSequence()
        {
            var cell = RoundTrip(DataSet("0", Feature(9, 17, 1, UpdateInstruction.Insert, "Buoy A")), false);
            // Update 2 on a cell still at update 0 skips update 1.
            var update = RoundTrip(DataSet("2", Feature(9, 17, 2, UpdateInstruction.Modify, "Buoy B")), true);

            var results = new List<S63ImportResult>();
            Assert.Equal(0, new Updater(cell).ApplyUpdate(update, false, results));

            Assert.Equal(S63ErrorCode.SSE23, results.Single().S63ErrorCode);
            // A refused update leaves the cell's records as they were.
            Assert.Equal("Buoy A", cell.FeatureRecords.Single().Attributes.Single().Value);
        }

        [Fact]
        public void AppliesTheDeletesOfAnUpdateFile()
        {
            var cell = RoundTrip(DataSet("0", Feature(9, 17, 1, UpdateInstruction.Insert, "Buoy A"), Feature(10, 18, 1, UpdateInstruction.Insert, "Beacon C")), false);
            // The delete carries version 2, one above the base record's version 1, as the modify
            // above does.
            var update = RoundTrip(DataSet("1", Feature(10, 18, 2, UpdateInstruction.Delete, "Beacon C")), true);

            // This overload takes no result list.
            Assert.Equal(1, new Updater(cell).ApplyUpdate(update, false));

            Assert.Equal(9u, cell.FeatureRecords.Single().RecordId.RecordIdentificationNumber);
        }
    }
}
