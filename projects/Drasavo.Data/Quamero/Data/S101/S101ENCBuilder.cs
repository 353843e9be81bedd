/*
 * Builds an in-memory S-101 chart model from a parsed dataset by resolving the dataset's numeric
 * codes against a feature catalogue, and can then translate that model into an S-57 style IHO
 * model. CreateENC works in a fixed order. Information records come first. ProcessSpatials then
 * fills the model's Spatials dictionary, keyed by record identifier string. Features look their
 * geometry up in that dictionary, and feature-to-feature associations are resolved only after
 * every feature is stored. Geometry is built by dividing stored coordinates by the dataset's
 * multiplication factors. Information attached to spatial records is gathered into both the model
 * and the builder's InformationDictionary. CreateS57ENC reads the model that CreateENC left in
 * s101ENC, so it must run afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quamero.Data.S100;
using Quamero.Data.IHO;
using Drasavo.Data.General;
using Drasavo.IO.Spatial;
using Drasavo.Data.IHO;
using Drasavo.Data.Utils;
using IHOGeometricPrimitive = Quamero.Data.IHO.GeometricPrimitive;
using IHOUsageIndicator = Quamero.Data.IHO.UsageIndicator;
using IHOGeoObjectLabel = Quamero.Data.IHO.GeoObjectLabel;

namespace Quamero.Data.S101
{
	public class S101ENCBuilder
	{
		/// <summary>
		/// Null until CreateENC runs; the S101ENC property, every geometry helper and CreateS57ENC
		/// read it.
		/// </summary>
		private S101ENCDataModel s101ENC;
		private S101ENCDataSet s101ENCDataSet;
		private S101CatalogueManager s101CatalogueManager;
		/// <summary>
		/// Filled by GetAttributeAssoications for every spatial object that carries information
		/// fields, and never cleared, so it keeps growing across repeated CreateENC calls on the
		/// same builder.
		/// </summary>
		private Dictionary<S101AttributeAssociation, S101InformationAssociation> informationDictionary = new Dictionary<S101AttributeAssociation, S101InformationAssociation>();


		/// <summary>
		/// Only stores its inputs; no model exists until CreateENC is called.
		/// </summary>
		public S101ENCBuilder(S101ENCDataSet s101ENCDataSet, S101CatalogueManager s101CatalogueManager)
		{
			this.s101ENCDataSet = s101ENCDataSet;
			this.s101CatalogueManager = s101CatalogueManager;
		}

		public S101CatalogueManager S101CatalogueManager
		{
			get
			{
				return this.s101CatalogueManager;
			}
		}

		public S101ENCDataSet S101ENCDataSet
		{
			get
			{
				return this.s101ENCDataSet;
			}
		}


		/// <summary>
		/// Returns the new model and also keeps it in s101ENC. Each phase below depends on the one
		/// before, so the order of the blocks must be kept.
		/// </summary>
		public S101ENCDataModel CreateENC()
		{
			// Each call replaces any earlier model, and the catalogue given here is the one used
			// for every code lookup that follows.
			this.s101ENC = new S101ENCDataModel(this.S101ENCDataSet, this.S101CatalogueManager.S101FeatureCatalouge);

			// LOAD Information
			for (int t = 0; t < this.S101ENCDataSet.InformationRecords.Count; t++)
			{
				S101DataSetInformationRecord s101Information = this.S101ENCDataSet.InformationRecords[t];
				// Any exception in this block, such as a numeric code with no mapping, is passed
				// to ExceptionHandler and loading moves on to the next information record.
				try
				{
					string infoCode = this.S101ENCDataSet.InformationTypeCodes[s101Information.Identifier.NumericInformationTypeCode];


					FC_InformationType infoType = null;
					// An information record whose type code is not in the catalogue is skipped
					// without logging, so associations pointing at it later find nothing.
					if (this.s101CatalogueManager.S101FeatureCatalouge.InformationTypes.TryGetValue(infoCode, out infoType))
					{
						S101Information s = new S101Information(s101ENC.DatasetTitle, s101Information.Identifier.RecordIdentifier, s101Information.Identifier.NumericInformationTypeCode);
						
						s.FeatureCatalogueCode = infoCode;
						s.RCID = s101Information.Identifier.RCID;
						// The information is stored before its attributes and associations are
						// attached, so if a later step throws, it stays in Informations with
						// whatever had been attached so far.
						this.s101ENC.Informations.Add(s.InformationID, s);
						s.InformationTypeInfo = infoType;
						// Atached attributes
						for (int i = 0; i < s101Information.Attributes.Count; i++)
						{
							S101AttributeField attributeField = s101Information.Attributes[i];
							S101Attribute attrib = this.GetAttribute(attributeField);
							// An attribute whose catalogue code is neither simple nor complex gets
							// a null AttributeInfo and is dropped; unlike with features, the
							// information itself is not excluded.
							if (attrib.AttributeInfo != null)
							{
								s.AttributesFlattened.Add(attrib);
							}
						}

						// Association
						for (int i = 0; i < s101Information.InformationAssociationFields.Count; i++)
						{
							S101InformationAssociationField infoField = s101Information.InformationAssociationFields[i];
							S101InformationAssociation infoAss = this.GetInformationAssociation(s.InformationID, infoField);
							if (infoAss != null)
							{
								s.AssociatedInformation.Add(infoAss);
							}
						}
					}
				}
				catch (Exception ex)
				{
					new ExceptionHandler(ex);
				}
			}

			// Must run before the feature loop, because every Create*Association call below reads
			// its geometry from Spatials by record identifier string.
			this.ProcessSpatials();
			// Each pair collected here is revisited in the second pass, once all features exist.
			var loaded = new List<(S101FeatureTypeRecord, S101Feature)>();
			for (int i = 0; i < this.S101ENCDataSet.FeaturesRecords.Count; i++)
			{
				S101FeatureTypeRecord s101Feature = this.S101ENCDataSet.FeaturesRecords[i];
				string fCode = string.Empty;
				// A feature whose numeric type code has no mapping is skipped entirely and is not
				// even recorded in FeaturesToExclude.
				if (this.S101ENCDataSet.FeatureTypeCodes.TryGetValue(s101Feature.Identifier.NumericFeatureTypeCode, out fCode))
				{
					if (s101CatalogueManager.S101FeatureCatalouge.FeatureTypes.ContainsKey(fCode) == true)
					{
						S101Feature s = new S101Feature(s101ENC.DatasetTitle, s101Feature.Identifier.RecordIdentificationNumber, s101Feature.Identifier.NumericFeatureTypeCode);
						s.FeatureCatalogueCode = fCode;
						s.RCID = s101Feature.Identifier.RCID;
						// Gives the feature a back reference to the model being built.
						s.S101ENC = S101ENC;


						// If anything in this block throws, the feature is still added to Features
						// below. It is not added to loaded, though, so its feature associations
						// are never resolved.
						try
						{
							// LOAD SPATIALS
							for (int a = 0; a < s101Feature.SpatialAssoicationFields.Count; a++)
							{
								S101SpatialAssociationField s101SpatialAssociationField = s101Feature.SpatialAssoicationFields[a];

								// One set per spatial record identifier gathers every association
								// that points at that spatial. An edge shared by two features
								// therefore lists both.
								HashSet<IS101SpatialAssociation> set = null;
								if (s101ENC.SpatialFeatureAssociations.TryGetValue(s101SpatialAssociationField.RecordIdentifier.ToString(), out set) == false)
								{
									set = new HashSet<IS101SpatialAssociation>();
									this.s101ENC.SpatialFeatureAssociations[s101SpatialAssociationField.RecordIdentifier.ToString()] = set;
								}

								// GeometricPrimitive is overwritten by each association handled,
								// so a feature that has a Curve association followed by a Surface
								// association ends up marked Surface.
								switch (s101SpatialAssociationField.Name)
								{
									case RecordName.Point:
										s.GeometricPrimitive = GeometricPrimitive.Point;
										S101SpatialAssociation point = this.CreatePointAssociation(s101SpatialAssociationField, s, s101SpatialAssociationField.Name.ToString());
										s.SpatialAssoications.Add(point);
										set.Add(point);
										break;
									case RecordName.MultiPoint:
										s.GeometricPrimitive = GeometricPrimitive.PointSet;
										S101SpatialAssociation multiPoint = this.CreateMultiPointAssociation(s101SpatialAssociationField, s, s101SpatialAssociationField.Name.ToString());
										s.SpatialAssoications.Add(multiPoint);
										set.Add(multiPoint);
										break;
									case RecordName.Curve:
										s.GeometricPrimitive = GeometricPrimitive.Curve;
										S101SpatialAssociation curve = this.CreateCurveAssociation(s101SpatialAssociationField, s, s101SpatialAssociationField.Name.ToString());
										s.SpatialAssoications.Add(curve);
										set.Add(curve);
										break;
									case RecordName.CompositeCurve:
										// Composite curves are reported with the same primitive as
										// plain curves.
										s.GeometricPrimitive = GeometricPrimitive.Curve;
										S101SpatialAssociation compositeCurve = this.CreateCompositeCurveAssociation(s101SpatialAssociationField, s, s101SpatialAssociationField.Name.ToString());
										s.SpatialAssoications.Add(compositeCurve);
										set.Add(compositeCurve);
										break;
									case RecordName.Surface:
										s.GeometricPrimitive = GeometricPrimitive.Surface;
										S101SpatialAssociation surface = this.CreateSurfaceAssociation(s101SpatialAssociationField, s, s101SpatialAssociationField.Name.ToString());
										s.SpatialAssoications.Add(surface);
										set.Add(surface);
										break;
									// The set for this identifier has already been stored in
									// SpatialFeatureAssociations, so an unhandled record name can
									// leave an empty set behind.
									default:
										continue;
								}

							}


							// LOAD ATTRIBS
							for (int t = 0; t < s101Feature.AttributeFields.Count; t++)
							{
								S101AttributeField attributeField = s101Feature.AttributeFields[t];
								S101Attribute attrib = this.GetAttribute(attributeField);
								if (attrib.AttributeInfo != null)
								{
									s.AttributesFlattened.Add(attrib);
								}
								else
								{
									// A single attribute with no catalogue entry is enough to put
									// the feature's code in FeaturesToExclude. The feature is
									// still added to Features below.
									this.s101ENC.FeaturesToExclude.Add(fCode);
								}
							}


							// LOAD INFORMATION
							for (int t = 0; t < s101Feature.InformationAssociationFields.Count; t++)
							{
								S101InformationAssociationField infoField = s101Feature.InformationAssociationFields[t];
								// Informations is scanned linearly by RCID for every association.
								// The first match wins, and information records dropped earlier
								// for an unknown type cannot be found.
								S101Information inform = this.s101ENC.Informations.Values.Where(ir => ir.RCID == infoField.RCID).FirstOrDefault();
								if (inform != null)
								{
									S101InformationAssociation info = this.GetInformationAssociation(inform.InformationID, infoField);
									if (info != null)
									{
										s.AssociatedInformation.Add(info);
									}
								}
							}

							// Its associations are loaded once every feature is in place.
							loaded.Add((s101Feature, s));
						}
						catch (Exception ex)
						{
							new ExceptionHandler(ex);
						}

						// Reached even after the catch above has handled an exception, so a partly
						// loaded feature is still stored.
						this.s101ENC.Features.Add(s.FeatureID, s);
					}
					else
					{
						// The code is mapped in the dataset but missing from the catalogue, so no
						// S101Feature is created and only the code is recorded.
						this.s101ENC.FeaturesToExclude.Add(fCode);
					}
				}
			}

			// LOAD ASSOCIATIONS, once every feature is in place
			foreach (var (s101Feature, s) in loaded)
			{
				try
				{
					for (int t = 0; t < s101Feature.FeatureAssoicationFields.Count; t++)
					{
						S101FeatureAssociationField feilds = s101Feature.FeatureAssoicationFields[t];
						// Every feature is in place by now, so one that comes later in the
						// dataset is found too.
						S101Feature feat = this.s101ENC.Features.Values.Where(f => f.RCID == feilds.Identifier.IdentificationNumber).FirstOrDefault();
						// The target is found by a linear scan comparing each feature's RCID with
						// the field's IdentificationNumber. A field with no matching target is
						// dropped without notice.
						if (feat != null)
						{
							// The FeatureAssociationCodes, AssociationRoleCodes and Roles
							// indexers throw on unknown keys. The catch then ends loading
							// of the remaining associations for this feature.
							string fa = this.S101ENCDataSet.FeatureAssociationCodes[feilds.AssociationCode];
							FC_FeatureAssociation fAss = null;
							// An association code that is mapped but absent from the catalogue is
							// skipped without error.
							if (this.S101CatalogueManager.S101FeatureCatalouge.FeatureAssociations.TryGetValue(fa, out fAss))
							{
								int rac = feilds.RoleCode;
								string assoRoleCode = this.S101ENCDataSet.AssociationRoleCodes[rac];
								FC_Role ro = this.S101CatalogueManager.S101FeatureCatalouge.Roles[assoRoleCode];
								S101FeatureAssociation assoication = new S101FeatureAssociation(feat, fAss, ro);
								s.AssociatedFeatures.Add(assoication);
							}
						}
					}
				}
				catch (Exception ex)
				{
					new ExceptionHandler(ex);
				}
			}

			// Called once, after features, information and associations are all in place.
			this.s101ENC.Process();
			return this.s101ENC;
		}


		/// <summary>
		/// Simple attributes are checked before complex ones, so a code present in both resolves to
		/// the simple definition. A null result is logged here, and callers use that null to decide
		/// whether to drop the attribute.
		/// </summary>
		public static FC_Attribute GetAttributeInfo(S100FeatureCatalogue catalogue, string catalogueCode)
		{
			FC_SimpleAttribute simple;
			if (catalogue.SimpleAttributes.TryGetValue(catalogueCode, out simple))
			{
				return simple;
			}

			FC_ComplexAttribute complex;
			if (catalogue.ComplexAttributes.TryGetValue(catalogueCode, out complex))
			{
				return complex;
			}

			DrasavoLogger.LogInformation("Unmapped AttributeCode = " + catalogueCode);

			return null;
		}


		/// <summary>
		/// Returns null until CreateENC has run.
		/// </summary>
		public S101ENCDataModel S101ENC
		{
			get
			{
				return this.s101ENC;
			}
		}

		/// <summary>
		/// Converts the records kind by kind, in this order: points, multi-points, curves,
		/// composite curves, surfaces. Composite curves and surfaces rebuild their component curves
		/// from the records instead of reusing the GM_Curve objects already stored, so they hold
		/// their own curve instances. A single try wraps all the loops. The first exception
		/// therefore ends the whole pass, and every record after it, including all later kinds, is
		/// missing from Spatials.
		/// </summary>
		private void ProcessSpatials()
		{
			try
			{
				for (int i = 0; i < this.s101ENCDataSet.PointRecords.Count; i++)
				{
					S101PointRecord s57Point = this.s101ENCDataSet.PointRecords[i];
					IGM_Object point = this.GetPoint(s57Point);
					// The key format RecordIdentifier.ToString() must match the one used by the
					// Create*Association lookups and by AddInformation.
					this.S101ENC.Spatials.Add(point.Identifier.ToString(), point);
				}

				for (int i = 0; i < this.s101ENCDataSet.MultiPointsRecords.Count; i++)
				{
					S101MultiPointRecord s57Point = this.s101ENCDataSet.MultiPointsRecords[i];
					GM_MultiPoint point = this.GetMultiPointPoints(s57Point);
					this.S101ENC.Spatials.Add(point.Identifier.ToString(), point);
				}

				for (int i = 0; i < this.s101ENCDataSet.CurveRecords.Count; i++)
				{
					S101CurveRecord record = this.s101ENCDataSet.CurveRecords[i];
					GM_Curve curve = this.GetCurve(record);
					this.S101ENC.Spatials.Add(curve.Identifier.ToString(), curve);
				}

				for (int i = 0; i < this.s101ENCDataSet.CompositeCurvesRecords.Count; i++)
				{
					S101CompositeCurveRecord record = this.s101ENCDataSet.CompositeCurvesRecords[i];
					GM_CompositeCurve curves = this.GetCompositeCurveComponents(record);
					this.S101ENC.Spatials.Add(curves.Identifier.ToString(), curves);
				}

				for (int i = 0; i < this.s101ENCDataSet.SurfaceRecords.Count; i++)
				{
					S101SurfaceRecord point = this.s101ENCDataSet.SurfaceRecords[i];
					GM_Surface curves = this.GetSurface(point);
					this.S101ENC.Spatials.Add(curves.Identifier.ToString(), curves);
				}
			}
			catch
			{

			}
		}

		/// <summary>
		/// Copies the index, numeric code, value string and parent index from the field, resolves
		/// the catalogue code through the dataset's AttributeCodes, and attaches catalogue info,
		/// which is null when the code is unmapped. Callers decide whether to keep the attribute.
		/// </summary>
		private S101Attribute GetAttribute(S101AttributeField attribField)
		{
			int indx = attribField.AttributeIndex;
			int numCode = attribField.NumericAttributeCode;
			string cataCode = this.S101ENCDataSet.AttributeCodes[numCode];
			string attribValue = attribField.AttributeValue;
			S101Attribute attrib = new S101Attribute(indx, numCode, cataCode, attribValue, attribField.ParentIndex);
			attrib.AttributeInfo = GetAttributeInfo(this.S101CatalogueManager.S101FeatureCatalouge, cataCode);
			return attrib;
		}

		/// <summary>
		/// Returns null when the association code or the role code is not in the catalogue. The
		/// attribute part is optional: if the attribute code has no dataset mapping, the
		/// association is returned without an S101Attribute.
		/// </summary>
		private S101InformationAssociation GetInformationAssociation(string objectID, S101InformationAssociationField infoField)
		{
			S101InformationAssociation s101InformationAssociation = null;
			int infoCode = infoField.NumericInformationAssoicationCode;
			string cataInfoCode = this.S101ENCDataSet.InformationAssociationCodes[infoCode];
			if (this.S101CatalogueManager.S101FeatureCatalouge.InformationAssociations.ContainsKey(cataInfoCode))
			{
				FC_InformationAssociation infoAssoi = this.S101CatalogueManager.S101FeatureCatalouge.InformationAssociations[cataInfoCode];
				int roleCode = infoField.NumericAssoicationRoleCode;
				string roleCateCode = this.S101ENCDataSet.AssociationRoleCodes[roleCode];
				if (this.S101CatalogueManager.S101FeatureCatalouge.Roles.ContainsKey(roleCateCode))
				{
					FC_Role role = this.S101CatalogueManager.S101FeatureCatalouge.Roles[roleCateCode];
					s101InformationAssociation = new S101InformationAssociation(objectID, infoAssoi, role);

					int attribCode = infoField.NumericAttributeCode;
					if (this.S101ENCDataSet.AttributeCodes.ContainsKey(attribCode) == true)
					{
						string attribCata = this.S101ENCDataSet.AttributeCodes[attribCode];
						string attribValue = infoField.AttributeValue;
						S101Attribute attrib = new S101Attribute(infoField.AttributeIndex, attribCode, attribCata, attribValue, infoField.ParentIndex);

						s101InformationAssociation.S101Attribute = attrib;
						attrib.AttributeInfo = GetAttributeInfo(this.S101CatalogueManager.S101FeatureCatalouge, attribCata);
					}
				}
			}

			return s101InformationAssociation;

		}


		/// <summary>
		/// Does the same mapping as GetInformationAssociation but does not check the association
		/// and role codes against the catalogue before indexing. The parent index is fixed at 0.
		/// Any failure propagates to the caller's catch.
		/// </summary>
		private S101InformationAssociation InformationAssoication(string objectID, S101AttributeAssociation attributeAssoication)
		{
			int infoCode = attributeAssoication.NumericInformationAssociationCode;
			string cataInfoCode = this.S101ENCDataSet.InformationAssociationCodes[infoCode];
			FC_InformationAssociation infoAssoi = this.S101CatalogueManager.S101FeatureCatalouge.InformationAssociations[cataInfoCode];
			int roleCode = attributeAssoication.NumericAssociationRoleCode;
			string roleCateCode = this.S101ENCDataSet.AssociationRoleCodes[roleCode];
			FC_Role role = this.S101CatalogueManager.S101FeatureCatalouge.Roles[roleCateCode];
			S101InformationAssociation s101InformationAssociation = new S101InformationAssociation(objectID, infoAssoi, role);
			string attribCata = string.Empty;
			if (this.S101ENCDataSet.AttributeCodes.TryGetValue(attributeAssoication.NumericAttributeCode, out attribCata))
			{
				string attribValue = attributeAssoication.AttributeValue;
				S101Attribute attrib = new S101Attribute(attributeAssoication.AttributeIndex, attributeAssoication.NumericAttributeCode, attribCata, attribValue, 0);
				s101InformationAssociation.S101Attribute = attrib;
				attrib.AttributeInfo = GetAttributeInfo(this.S101CatalogueManager.S101FeatureCatalouge, attribCata);
			}
			return s101InformationAssociation;

		}

		/// <summary>
		/// The as cast yields null when the stored spatial is not a GM_Point, and the association
		/// is then built with that null. Scale limits and orientation come from the feature's
		/// association field, not from the spatial.
		/// </summary>
		private S101SpatialAssociation CreatePointAssociation(S101SpatialAssociationField s101SpatialAssociationField, S101Feature parent, string spatialType)
		{
			IGM_Object assoc = this.S101ENC.Spatials[s101SpatialAssociationField.RecordIdentifier.ToString()];
			S101SpatialAssoicationPoint point = new S101SpatialAssoicationPoint(parent, spatialType, assoc as GM_Point);
			point.ScaleMaximum = s101SpatialAssociationField.ScaleMaximum;
			point.ScaleMinimum = s101SpatialAssociationField.ScaleMinimum;
			point.Orientation = s101SpatialAssociationField.Orientation;
			point.Identifier = s101SpatialAssociationField.RecordIdentifier;
			return point;
		}


		private S101SpatialAssociation CreateMultiPointAssociation(S101SpatialAssociationField s101SpatialAssociationField, S101Feature parent, string spatialType)
		{
			IGM_Object assoc = this.S101ENC.Spatials[s101SpatialAssociationField.RecordIdentifier.ToString()];
			S101SpatialAssoicationMultiPoint point = new S101SpatialAssoicationMultiPoint(parent, spatialType, assoc as GM_MultiPoint);
			point.ScaleMaximum = s101SpatialAssociationField.ScaleMaximum;
			point.ScaleMinimum = s101SpatialAssociationField.ScaleMinimum;
			point.Orientation = s101SpatialAssociationField.Orientation;
			point.Identifier = s101SpatialAssociationField.RecordIdentifier;


			// AddInformation already ran for this multi-point in ProcessSpatials. This call builds
			// new association objects, replaces the SpatialAttributeAssociations entry and appends
			// them again to InformationDictionary, once for each feature that uses the
			// multi-point.
			S101MultiPointRecord record = this.S101ENCDataSet.MultiPointsRecords.Find(r => r.Identifier.RecordIdentifier == s101SpatialAssociationField.RecordIdentifier);
			if (record != null)
			{
				this.AddInformation(assoc, record);
			}
			return point;
		}


		private S101SpatialAssociation CreateCurveAssociation(S101SpatialAssociationField s101SpatialAssociationField, S101Feature parent, string spatialType)
		{
			IGM_Object assoc = this.S101ENC.Spatials[s101SpatialAssociationField.RecordIdentifier.ToString()];
			S101SpatialAssociationCurve curve = new S101SpatialAssociationCurve(parent, spatialType, assoc as GM_Curve);
			curve.ScaleMaximum = s101SpatialAssociationField.ScaleMaximum;
			curve.ScaleMinimum = s101SpatialAssociationField.ScaleMinimum;
			curve.Orientation = s101SpatialAssociationField.Orientation;
			curve.Identifier = s101SpatialAssociationField.RecordIdentifier;

			return curve;
		}


		private S101SpatialAssociation CreateCompositeCurveAssociation(S101SpatialAssociationField s101SpatialAssociationField, S101Feature parent, string spatialType)
		{
			IGM_Object assoc = this.S101ENC.Spatials[s101SpatialAssociationField.RecordIdentifier.ToString()];
			S101SpatialAssoicationCompositeCurve curve = new S101SpatialAssoicationCompositeCurve(parent, spatialType, assoc as GM_CompositeCurve);
			curve.ScaleMaximum = s101SpatialAssociationField.ScaleMaximum;
			curve.ScaleMinimum = s101SpatialAssociationField.ScaleMinimum;
			curve.Orientation = s101SpatialAssociationField.Orientation;
			curve.Identifier = s101SpatialAssociationField.RecordIdentifier;


			// The composite record's information fields are stored under each component curve's
			// identifier, which GetCurve(field) set to the component's own record identifier.
			S101CompositeCurveRecord record = S101ENCDataSet.CompositeCurvesRecords.Find(r => r.Identifier.RecordIdentifier == s101SpatialAssociationField.RecordIdentifier);
			if (record != null)
			{
				for (int s = 0; s < curve.CompositeCurve.Curves.Count; s++)
				{
					GM_Curve gCurve = curve.CompositeCurve.Curves[s];
					AddInformation(gCurve, record);
				}
			}

			return curve;
		}

		private S101SpatialAssociation CreateSurfaceAssociation(S101SpatialAssociationField s101SpatialAssociationField, S101Feature parent, string spatialType)
		{
			IGM_Object assoc = this.S101ENC.Spatials[s101SpatialAssociationField.RecordIdentifier.ToString()];
			S101SpatialAssoicationSurface surface = new S101SpatialAssoicationSurface(parent, spatialType, assoc as GM_Surface);
			surface.ScaleMaximum = s101SpatialAssociationField.ScaleMaximum;
			surface.ScaleMinimum = s101SpatialAssociationField.ScaleMinimum;
			surface.Orientation = s101SpatialAssociationField.Orientation;
			surface.Identifier = s101SpatialAssociationField.RecordIdentifier;

			return surface;
		}


		/// <summary>
		/// Coordinates are the stored values divided by the dataset's factors, as floats. For
		/// example, x = 52500000 with a factor of 10000000 gives 5.25. Float keeps only about seven
		/// significant digits. A 2D point is used when present; otherwise the 3D point is used.
		/// </summary>
		private IGM_Object GetPoint(S101PointRecord record)
		{
			IGM_Object pt = null;
			if (record.Point != null)
			{
				float x = record.Point.x / (float)this.S101ENCDataSet.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorX;
				float y = record.Point.y / (float)this.S101ENCDataSet.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorY;
				pt = new GM_Point(x, y);
			}
			else if (record.Point3D != null)
			{
				float x = record.Point3D.x / (float)this.S101ENCDataSet.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorX;
				float y = record.Point3D.y / (float)this.S101ENCDataSet.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorY;
				float z = record.Point3D.z / (float)this.S101ENCDataSet.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorZ;
				pt = new GM_Point3(x, y, z);
			}
			pt.Identifier = record.Identifier.RecordIdentifier;
			// Runs for every call, so each curve segment that reuses this point record registers
			// its information again.
			this.AddInformation(pt, record);
			return pt;
		}


		/// <summary>
		/// Every boundary point gets the curve record's identifier, not an identifier of its own.
		/// </summary>
		private List<GM_Point> GetPoints(S101CurveRecord record)
		{
			List<GM_Point> points = new List<GM_Point>();
			for (int p = 0; p < record.Points.Length; p++)
			{
				S101Point2 s101Point = record.Points[p];
				float x = s101Point.x / (float)this.S101ENCDataSet.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorX;
				float y = s101Point.y / (float)this.S101ENCDataSet.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorY;
				GM_Point point = new GM_Point(x, y);
				point.Identifier = record.Identifier.RecordIdentifier;
				points.Add(point);

			}
			return points;
		}

		/// <summary>
		/// Builds a 2-dimensional set when Points2D exists, otherwise a 3-dimensional one. It
		/// returns null, with no identifier or information, when neither array is present.
		/// </summary>
		private GM_MultiPoint GetMultiPointPoints(S101MultiPointRecord record)
		{
			GM_MultiPoint points = null;
			List<IGM_Object> pts = new List<IGM_Object>();

			if (record.Points2D != null)
			{
				points = new GM_MultiPoint(2);
				for (int p = 0; p < record.Points2D.Length; p++)
				{
					S101Point2 s101Point = record.Points2D[p];
					float x = s101Point.x / (float)this.S101ENCDataSet.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorX;
					float y = s101Point.y / (float)this.S101ENCDataSet.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorY;
					GM_Point pt = new GM_Point(x, y);
					pts.Add(pt);
				}
			}
			else if (record.Points3D != null)
			{
				points = new GM_MultiPoint(3);
				for (int p = 0; p < record.Points3D.Length; p++)
				{
					S101Point3 s101Point = record.Points3D[p];
					float x = s101Point.x / (float)this.S101ENCDataSet.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorX;
					float y = s101Point.y / (float)this.S101ENCDataSet.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorY;
					float z = s101Point.z / (float)this.S101ENCDataSet.GeneralInformationRecord.DataSetStructureInformation.CoordinateMultiplicationFactorZ;
					GM_Point3 pt = new GM_Point3(x, y, z);
					pts.Add(pt);
				}
			}
			if (points != null)
			{
				points.Identifier = record.Identifier.RecordIdentifier;
				points.Points = pts;
				this.AddInformation(points, record);
			}
			return points;
		}

		/// <summary>
		/// Boundary holds the curve's full coordinate list, while Curve_Segment holds its end nodes
		/// from the point associations. Curve records get no AddInformation of their own.
		/// </summary>
		private GM_Curve GetCurve(S101CurveRecord record)
		{
			return new GM_Curve()
			{
				Boundary = this.GetPoints(record),
				Curve_Segment = this.GetCurveSegment(record.PointAssociations),
				Interpolation = record.SegmentHeader.Interpolation,
				Identifier = record.Identifier.RecordIdentifier,
			};
		}

		/// <summary>
		/// Only components named Curve are resolved; any other name returns null, which
		/// GetCompositeCurveComponents skips. Each call builds a fresh curve, so one curve record
		/// used by two composites yields separate objects, each with its own orientation.
		/// </summary>
		private GM_Curve GetCurve(S101CurveComponentField curveComponentField)
		{
			GM_Curve curve = null;
			if (curveComponentField.Name == RecordName.Curve)
			{
				S101CurveRecord s101CurveRecord = this.S101ENCDataSet.CurveRecords.Find(r => r.Identifier.RecordIdentifier == curveComponentField.RecordIdentifier);
				if (s101CurveRecord != null)
				{
					curve = this.GetCurve(s101CurveRecord);
				}
			}
			if (curve != null)
			{
				curve.Orientation = curveComponentField.Orientation;
				curve.Identifier = curveComponentField.RecordIdentifier;
			}
			return curve;
		}

		/// <summary>
		/// Control points are keyed by the field's TopologyIndicator, which CreateSpatial later
		/// reads as Begining/End or BeginingAndEnd. A point that does not come back as a GM_Point
		/// is left out.
		/// </summary>
		private GM_Curve_Segment GetCurveSegment(List<S101PointAssoicationField> feilds)
		{
			GM_Curve_Segment curveSegement = new GM_Curve_Segment();
			for (int s = 0; s < feilds.Count; s++)
			{
				S101PointAssoicationField field = feilds[s];
				S101PointRecord record = this.S101ENCDataSet.PointRecords.Find(r => r.Identifier.RecordIdentifier == field.RecordIdentifier);
				GM_Point pt = this.GetPoint(record) as GM_Point;
				if (pt != null)
				{
					curveSegement.ControlPoints.Add(field.TopologyIndicator, pt);
				}
			}
			return curveSegement;
		}


		/// <summary>
		/// Keyed by the object's identifier string. When there are no information fields, nothing
		/// is written, so an earlier entry under the same key is left as it was; otherwise the last
		/// writer replaces it.
		/// </summary>
		private void AddInformation(IGM_Object gM_Object, S101InformationAssociationRecord informationRecord)
		{
			Dictionary<S101AttributeAssociation, S101InformationAssociation> dic = this.GetAttributeAssoications(gM_Object.Identifier.ToString(), informationRecord);
			if (dic.Count > 0)
			{
				this.S101ENC.SpatialAttributeAssociations[gM_Object.Identifier.ToString()] = dic;
			}
		}


		/// <summary>
		/// Keeps the record's component order, and skips components that GetCurve(field) cannot
		/// resolve.
		/// </summary>
		private GM_CompositeCurve GetCompositeCurveComponents(S101CompositeCurveRecord record)
		{
			GM_CompositeCurve composit = new GM_CompositeCurve();
			composit.Identifier = record.Identifier.RecordIdentifier;
			for (int i = 0; i < record.CurveComponentFields.Count; i++)
			{
				S101CurveComponentField feild = record.CurveComponentFields[i];
				GM_Curve curve = this.GetCurve(feild);
				if (curve != null)
				{
					composit.Curves.Add(curve);
				}
			}
			return composit;
		}



		/// <summary>
		/// Each ring takes the surface's identifier. Only one exterior is kept, so a later Exterior
		/// ring replaces an earlier one, and every ring with any other usage goes to Interior. A
		/// ring of another record name gets no curves but is still added.
		/// </summary>
		private GM_Surface GetSurface(S101SurfaceRecord record)
		{
			GM_Surface s = new GM_Surface();
			s.Identifier = record.Identifier.RecordIdentifier;
			for (int i = 0; i < record.RingAssoications.Count; i++)
			{
				S101RingAssociationField ringAssociation = record.RingAssoications[i];
				GM_Ring ring = new GM_Ring();
				ring.Identifier = record.Identifier.RecordIdentifier;
				ring.UsageIndicator = ringAssociation.Usage;
				ring.Orientation = ringAssociation.Orientation;
				switch (ringAssociation.Name)
				{
					case RecordName.Curve:
						S101CurveRecord curveRecord = this.S101ENCDataSet.CurveRecords.Find(r => r.Identifier.RecordIdentifier == ringAssociation.RecordIdentifier);
						GM_Curve curve1 = this.GetCurve(curveRecord);
						ring.Curves.Add(curve1);
						break;
					case RecordName.CompositeCurve:
						S101CompositeCurveRecord compositeRecord = this.S101ENCDataSet.CompositeCurvesRecords.Find(r => r.Identifier.RecordIdentifier == ringAssociation.RecordIdentifier);
						GM_CompositeCurve compositeCurve = this.GetCompositeCurveComponents(compositeRecord);
						ring.Curves.AddRange(compositeCurve.Curves);
						break;
					default:
						break;
				}
				// All rings share the surface identifier, so each of them writes the same
				// SpatialAttributeAssociations key.
				this.AddInformation(ring, record);

				if (ring.UsageIndicator == UsageIndicator.Exterior)
				{
					s.Exterior = ring;
				}
				else
				{
					s.Interior.Add(ring);
				}
			}
			return s;
		}



		/// <summary>
		/// Builds one entry per information association field, with a new S101AttributeAssociation
		/// as the key. Each entry goes both into the returned dictionary and into the builder-wide
		/// InformationDictionary. If InformationAssoication throws, the entries added so far stay
		/// in InformationDictionary.
		/// </summary>
		private Dictionary<S101AttributeAssociation, S101InformationAssociation> GetAttributeAssoications(string objectID, S101InformationAssociationRecord informationRecord)
		{
			Dictionary<S101AttributeAssociation, S101InformationAssociation> dicAttributeAssoication = new Dictionary<S101AttributeAssociation, S101InformationAssociation>();
			for (int a = 0; a < informationRecord.InformationAssociationFields.Count; a++)
			{
				S101InformationAssociationField associationField = informationRecord.InformationAssociationFields[a];
				S101AttributeAssociation attributeAssoication = new S101AttributeAssociation();
				attributeAssoication.AttributeIndex = associationField.AttributeIndex;
				attributeAssoication.AttributeValue = associationField.AttributeValue;
				attributeAssoication.NumericAttributeCode = associationField.NumericAttributeCode;
				attributeAssoication.NumericAssociationRoleCode = associationField.NumericAssoicationRoleCode;
				attributeAssoication.NumericInformationAssociationCode = associationField.NumericInformationAssoicationCode;
				S101InformationAssociation value = this.InformationAssoication(objectID, attributeAssoication);
				dicAttributeAssoication.Add(attributeAssoication, value);
				informationDictionary.Add(attributeAssoication, value);
			}
			return dicAttributeAssoication;
		}

		/// <summary>
		/// Linked S101 to metadata information and attributes.
		/// </summary>
		public Dictionary<S101AttributeAssociation, S101InformationAssociation> InformationDictionary
		{
			get
			{
				return this.informationDictionary;
			}
		}





		#region Translate S-101 to S-57 Model 

		/// <summary>
		/// Walks every feature in the model built by CreateENC, including those whose codes are in
		/// FeaturesToExclude, and converts each to an IHO feature with its spatials and simple
		/// attributes.
		/// </summary>
		public IHOENCDataModel CreateS57ENC()
		{
			IHOENCDataModel ihoEnc = new IHOENCDataModel();
			foreach (S101Feature feat in s101ENC.Features.Values)
			{
				Feature ihoObj = null;
				if (feat.FeatureTypeInfo != null)
				{
					// A case-sensitive substring test: any alias containing "META" gives a
					// Collection, and every other alias gives a Geo. A feature with no type info
					// becomes a plain Feature with no label.
					if (feat.FeatureTypeInfo.Alias.Contains("META"))
					{
						ihoObj = new Collection(feat.Identifier);
					}
					else
					{
						ihoObj = new Geo(feat.Identifier);
					}
					ihoObj.GeoObjectLabel = this.LookupObjectLabel(feat.FeatureTypeInfo.Alias);
				}
				else
				{
					ihoObj = new Feature(feat.Identifier);
				}


				foreach (S101SpatialAssociation spatial in feat.SpatialAssoications)
				{
					// Collected per association. If the conversion throws, none of its spatials
					// reach AddSpatial, but references that GetSpatials had already attached to
					// the feature stay on it.
					List<Spatial> spatials = new List<Spatial>();
					try
					{
						// As in CreateENC, GeometricPrimitive ends up with the kind of the last
						// association converted.
						if (spatial is S101SpatialAssoicationSurface)
						{
							List<Spatial> spList = this.GetSpatials(ihoObj, spatial as S101SpatialAssoicationSurface);
							ihoObj.GeometricPrimitive = IHOGeometricPrimitive.Area;
							spatials.AddRange(spList);
						}
						else if (spatial is S101SpatialAssoicationCompositeCurve)
						{
							List<Spatial> spList = this.GetSpatials(ihoObj, spatial as S101SpatialAssoicationCompositeCurve);
							ihoObj.GeometricPrimitive = IHOGeometricPrimitive.Line;
							spatials.AddRange(spList);
						}
						else if (spatial is S101SpatialAssociationCurve)
						{
							List<Spatial> spList = this.GetSpatials(ihoObj, spatial as S101SpatialAssociationCurve);
							ihoObj.GeometricPrimitive = IHOGeometricPrimitive.Line;
							spatials.AddRange(spList);
						}
						else if (spatial is S101SpatialAssoicationMultiPoint)
						{
							List<Spatial> spList = this.GetSpatials(ihoObj, spatial as S101SpatialAssoicationMultiPoint);
							ihoObj.GeometricPrimitive = IHOGeometricPrimitive.Point;
							spatials.AddRange(spList);
						}
						else if (spatial is S101SpatialAssoicationPoint)
						{
							List<Spatial> spList = this.GetSpatials(ihoObj, spatial as S101SpatialAssoicationPoint);
							ihoObj.GeometricPrimitive = IHOGeometricPrimitive.Point;
							spatials.AddRange(spList);
						}
					}
					catch (Exception ex)
					{
						new ExceptionHandler(ex);
					}

					foreach (Spatial o in spatials)
					{
						ihoEnc.AddSpatial(o);
					}

				}


				// Only simple attributes are carried over. Each one is matched by the first entry
				// of its catalogue alias against IHOAttribute names, ignoring case, and attributes
				// with no matching name are dropped.
				foreach (S101Attribute attribAss in feat.AttributesFlattened)
				{
					string cataCode = attribAss.FeatureCatalogueCode;
					FC_SimpleAttribute simple;
					if (s101CatalogueManager.S101FeatureCatalouge.SimpleAttributes.TryGetValue(cataCode, out simple))
					{
						try
						{
							foreach (IHOAttribute code in (IHOAttribute[])Enum.GetValues(typeof(IHOAttribute)))
							{
								if (String.Equals(code.ToString(), simple.Alias[0], StringComparison.OrdinalIgnoreCase))
								{
									ihoObj.SetAttribute(code, attribAss.Value);
									break;
								}
							}
						}
						catch (Exception ex)
						{
							new ExceptionHandler(ex);
						}
					}
				}

				// AddFeature is called once per feature, after its attributes are set.
				try
				{
					ihoEnc.AddFeature(ihoObj);
				}
				catch (Exception ex)
				{
					new ExceptionHandler(ex);
				}
			}
			return ihoEnc;
		}

		/// <summary>
		/// Matches enum names ignoring case. It returns default(IHOAttribute), the zero value, when
		/// nothing matches, which callers cannot tell apart from a real match on that value.
		/// </summary>
		private IHOAttribute LookupIHOAttribute(string alias)
		{
			foreach (IHOAttribute code in (IHOAttribute[])Enum.GetValues(typeof(IHOAttribute)))
			{
				if (String.Equals(code.ToString(), alias, StringComparison.OrdinalIgnoreCase))
				{
					return code;
				}
			}
			return default(IHOAttribute);

		}

		/// <summary>
		/// Same name matching as LookupIHOAttribute. An unmatched alias gives the zero-value label.
		/// </summary>
		private IHOGeoObjectLabel LookupObjectLabel(string alias)
		{
			foreach (IHOGeoObjectLabel code in (IHOGeoObjectLabel[])Enum.GetValues(typeof(IHOGeoObjectLabel)))
			{
				if (String.Equals(code.ToString(), alias, StringComparison.OrdinalIgnoreCase))
				{
					return code;
				}
			}
			return default(IHOGeoObjectLabel);

		}

		/// <summary>
		/// Each curve of each ring becomes its own edge. Forward comes from the curve's
		/// orientation, not from the ring's, and the ring's usage decides between Exterior and
		/// Interior.
		/// </summary>
		private List<Spatial> GetSpatials(Feature feature, S101SpatialAssoicationSurface spatialAssoication)
		{
			List<Spatial> list = new List<Spatial>();
			// The exterior ring, when present, is converted first, followed by the interior rings.
			List<GM_Ring> rings = new List<GM_Ring>();
			if (spatialAssoication.Surface.Exterior != null)
			{
				rings.Add(spatialAssoication.Surface.Exterior);
			}
			rings.AddRange(spatialAssoication.Surface.Interior);
			foreach (GM_Ring surface in rings)
			{
				foreach (GM_Curve curve in surface.Curves)
				{
					Spatial spatial = this.CreateSpatial(curve);
					bool forward = curve.Orientation == Orientation.Forward;
					bool master = false;
					IHOUsageIndicator usage = surface.UsageIndicator == UsageIndicator.Exterior ? IHOUsageIndicator.Exterior : IHOUsageIndicator.Interior;
					feature.AddSpatialReference(spatial, forward, master, usage);
					list.Add(spatial);
				}
			}
			return list;
		}

		/// <summary>
		/// Every component becomes a non-master edge marked Exterior, directed by the component
		/// curve's own orientation.
		/// </summary>
		private List<Spatial> GetSpatials(Feature feature, S101SpatialAssoicationCompositeCurve spatialAssoication)
		{
			List<Spatial> list = new List<Spatial>();
			foreach (GM_Curve curve in spatialAssoication.CompositeCurve.Curves)
			{
				Spatial spatial = this.CreateSpatial(curve);
				bool forward = curve.Orientation == Orientation.Forward;
				bool master = false;
				feature.AddSpatialReference(spatial, forward, master, IHOUsageIndicator.Exterior);
				list.Add(spatial);
			}
			return list;
		}

		/// <summary>
		/// Unlike the composite case, the direction comes from the association's orientation rather
		/// than from the curve's.
		/// </summary>
		private List<Spatial> GetSpatials(Feature feature, S101SpatialAssociationCurve spatialAssoication)
		{
			List<Spatial> list = new List<Spatial>();
			Spatial spatial = this.CreateSpatial(spatialAssoication.Curve);
			bool forward = spatialAssoication.Orientation == Orientation.Forward;
			bool master = false;
			feature.AddSpatialReference(spatial, forward, master, IHOUsageIndicator.Exterior);
			list.Add(spatial);
			return list;
		}

		/// <summary>
		/// All points share one spatial named after the association. Only X and Y are carried over,
		/// and the reference is marked forward and master.
		/// </summary>
		private List<Spatial> GetSpatials(Feature feature, S101SpatialAssoicationMultiPoint spatialAssoication)
		{
			List<Spatial> list = new List<Spatial>();
			// The spatial is referenced by the feature and returned, so the caller passes it to
			// AddSpatial.
			Spatial spatial = new Spatial(spatialAssoication.Identifier);
			foreach (IGM_Object pt in spatialAssoication.Points.Points)
			{
				GPoint point = GetPoint((GM_Point)pt);
				spatial.CoordinateList2D.Add(point);
			}
			// Point-type spatials are referenced as master, while the curve-based overloads pass
			// false.
			feature.AddSpatialReference(spatial, true, true, IHOUsageIndicator.Exterior);
			list.Add(spatial);
			return list;
		}

		private List<Spatial> GetSpatials(Feature feature, S101SpatialAssoicationPoint spatialAssoication)
		{
			List<Spatial> list = new List<Spatial>();
			Spatial spatial = new Spatial(spatialAssoication.Identifier);

			GPoint point = GetPoint(spatialAssoication.Point);
			spatial.CoordinateList2D.Add(point);

			feature.AddSpatialReference(spatial, true, true, IHOUsageIndicator.Exterior);
			list.Add(spatial);
			return list;
		}


		/// <summary>
		/// Builds an edge from the curve's boundary, then adds nodes from the control points. With
		/// two control points, Begining feeds the start node and End feeds the end node. With one,
		/// the BeginingAndEnd point is copied into both nodes, as for a closed ring. Any other
		/// count leaves the nodes without coordinates. An exception stops filling, and the partly
		/// built edge is still returned.
		/// </summary>
		private Spatial CreateSpatial(GM_Curve curve)
		{
			Edge edge = new Edge(curve.Identifier);
			try
			{
				foreach (GM_Point pt in curve.Boundary)
				{
					GPoint point = GetPoint(pt);
					edge.CoordinateList2D.Add(point);
				}
				edge.StartNode = new ConnectedNode(curve.Identifier);
				edge.EndNode = new ConnectedNode(curve.Identifier);

				if (curve.Curve_Segment.ControlPoints.Count == 2)
				{
					GM_Point pt = curve.Curve_Segment.ControlPoints[TopologyIndicator.Begining];
					edge.StartNode.CoordinateList2D.Add(GetPoint(pt));
					GM_Point pt2 = curve.Curve_Segment.ControlPoints[TopologyIndicator.End];
					edge.EndNode.CoordinateList2D.Add(GetPoint(pt2));
				}
				else if (curve.Curve_Segment.ControlPoints.Count == 1)
				{
					GM_Point pt = curve.Curve_Segment.ControlPoints[TopologyIndicator.BeginingAndEnd];
					edge.StartNode.CoordinateList2D.Add(GetPoint(pt));
					edge.EndNode.CoordinateList2D.Add(GetPoint(pt));
				}
			}
			catch
			{

			}
			return edge;
		}
		/// <summary>
		/// Drops any Z value and keeps X and Y unchanged.
		/// </summary>
		private static GPoint GetPoint(GM_Point pt)
		{
			return new GPoint(pt.X, pt.Y);
		}

		#endregion
	}
}
