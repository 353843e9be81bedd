/*
 * Holds one feature record: its identifier field plus the attribute, spatial association, feature
 * association and mask fields that S101ENCDataSet appends as they are decoded.
 */
using System.Collections.Generic;

namespace Quamero.Data.S101
{
    public class S101FeatureTypeRecord : S101InformationAssociationRecord
    {
        private S101FeatureTypeRecordIdentifierField idField;

        /// <summary>
        /// Every list starts empty, so the data set's Add methods can append without null checks;
        /// ObjectIdentifier stays null until an object identifier field arrives.
        /// </summary>
        public S101FeatureTypeRecord(S101FeatureTypeRecordIdentifierField idField)
        {
            this.idField = idField;
            AttributeFields = new List<S101AttributeField>();
            SpatialAssoicationFields = new List<S101SpatialAssociationField>();
            FeatureAssoicationFields = new List<S101FeatureAssociationField>();
            Masks = new List<S101MaskedSpatialTypeField>();
        }

        public S101FeatureTypeRecordIdentifierField Identifier { get { return idField; } }

        public S101FeatureObjectIdentifier ObjectIdentifier { get; set; }

        public List<S101AttributeField> AttributeFields { get; private set; }
        public List<S101SpatialAssociationField> SpatialAssoicationFields { get; private set; }
        public List<S101FeatureAssociationField> FeatureAssoicationFields { get; private set; }
        public List<S101MaskedSpatialTypeField> Masks { get; private set; }
    }
}
