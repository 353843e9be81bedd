namespace Quamero.Data.S101
{
    using Drasavo.IO.Spatial;
    using Quamero.Data.S100;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>An S101 entity.</summary>
    public class S101Object : IDBItem, ISelectable
    {
        /// <summary>
        /// Cached on first access to ComplexAttributes and never cleared, so later changes to
        /// Attributes are not reflected.
        /// </summary>
        private List<S101Attribute> complexAttributes;

        /// <summary>Construir.</summary>
        public S101Object()
        {
            this.AttributesFlattened = new List<S101Attribute>();
            this.Attributes = new List<S101Attribute>();
            this.AssociatedInformation = new List<S101InformationAssociation>();
        }

        /// <summary>Construir.</summary>
        /// <param name="dataSetID">Identificador único de una entidad.</param>
        /// <param name="id">        El identificador.</param>
        /// <param name="ntfc">      El ntfc.</param>
        public S101Object(string dataSetID, ulong id, int ntfc)
        {
            this.dataSetID = dataSetID;
            this.id = id;
            this.nftc = ntfc;

            this.AttributesFlattened = new List<S101Attribute>();
            this.Attributes = new List<S101Attribute>();
            this.AssociatedInformation = new List<S101InformationAssociation>();
        }

        private ulong id;

        private int nftc;

        /// <summary>Identificador único de una entidad.</summary>
        private string dataSetID;

        /// <summary>Interna indentificador numérico de la entidad.</summary>
        /// <remarks>Este número debe coincidir con el entregado por la S101 Fuente.</remarks>
        public uint RCID { get; set; }

        /// <summary>
        /// Read order must mirror Write exactly: id, then the int32 ntfc, then code, then attribute
        /// count and attributes, then association count and associations.
        /// </summary>
        public void Read(BinaryReader r)
        {
            this.dataSetID = r.ReadString();
            // Written as ulong and read back as Int64; the cast round-trips all 64 bits, so values
            // above long.MaxValue survive.
            this.id = (ulong)r.ReadInt64();
            this.nftc = r.ReadInt32();

            this.FeatureCatalogueCode = r.ReadString();

            var numberOfAttributes = r.ReadInt32();

            // Attributes are replaced, but associations are appended to the existing list, so
            // calling Read twice duplicates them. Attributes is not rebuilt here.
            this.AttributesFlattened = new List<S101Attribute>();

            for (var i = 0; i < numberOfAttributes; i++)
            {
                var a = new S101Attribute();

                a.Read(r);

                this.AttributesFlattened.Add(a);
            }

            var aiCount = r.ReadInt32();

            for (var i = 0; i < aiCount; i++)
            {
                var ai = new S101InformationAssociation();

                ai.Read(r);

                this.AssociatedInformation.Add(ai);
            }
        }

        /// <summary>
        /// Throws if dataSetID or FeatureCatalogueCode is null, since BinaryWriter cannot write a
        /// null string.
        /// </summary>
        public void Write(BinaryWriter w)
        {
            w.Write(this.dataSetID);
            w.Write(this.id);
            w.Write(this.nftc);

            w.Write(FeatureCatalogueCode);

            w.Write(this.AttributesFlattened.Count);

            foreach (var a in this.AttributesFlattened)
            {
                a.Write(w);
            }

            w.Write(this.AssociatedInformation.Count);

            foreach (var ai in this.AssociatedInformation)
            {
                ai.Write(w);
            }
        }

        /// <summary>Colección plana de atributos S101.</summary>
        public List<S101Attribute> AttributesFlattened { get; set; }

        /// <summary>
        /// Colección de atributos S101 consolidando los atributos simples de los atributos
        /// complejos.
        /// </summary>
        public List<S101Attribute> Attributes { get; set; }

        /// <summary>Colección de atributos complejo.</summary>
        public List<S101Attribute> ComplexAttributes
        {
            // Filters Attributes, not AttributesFlattened.
            get
            {
                if (this.complexAttributes is null)
                {
                    this.complexAttributes = this.Attributes
                        .Where(a => a.AttributeInfo is FC_ComplexAttribute)
                        .ToList();
                }

                return this.complexAttributes;
            }
        }

        /// <summary>
        /// Colección de asociaciones con otros objetos del catálogo (Information Type)
        /// </summary>
        public List<S101InformationAssociation> AssociatedInformation { get; set; }

        /// <summary>Retorna el tipo del FC (Feature Catalogue) de la entidad.</summary>
        public int FeatureTypeCode => this.nftc;

        /// <summary>Retorna el identificador de la entidad.</summary>
        public ulong Identifier => this.id;

        /// <summary>Retorna el código de la entidad en el FC (Feature Catalogue).</summary>
        public string FeatureCatalogueCode { get; set; }

        /// <summary>Identificador de la entidad.</summary>
        public string ID => $"{this.dataSetID}_{this.id}";

        /// <summary>Conjunto de datos S101 al que pertenece el objeto.</summary>
        public S101ENCDataModel S101ENC { get; set; }

        /// <summary>
        /// Indicador o propiedad de estado que indica si el objeto ha sido seleccionado o no.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Consulta los atributos asociados según su código en el FC (Feature Catalogue).
        /// </summary>
        /// <param name="featureCode">Código del atributo.</param>
        /// <returns>Instancia de <see cref="S101Attribute" />.</returns>
        public IEnumerable<S101Attribute> GetAttributes(string featureCode)
        {
            // Lazily evaluated; the filter runs against Attributes when enumerated, so it sees
            // changes made after the call.
            return this.Attributes.Where(a => a.FeatureCatalogueCode == featureCode);
        }

        /// <summary>
        /// Per-instance tag store keyed by any object; tags are not written by Write.
        /// </summary>
        private Dictionary<object, object> tags = new Dictionary<object, object>();

        public object GetTag(object tagKey, object defaultValue = null)
        {
            if (false == this.tags.TryGetValue(tagKey, out var val))
            {
                return defaultValue;
            }

            return val;
        }

        public void SetTag(object tagKey, object tagValue)
        {
            this.tags[tagKey] = tagValue;
        }

        /// <summary>
        /// A null argument clears every tag; a non-null argument removes only that key and ignores
        /// absent keys.
        /// </summary>
        public void ClearTags(object tag = null)
        {
            if (!(tag is null))
            {
                if (this.tags.ContainsKey(tag))
                {
                    this.tags.Remove(tag);
                }
            }
            else
            {
                this.tags.Clear();
            }
        }

        public System.Action OnUpdate { get; set; }

        public void DoUpdate()
        {
            this.OnUpdate?.Invoke();
        }
    }

    /// <summary>Entidad S101</summary>
    public class S101Information : S101Object
    {
        /// <summary>
        /// Identificador único de una entidad interna dentro de identificador único de la
        /// colección de entidades (<see cref="IDataSet"/>).
        /// </summary>
        public string InformationID => this.ID;

        /// <summary>
        /// Construir
        /// </summary>
        public S101Information()
        {
        }

        /// <summary>
        /// Construir.
        /// </summary>
        /// <param name="datasetID">Identificador de la colección de entidades.</param>
        /// <param name="id">       Identificador único de la entidad.</param>
        /// <param name="ntfc">     Tipo entidad acorde con el FC (Feature Catalogue).</param>
        public S101Information(string datasetID, ulong id, int ntfc)
            : base(datasetID, id, ntfc)
        {
        }

        public FC_InformationType InformationTypeInfo { get; set; }
    }

    /// <summary>Atributo asociado a una entidad</summary>
    public class S101AttributeAssociation : IDBItem
    {
        /// <summary>Código numérico del atributo en el FC (Feature Catalogue).</summary>
        public int NumericAttributeCode { get; set; }

        /// <summary>Indice del atributo.</summary>
        public int AttributeIndex { get; set; }

        /// <summary>Valor del atributo</summary>
        public string AttributeValue { get; set; }

        /// <summary>
        /// Código numérico del tipo (<see cref="NumericAttributeCode"/>) de la entidad.
        /// </summary>
        public int NumericInformationAssociationCode { get; set; }

        /// <summary>Tipo de la asociación.</summary>
        public int NumericAssociationRoleCode { get; set; }

        /// <summary>
        /// A zero indicator means no value was written, so AttributeValue stays null. This keeps
        /// null distinct from an empty string across a round trip.
        /// </summary>
        public void Read(BinaryReader r)
        {
            this.NumericAttributeCode = r.ReadInt32();

            this.AttributeIndex = r.ReadInt32();

            var string_indicator = r.ReadInt32();

            if (0 != string_indicator)
            {
                this.AttributeValue = r.ReadString();
            }

            this.NumericInformationAssociationCode = r.ReadInt32();
            this.NumericAssociationRoleCode = r.ReadInt32();
        }

        public void Write(BinaryWriter w)
        {
            w.Write(this.NumericAttributeCode);

            w.Write(this.AttributeIndex);

            // Writes the indicator that Read checks: 0 for null, 1 followed by the string
            // otherwise.
            if (this.AttributeValue is null)
            {
                w.Write(0);
            }
            else
            {
                w.Write(1);

                w.Write(this.AttributeValue);
            }

            w.Write(this.NumericInformationAssociationCode);
            w.Write(this.NumericAssociationRoleCode);
        }

        public System.Action OnUpdate { get; set; }

        public void DoUpdate()
        {
            this.OnUpdate?.Invoke();
        }
    }
}
