/*
 * Decodes an ISO 8211 S-57 stream in two passes. First it reads the DDR and every data record into
 * drRecords, then TransformRecord maps each record's fields by tag onto one S57ENCDataSet. Within
 * a logical record, DSID, DSPM, CATD, VRID and FRID create objects, and later fields attach to the
 * current vector or feature. The lists and data set are created once in the constructor, so a
 * second Decode on the same instance adds to them. IsValid is a separate static check that puts
 * back the position of a seekable stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Drasavo.Data.General;
using Quamero.Data.IHO;

namespace Drasavo.Data.S57
{
    /// <summary>
    /// Decodes an ISO 8211 S-57 file (base cell, update or catalogue) into an S57ENCDataSet. Like
    /// the S-101 decoder it reads all logical records first, then maps them field by field.
    /// </summary>
    public class S57Decoder
    {
        #region Class Fields
        IEC8211LogicalRecord ddr;
        List<IEC8211LogicalRecord> drRecords;
        S57ENCDataSet dataSet;
        #endregion

        #region Constructors
        public S57Decoder()
        {
            // Built with a DDRLeader, so the first logical record is read with the DDR leader
            // layout rather than a data record leader.
            ddr = new IEC8211LogicalRecord(new DDRLeader());
            drRecords = new List<IEC8211LogicalRecord>();
            dataSet = new S57ENCDataSet();
        }
        #endregion

        #region Class Properties
        public IEC8211LogicalRecord DDR => ddr;
        public List<IEC8211LogicalRecord> DRRecords => drRecords;
        public S57ENCDataSet S57DataSet => dataSet;
        public S57DataSetGeneralInformationRecord GeneralInfo => dataSet.DataSetGeneralInformationRecord;
        #endregion

        #region Class Methods
        /// <summary>
        /// True when the stream starts with an ISO 8211 DDR leader, i.e. plain (not encrypted)
        /// S-57 data. The stream position is put back.
        /// </summary>
        public static bool IsValid(Stream stream)
        {
            if (stream == null || !stream.CanRead)
            {
                return false;
            }
            // On a stream that cannot seek, the position is taken as 0 and never restored, so the
            // leader bytes read by the check are consumed.
            long position = stream.CanSeek ? stream.Position : 0;
            try
            {
                // The length check runs only on seekable streams and rejects anything shorter than
                // one leader.
                if (stream.CanSeek && stream.Length - position < Leader.cEncodedSize)
                {
                    return false;
                }
                // The true argument is leaveOpen, so disposing the reader does not close the
                // caller's stream.
                using (var reader = new BinaryReader(stream, FieldArea.ISO8859, true))
                {
                    // Returns DDRLeader.Decode's result. Any exception thrown while reading counts
                    // as false.
                    return new DDRLeader().Decode(reader);
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Position = position;
                }
            }
        }

        /// <summary>
        /// Errors go to ExceptionHandler; the data set then holds what was decoded before them.
        /// </summary>
        public S57ENCDataSet Decode(Stream stream)
        {
            try
            {
                var reader = new BinaryReader(stream, FieldArea.ISO8859, true);
                ddr.Decode(reader);
                // Position and Length need a seekable stream. Otherwise the exception is caught
                // below after the DDR, and no data records are read. Reading also stops at a field
                // terminator where the next record would start.
                while (stream.Position < stream.Length && reader.PeekChar() != FieldArea.FieldTerminator)
                {
                    var record = new IEC8211LogicalRecord();
                    record.Decode(reader);
                    drRecords.Add(record);
                }
                // Mapping starts only after every record has been read. If reading throws partway,
                // this loop is skipped and records already in drRecords stay unmapped.
                foreach (var record in drRecords)
                {
                    TransformRecord(record);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return dataSet;
        }

        // --- record mapping
        /// <summary>
        /// Identifier fields (DSID, DSPM, CATD, VRID, FRID) open a record; the fields after them
        /// in the same logical record belong to it.
        /// </summary>
        void TransformRecord(IEC8211LogicalRecord record)
        {
            // Vector and feature are local to each call. Fields can therefore attach only to a
            // VRID or FRID earlier in the same logical record, and fields before any identifier
            // are dropped.
            S57VectorRecord vector = null;
            S57FeatureRecord feature = null;
            // The lexical levels come from a DSSI decoded in an earlier record. Without one, ATTF
            // text is read as ASCII and NATF text as ISO 8859.
            var structure = dataSet.DataSetGeneralInformationRecord?.DataSetStructureInformation;
            LexicalLevel attfLevel = structure != null ? structure.LexicalLevelATTF : LexicalLevel.ASCII;
            LexicalLevel natfLevel = structure != null ? structure.LexicalLevelNATF : LexicalLevel.ISO8859;

            foreach (var field in record.FieldAreas)
            {
                FieldTag tag;
                // Tags that do not parse as FieldTag are skipped silently.
                if (!Enum.TryParse(field.DirectoryEntry.Tag, out tag))
                {
                    continue;
                }
                // Each field has its own try block, so a field that fails to decode is reported
                // and the remaining fields of the record still map.
                try
                {
                    switch (tag)
                    {
                        case FieldTag.DSID:
                            // A later DSID replaces the whole general information record,
                            // including any DSSI already attached to it.
                            dataSet.DataSetGeneralInformationRecord =
                                new S57DataSetGeneralInformationRecord(new S57DataSetIdentificationField(field));
                            break;
                        case FieldTag.DSSI:
                            // A DSSI that arrives before any DSID is dropped.
                            if (dataSet.DataSetGeneralInformationRecord != null)
                            {
                                dataSet.DataSetGeneralInformationRecord.DataSetStructureInformation =
                                    new S57DataSetStructureInformationField(field);
                            }
                            break;
                        case FieldTag.DSPM:
                            dataSet.DataSetGeographicReferenceRecord =
                                new S57DataSetGeographicReferenceRecord(new S57DataSetParameterField(field));
                            break;
                        case FieldTag.CATD:
                            // In a catalogue file, each CATD field becomes its own CatalogRecord
                            // in the list.
                            dataSet.CatalogRecordList.Add(new CatalogRecord(field));
                            break;
                        case FieldTag.VRID:
                            vector = new S57VectorRecord(new S57VectorRecordIdentifierField(field));
                            dataSet.AddVector(vector);
                            break;
                        case FieldTag.ATTV:
                            // The null-conditional call drops ATTV fields that have no current
                            // vector.
                            vector?.AddAttributes(new S57AttributeField(field, attfLevel).Attributes);
                            break;
                        case FieldTag.VRPC:
                            // Each control field overwrites the previous one on the current
                            // vector. Pointer and coordinate fields, by contrast, are added to the
                            // vector.
                            if (vector != null) vector.VectorPointerControlField = new S57RecordControlField(field);
                            break;
                        case FieldTag.VRPT:
                            vector?.AddVectorPointers(new S57VectorRecordPointerField(field).Pointers);
                            break;
                        case FieldTag.SGCC:
                            if (vector != null) vector.CoordinateControlField = new S57RecordControlField(field);
                            break;
                        case FieldTag.SG2D:
                            vector?.AddCoordinates2D(new S57CoordinateField2D(field));
                            break;
                        case FieldTag.SG3D:
                            vector?.AddCoordinates3D(new S57CoordinateField3D(field));
                            break;
                        case FieldTag.FRID:
                            feature = new S57FeatureRecord(new S57FeatureRecordIdentifierField(field));
                            dataSet.AddFeature(feature);
                            break;
                        case FieldTag.FOID:
                            if (feature != null) feature.ObjectIdentifierField = new S57FeatureRecordObjectIdentifierField(field);
                            break;
                        case FieldTag.ATTF:
                            feature?.AddAttributes(new S57AttributeField(field, attfLevel).Attributes);
                            break;
                        case FieldTag.NATF:
                            feature?.AddNationalAttributes(new S57AttributeField(field, natfLevel).Attributes);
                            break;
                        case FieldTag.FFPC:
                            if (feature != null) feature.FeaturePointerControlField = new S57RecordControlField(field);
                            break;
                        case FieldTag.FFPT:
                            // FFPT and FSPT pointers are appended to the current feature, so
                            // repeated fields accumulate.
                            feature?.AddFeaturePointers(new S57FeatureRecordFeatureObjectPointer(field).Pointers);
                            break;
                        case FieldTag.FSPC:
                            if (feature != null) feature.SpatialPointerControlField = new S57RecordControlField(field);
                            break;
                        case FieldTag.FSPT:
                            feature?.AddSpatialPointers(new S57FeatureRecordSpatialRecordPointer(field).Pointers);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The message names the tag that failed, and decoding continues with the next
                    // field.
                    new ExceptionHandler(ex, string.Format("Error processing {0}", tag));
                }
            }
        }
        #endregion
    }
}
