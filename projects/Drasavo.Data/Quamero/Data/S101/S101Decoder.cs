/*
 * Decodes an S-101 dataset held in ISO/IEC 8211 form into an S101ENCDataSet. Decode reads the
 * descriptive record, then data records until the next character is a field terminator or the
 * stream ends, and only then converts each record. TransFormRecord maps each field's tag to a
 * FieldTag and builds a typed field object. Identifier fields go to NewRecord, most others go to
 * Add, and the code-table fields replace whole dataset properties, so the fields must be handled
 * in stream order. The record list and dataset are created once per decoder and are never cleared
 * here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Drasavo.Data.General;
using Drasavo.Data.S57;

namespace Quamero.Data.S101
{
    /// <summary>
    /// Holds the raw records read from the stream alongside the dataset built from them, so callers
    /// can look at both after decoding.
    /// </summary>
    public class S101Decoder
    {
        /// <summary>
        /// The descriptive record, built around a DDRLeader and decoded first, before any data
        /// record is read.
        /// </summary>
        private IEC8211LogicalRecord ddr;
        /// <summary>
        /// Data records in the order they were read; TransFormRecord walks them in this same order.
        /// </summary>
        private List<IEC8211LogicalRecord> drRecords;
        /// <summary>
        /// The dataset that every transformed field is written into; DataSet exposes it.
        /// </summary>
        private S101ENCDataSet s101Data;

        public S101Decoder()
        {
            this.ddr = new IEC8211LogicalRecord(new DDRLeader());
            this.drRecords = new List<IEC8211LogicalRecord>();
            this.s101Data = new S101ENCDataSet();
        }

        public IEC8211LogicalRecord DDR => this.ddr;

        public List<IEC8211LogicalRecord> DRRecords => this.drRecords;

        /// <summary>
        /// Errors are not thrown to the caller: any exception goes to ExceptionHandler, and
        /// whatever was built before the failure is still returned.
        /// </summary>
        public S101ENCDataSet Decode(Stream stream)
        {
            try
            {
                BinaryReader binaryReader = new BinaryReader(stream);
                this.ddr.Decode(binaryReader);
                // BinaryReader.PeekChar returns -1 at end of stream and also when the stream
                // cannot seek, so on a non-seekable stream no data records are read after the
                // descriptive record.
                int nextChar = binaryReader.PeekChar();
                while (nextChar != FieldArea.FieldTerminator && nextChar != -1)
                {
                    IEC8211LogicalRecord logicalRecord = new IEC8211LogicalRecord();
                    logicalRecord.Decode(binaryReader);
                    this.DRRecords.Add(logicalRecord);
                    nextChar = binaryReader.PeekChar();
                }
                // Conversion starts only after every record has been read, so a failure while
                // reading one record stops the conversion of all of them.
                for (int index = 0; index < this.DRRecords.Count; ++index)
                {
                    IEC8211LogicalRecord drRecord = this.DRRecords[index];
                    this.TransFormRecord(drRecord);
                }
            }
            catch (Exception ex)
            {
                // The handler object is constructed only to report the error; execution then falls
                // through to return the partly built dataset.
                new ExceptionHandler(ex);
            }
            return this.DataSet;
        }

        /// <summary>
        /// If the file does not exist, nothing is decoded and the current dataset is returned
        /// unchanged, which is empty on a fresh decoder. A file stream from File.OpenRead can seek,
        /// so PeekChar works here.
        /// </summary>
        public S101ENCDataSet LoadFromFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                using (Stream stream = File.OpenRead(filePath))
                    this.Decode(stream);
            }
            return this.DataSet;
        }

        public S101ENCDataSet DataSet => this.s101Data;

        /// <summary>
        /// Converts one record's field areas in order. The header variable is local to the record,
        /// so CSAX and VDAT fields attach only to the most recent CRSH field earlier in the same
        /// record.
        /// </summary>
        private void TransFormRecord(IEC8211LogicalRecord logicalRecord)
        {
            S101CoordinateReferenceSystemHeaderField header = null;
            for (int index = 0; index < logicalRecord.FieldAreas.Count; ++index)
            {
                S101FieldArea fieldArea = new S101FieldArea(logicalRecord.FieldAreas[index]);
                FieldTag result = FieldTag.Unknown;
                // The field tagged 0001 and any field whose data is a single byte are skipped
                // without parsing.
                if (!(fieldArea.DirectoryEntry.Tag == "0001") && fieldArea.Data.Length != 1)
                {
                    try
                    {
                        // Enum.Parse also accepts numeric strings. A tag such as "0002" would
                        // parse to the enum value 2 instead of throwing; if that value matches no
                        // case below, the switch does nothing.
                        result = (FieldTag)Enum.Parse(typeof(FieldTag), fieldArea.DirectoryEntry.Tag);
                    }
                    catch (ArgumentException)
                    {
                        // A tag that names no FieldTag member throws ArgumentException, and that
                        // field alone is skipped.
                        continue;
                    }
                    try
                    {
                        // Any FieldTag value without a case here is ignored without a message.
                        switch (result)
                        {
                            // DSID, CSID, IRID, PRID, MRID, CRID, CCID, SRID and FRID fields go
                            // through NewRecord. The fields after them in the stream go through
                            // Add, so their order decides where they are attached.
                            case FieldTag.DSID:
                                S101DataSetIdentificationField identificationField = new S101DataSetIdentificationField(fieldArea);
                                this.s101Data.NewRecord(identificationField);
                                break;
                            case FieldTag.DSSI:
                                // Assigned onto the GeneralInformationRecord that exists at this
                                // moment; a second DSSI field replaces the first.
                                this.s101Data.GeneralInformationRecord.DataSetStructureInformation = new S101DatasetStructureInformationField(fieldArea);
                                break;
                            // Each code-table field replaces the whole table on the dataset. With
                            // two ATCS fields, only the codes from the second one remain.
                            case FieldTag.ATCS:
                                S101AttributeCodeField attributeCodeField = new S101AttributeCodeField(fieldArea);
                                this.s101Data.AttributeCodes = attributeCodeField.Codes;
                                break;
                            case FieldTag.ITCS:
                                S101InformationTypeCodesField codesField = new S101InformationTypeCodesField(fieldArea);
                                this.s101Data.InformationTypeCodes = codesField.Codes;
                                break;
                            case FieldTag.FTCS:
                                S101FeatureTypeCodesField typeCodesField = new S101FeatureTypeCodesField(fieldArea);
                                this.s101Data.FeatureTypeCodes = typeCodesField.Codes;
                                break;
                            case FieldTag.IACS:
                                S101InformationAssoicationCodesField codesField1 = new S101InformationAssoicationCodesField(fieldArea);
                                this.s101Data.InformationAssociationCodes = codesField1.Codes;
                                break;
                            case FieldTag.FACS:
                                S101FeatureAssociationCodesField associationCodesField = new S101FeatureAssociationCodesField(fieldArea);
                                this.s101Data.FeatureAssociationCodes = associationCodesField.Codes;
                                break;
                            case FieldTag.ARCS:
                                S101AssociationRoleCodesField associationCodesField1 = new S101AssociationRoleCodesField(fieldArea);
                                this.s101Data.AssociationRoleCodes = associationCodesField1.Codes;
                                break;
                            case FieldTag.CSID:
                                S101CoordinateReferenceSystemRecordIdentifierField systemRecordIdentifierField = new S101CoordinateReferenceSystemRecordIdentifierField(fieldArea);
                                this.s101Data.NewRecord(systemRecordIdentifierField);
                                break;
                            // Appended to the dataset and also kept in header, so the axis and
                            // vertical datum fields that follow can be nested under it.
                            case FieldTag.CRSH:
                                header = new S101CoordinateReferenceSystemHeaderField(fieldArea);
                                this.s101Data.CoordinateReferenceSystem.Headers.Add(header);
                                break;
                            case FieldTag.CSAX:
                                S101CoordinateSystemAxisField systemAxisField = new S101CoordinateSystemAxisField(fieldArea);
                                // When no CRSH field came earlier in this record, the parsed axis
                                // field is dropped.
                                if (header != null)
                                {
                                    header.AxisFields.Add(systemAxisField);
                                    break;
                                }
                                break;
                            case FieldTag.VDAT:
                                S101VerticalDatumField verticalDatumField = new S101VerticalDatumField(fieldArea);
                                // Same rule as CSAX: without an earlier CRSH field in this record,
                                // the vertical datum field is dropped.
                                if (header != null)
                                {
                                    header.VerticalDatumFields.Add(verticalDatumField);
                                    break;
                                }
                                break;
                            case FieldTag.IRID:
                                S101InformationTypeIdentifierField typeIdentifierField = new S101InformationTypeIdentifierField(fieldArea);
                                this.s101Data.NewRecord(typeIdentifierField);
                                break;
                            case FieldTag.ATTR:
                                // GetFields can yield several attribute entries from one field
                                // area; each is added in the order it is yielded.
                                foreach (S101AttributeField field in S101AttributeField.GetFields(fieldArea))
                                    this.s101Data.Add(field);
                                break;
                            case FieldTag.INAS:
                                S101InformationAssociationField associationField = new S101InformationAssociationField(fieldArea);
                                this.s101Data.Add(associationField);
                                break;
                            case FieldTag.PRID:
                                S101PointRecordIdentifierField identifierField = new S101PointRecordIdentifierField(fieldArea);
                                this.s101Data.NewRecord(identifierField);
                                break;
                            case FieldTag.C2IT:
                                // Coordinate fields go through Add, like the other non-identifier
                                // fields, with the same reliance on stream order.
                                S101Coordinate2DIntegerField integerField = new S101Coordinate2DIntegerField(fieldArea);
                                this.s101Data.Add(integerField);
                                break;
                            case FieldTag.C2IL:
                                S101Coordinate2DIntegerListField integerListField = new S101Coordinate2DIntegerListField(fieldArea);
                                this.s101Data.Add(integerListField);
                                break;
                            case FieldTag.C3IT:
                                S101Coordinate3DIntegerField integerField1 = new S101Coordinate3DIntegerField(fieldArea);
                                this.s101Data.Add(integerField1);
                                break;
                            case FieldTag.C3IL:
                                S101Coordinate3DIntegerListField integerListField1 = new S101Coordinate3DIntegerListField(fieldArea);
                                this.s101Data.Add(integerListField1);
                                break;
                            case FieldTag.MRID:
                                S101MultiPointRecordIdentifierField identifierField1 = new S101MultiPointRecordIdentifierField(fieldArea);
                                this.s101Data.NewRecord(identifierField1);
                                break;
                            case FieldTag.CRID:
                                S101CurveRecordIdentifierField identifierField2 = new S101CurveRecordIdentifierField(fieldArea);
                                this.s101Data.NewRecord(identifierField2);
                                break;
                            case FieldTag.PTAS:
                                // As with ATTR, one PTAS area can produce several association
                                // entries, each added in turn.
                                foreach (S101PointAssoicationField field in S101PointAssoicationField.GetFields(fieldArea))
                                    this.s101Data.Add(field);
                                break;
                            case FieldTag.SEGH:
                                S101SegmentHeaderField segmentHeaderField = new S101SegmentHeaderField(fieldArea);
                                this.s101Data.Add(segmentHeaderField);
                                break;
                            case FieldTag.CCID:
                                S101CompositeCurveIdentifierField curveIdentifierField = new S101CompositeCurveIdentifierField(fieldArea);
                                this.s101Data.NewRecord(curveIdentifierField);
                                break;
                            case FieldTag.CUCO:
                                // Each curve component from the CUCO area is added separately,
                                // keeping the order in which GetFields yields them.
                                foreach (S101CurveComponentField field in S101CurveComponentField.GetFields(fieldArea))
                                    this.s101Data.Add(field);
                                break;
                            case FieldTag.SRID:
                                S101SurfaceRecordIdentifier identifier = new S101SurfaceRecordIdentifier(fieldArea);
                                this.s101Data.NewRecord(identifier);
                                break;
                            case FieldTag.RIAS:
                                // Ring associations from one RIAS area are added one by one,
                                // keeping the order in which GetFields yields them.
                                foreach (S101RingAssociationField field in S101RingAssociationField.GetFields(fieldArea))
                                    this.s101Data.Add(field);
                                break;
                            case FieldTag.FRID:
                                S101FeatureTypeRecordIdentifierField identifierField3 = new S101FeatureTypeRecordIdentifierField(fieldArea);
                                this.s101Data.NewRecord(identifierField3);
                                break;
                            case FieldTag.FOID:
                                S101FeatureObjectIdentifier objectIdentifier = new S101FeatureObjectIdentifier(fieldArea);
                                this.s101Data.Add(objectIdentifier);
                                break;
                            case FieldTag.SPAS:
                                S101SpatialAssociationField spatialAssociationField = new S101SpatialAssociationField(fieldArea);
                                this.s101Data.Add(spatialAssociationField);
                                break;
                            case FieldTag.FASC:
                                S101FeatureAssociationField featureAssociationField = new S101FeatureAssociationField(fieldArea);
                                this.s101Data.Add(featureAssociationField);
                                break;
                            case FieldTag.MASK:
                                S101MaskedSpatialTypeField maskedSpatialTypeField = new S101MaskedSpatialTypeField(fieldArea);
                                this.s101Data.Add(maskedSpatialTypeField);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in one field is reported with its tag name, for example "Error
                        // processing ATTR", and the loop goes on to the next field of the same
                        // record.
                        new ExceptionHandler(ex, string.Format("Error processing {0}", (object)result));
                    }
                }
            }
        }
    }
}
