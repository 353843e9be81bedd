/*
 * Answers read-only queries against an S-101 ENC data model (features, information types and
 * spatial records) and writes portrayal results back into it. Each query reads the shared S101ENC
 * model and hands its result to a caller-supplied delegate, which turns plain .NET lists and
 * values into host objects such as Lua arrays, points, curves and surfaces. Those delegates must
 * therefore be assigned before the matching query is called. Most methods swallow exceptions and
 * return null, an empty string or zero instead of throwing. PortrayalEmit is the one method that
 * changes the model: it stores drawing instructions on a feature and records which features depend
 * on each observed parameter.
 */
using Quamero.Data.S100;
using Quamero.Data.S101;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Drasavo.Data.Utils;

namespace Quamero.Lua
{
    /// <summary>
    /// 提供与S101电子航海图 (ENC) 数据模型交互的辅助方法。
    /// </summary>
    public class S101ENCHelper
    {
        /// <summary>
        /// Converts a list of strings (IDs or attribute values) into the host array object returned
        /// to the caller; every string-list query in this class goes through it.
        /// </summary>
        public CreateLuaArrayString OnGetLuaArray;
        /// <summary>
        /// Substituted for any attribute whose value is null or empty, so each matching attribute
        /// still takes a slot in the returned array.
        /// </summary>
        string unKnownAttributeValue = string.Empty;

        /// <summary>
        /// 构造函数，初始化 S101ENC数据模型。
        /// </summary>
        /// <param name="enc">S101ENC数据模型实例。</param>
        public S101ENCHelper(S101ENCDataModel enc, string unKnownStr)
        {
            this.unKnownAttributeValue = unKnownStr;
            this.S101ENC = enc;
        }

        /// <summary>
        /// When true, GetSpatial logs each spatial ID it is asked for.
        /// </summary>
        public bool Debug { get; set; } = false;

        /// <summary>
        /// 获取或设置与当前上下文关联的S101ENC数据模型。
        /// </summary>
        public S101ENCDataModel S101ENC { get; set; }

        /// <summary>
        /// 获取或设置用于创建Lua数组的委托方法(CreateLuaArray)。
        /// </summary>
        public CreateLuaArray OnCreateLuaArray { get; set; }

        /// <summary>
        /// 获取或设置用于创建空间关联对象的委托方法(CreateSpatialAssociation)。
        /// </summary>
        public CreateSpatialAssociation OnCreateSpatialAssociation { get; set; }

        /// <summary>
        /// 获取或设置用于创建点对象的委托方法(CreatePoint)。
        /// </summary>
        public CreatePoint OnCreatePoint { get; set; }

        /// <summary>
        /// 获取或设置用于创建多点对象的委托方法(CreateMultiPoint)。
        /// </summary>
        public CreateMultiPoint OnCreateMultiPoint { get; set; }

        /// <summary>
        /// 获取或设置用于创建曲线段对象的委托方法(CreateCurveSegment)。
        /// </summary>
        public CreateCurveSegment OnCreateCurveSegment { get; set; }

        /// <summary>
        /// 获取或设置用于创建曲线对象(CreateCurve)。
        /// </summary>
        public CreateCurve OnCreateCurve { get; set; }
        /// <summary>
        /// 获取或设置用于创建复合曲线对象的委托方法(CreateCompositeCurve)。
        /// </summary>
        public CreateCompositeCurve OnCreateCompositeCurve { get; set; }


        /// <summary>
        /// 获取或设置用于创建表面对象的委托方法(CreateSurface)。
        /// </summary>
        public CreateSurface OnCreateSurface { get; set; }


        /// <summary>
        /// 用于创建几何圆弧对象的委托方法
        /// </summary>
        public CreateArcByCenterPoint OnCreateArcByCenterPoint { get; set; }

        /// <summary>
        /// 用于创建圆形几何对象的委托方法。
        /// </summary>
        public CreateCircleByCenterPoint OnCreateCircleByCenterPoint { get; set; }

        /// <summary>
        /// 获取S101ENC数据模型中所有要素的ID列表。
        /// </summary>
        /// <returns>要素ID列表。</returns>
        public object GetFeatureIDs()
        {
            // IDs come from each feature's FeatureID rather than the dictionary key, in the
            // dictionary's enumeration order.
            var ids = S101ENC.Features.Values.Select(f => f.FeatureID).ToList();
            return OnGetLuaArray(ids);
        }

        /// <summary>
        /// 根据要素ID获取要素的编目代码。
        /// </summary>
        /// <param name="featureID">要素ID。</param>
        /// <returns>要素的编目代码，如果发生异常则返回空字符串。</returns>
        public string FeatureGetCode(string featureID)
        {
            // An ID that is not found returns an empty string, just as a failure does, so callers
            // cannot tell the two apart.
            try
            {
                if (S101ENC.Features.TryGetValue(featureID, out S101Feature fc))
                {
                    return fc.FeatureCatalogueCode;
                }
                else
                    return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取S101ENC数据模型中所有Record-2对象的索引列表。
        /// </summary>
        /// <returns>Record-2对象索引列表。</returns>
        public object GetInformationTypeIDs()
        {
            var ids = S101ENC.Informations.Values.Select(f => f.InformationID).ToList();
            return OnGetLuaArray(ids);
        }

        /// <summary>
        /// 根据索引获取Record-2对象的代码。
        /// </summary>
        /// <param name="informationID">Record-2对象索引。</param>
        /// <returns>对象的代码，如果发生异常则返回空字符串。</returns>
        public object InformationTypeGetCode(string informationID)
        {
            // A null or empty ID returns an empty string before any lookup is made.
            if (String.IsNullOrEmpty(informationID))
                return string.Empty;
            try
            {
                // Information types are checked first; if none matches, the same ID is tried as a
                // feature, and that feature type's code is returned. A feature with no type info
                // returns an empty string.
                if (S101ENC.Informations.TryGetValue(informationID, out S101Information s101Information))
                {
                    return s101Information.InformationTypeInfo.Code;
                }
                else if (S101ENC.Features.TryGetValue(informationID, out S101Feature s101Feature))
                {
                    if (s101Feature.FeatureTypeInfo != null)
                        return s101Feature.FeatureTypeInfo.Code;
                    else
                        return string.Empty;
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the values of every attribute coded attributeCode, either at the feature's top
        /// level (empty path) or beneath each flattened attribute whose path equals path. For
        /// example, two top-level attributes coded X with values "3" and "" give ["3",
        /// unKnownAttributeValue].
        /// </summary>
        public object FeatureGetSimpleAttribute(string featureID, string path, string attributeCode)
        {
            object array = null;
            List<string> luaArray = new List<string>();
            try
            {
                luaArray = new List<string>();
                // An unknown featureID throws here; the empty catch below then leaves array null,
                // so the caller gets null rather than an empty array.
                S101Feature feature = S101ENC.Features[featureID];
                if (string.IsNullOrEmpty(path))
                {
                    var simpleAttribute = feature.Attributes.Where(a => a.FeatureCatalogueCode == attributeCode);
                    if (simpleAttribute.Count() != 0)
                    {
                        foreach (var attribute in simpleAttribute)
                        {
                            if (!string.IsNullOrEmpty(attribute.Value))
                            {
                                luaArray.Add(attribute.Value);
                            }
                            else
                            {
                                luaArray.Add(unKnownAttributeValue);
                            }
                        }
                    }
                }
                else
                {
                    // Every flattened attribute with a matching path adds its matching
                    // sub-attributes, so several matches accumulate into one array.
                    foreach (var attribute1 in feature.AttributesFlattened)
                    {
                        if (attribute1.GetPath() == path)
                        {
                            var subAttributes = attribute1.SubAttributes.Where(a => a.FeatureCatalogueCode == attributeCode);
                            if (subAttributes != null)
                            {
                                foreach (var subAttribute in subAttributes)
                                {
                                    if (!string.IsNullOrEmpty(subAttribute.Value))
                                    {
                                        luaArray.Add(subAttribute.Value);
                                    }
                                    else
                                    {
                                        luaArray.Add(unKnownAttributeValue);
                                    }
                                }
                            }
                        }
                    }
                }
                // The conversion happens inside the try, so if it throws, the result is null as
                // well.
                array = OnGetLuaArray(luaArray);
            }
            catch
            {

            }
            return array;
        }


        /// <summary>
        /// 获取要素指定路径上，某个复合属性的个数
        /// </summary>
        public object FeatureGetComplexAttributeCount(string featureID, string path, string attributeCode)
        {

            try
            {
                // An unknown featureID is caught below and reported as a count of 0.
                var feature = S101ENC.Features[featureID];
                if (string.IsNullOrEmpty(path))
                {
                    // With no path, only the feature's top-level complex attributes are counted.
                    // The int is returned boxed as object.
                    return feature.ComplexAttributes.Where(a => a.FeatureCatalogueCode == attributeCode).ToList().Count;
                }
                else
                {
                    var count = 0;
                    foreach (var attribute in feature.AttributesFlattened)
                    {
                        if (attribute.GetPath() == path)
                        {
                            // Each matching path replaces count instead of adding to it, so the
                            // count comes from the last flattened attribute whose path equals
                            // path.
                            count = attribute.SubAttributes.Where(a => a.FeatureCatalogueCode == attributeCode).Count();
                        }
                    }
                    return count;
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Builds one host spatial-association object per spatial association of the feature and
        /// returns them as a Lua array. If anything throws, including an unknown featureID, it
        /// returns null.
        /// </summary>
        public object FeatureGetSpatialAssociations(string featureID)
        {
            object array = null;
            object spatialAssociation = null;
            List<object> spatialAssociationArray = new List<object>();
            try
            {
                foreach (var item in S101ENC.Features[featureID].SpatialAssoications)
                {
                    var spatialType = item.SpatialType.ToString();
                    // Associations with no orientation (Orientation.NULL) are reported as Forward.
                    // For example, NULL becomes "Forward", while "Reverse" passes through
                    // unchanged.
                    var s = item.Orientation == Orientation.NULL ? Orientation.Forward.ToString() : item.Orientation.ToString();
                    // The scale bounds are passed as int casts. Null results from the delegate are
                    // left out of the array.
                    spatialAssociation = OnCreateSpatialAssociation(spatialType, item.SpatiaID, s, (int)item.ScaleMinimum, (int)item.ScaleMaximum);
                    if (spatialAssociation != null)
                    {
                        spatialAssociationArray.Add(spatialAssociation);
                    }
                }
                array = OnCreateLuaArray(spatialAssociationArray);
            }
            catch { }
            return array;
        }

        /// <summary>
        /// 索隆要素对象关联的要素对象
        /// </summary>
        public object FeatureGetAssociatedFeatureIDs(string featureID, string associationCode, string roleCode)
        {
            List<string> array = new List<string>();
            try
            {
                // An unknown featureID is caught, and an empty array is still returned through
                // OnGetLuaArray.
                foreach (var item in S101ENC.Features[featureID].AssociatedFeatures)
                {
                    // A feature is included only when both its association code and its role
                    // code match, and each associated feature is added at most once.
                    if (item.FCFeatureAssociation.Code == associationCode && item.Role.Code == roleCode)
                    {
                        array.Add(item.FeatureID);
                    }
                }
            }
            catch { }
            return OnGetLuaArray(array);
        }

        /// <summary>
        /// 索隆要素对象关联的Record2对象
        /// </summary>
        public object FeatureGetAssociatedInformationIDs(string featureID, string associationCode, string roleCode)
        {
            List<string> ids = new List<string>();
            try
            {
                // string.Equals compares ordinally and treats two nulls as equal. An unknown
                // featureID leaves ids empty rather than failing the call.
                var infoes = S101ENC.Features[featureID].AssociatedInformation.Where(i => string.Equals(i.FCInformationAssociation.Code, associationCode) && string.Equals(i.Role.Code, roleCode)).ToList();
                foreach (var info in infoes)
                {
                    ids.Add(info.ObjectID);
                }
            }
            catch { }
            return OnGetLuaArray(ids);
        }

        /// <summary>
        /// The information types an information type is associated with, by association and role
        /// code, as FeatureGetAssociatedInformationIDs does for a feature.
        /// </summary>
        public object InformationGetAssociatedInformationIDs(string informationID, string associationCode, string roleCode)
        {
            List<string> ids = new List<string>();
            try
            {
                // Same filter as the feature version, applied to an information type's own
                // associations; an unknown ID gives an empty array.
                var infoes = S101ENC.Informations[informationID].AssociatedInformation.Where(i => string.Equals(i.FCInformationAssociation.Code, associationCode) && string.Equals(i.Role.Code, roleCode)).ToList();
                foreach (var info in infoes)
                {
                    ids.Add(info.ObjectID);
                }
            }
            catch { }
            return OnGetLuaArray(ids);
        }

        public object GetSpatialIDs()
        {
            List<string> spatialIDs = new List<string>();
            // Returns the keys of the Spatials dictionary, in its enumeration order, as the
            // spatial IDs.
            foreach (var spatialID in S101ENC.Spatials.Keys)
            {
                spatialIDs.Add(spatialID);
            }
            return OnGetLuaArray(spatialIDs);
        }

        /// <summary>
        /// Converts one spatial record into a host geometry object, chosen by its runtime type: a
        /// point, a multipoint of points, a curve (built by GetCurve), a composite curve of curve
        /// associations, or a surface of exterior and interior associations. Any failure returns
        /// null.
        /// </summary>
        public object GetSpatial(string spatialID)
        {
            object array = null;
            object spatial = null;
            object association = null;
            if (Debug)
                DrasavoLogger.LogInformation("Call HostGetSpatial for " + spatialID);
            try
            {
                // An unknown spatialID throws here and is caught below, so the method returns
                // null.
                IGM_Object geo = S101ENC.Spatials[spatialID];
                if (geo is GM_Point)
                {
                    GM_Point p = geo as GM_Point;
                    spatial = OnCreatePoint(p);
                }
                // This is a separate if rather than part of the else-if chain, so a GM_Point that
                // matches none of the later branches keeps the point built above.
                if (geo is GM_Point3)
                {
                    GM_Point3 p = geo as GM_Point3;
                    spatial = OnCreatePoint(p);
                }
                else if (geo is GM_MultiPoint)
                {
                    GM_MultiPoint m = geo as GM_MultiPoint;
                    // Each point goes through OnCreatePoint, is gathered into one Lua array, and
                    // is then wrapped by OnCreateMultiPoint.
                    List<object> ps = new List<object>();
                    foreach (var item in m.Points)
                    {
                        ps.Add(OnCreatePoint(item));
                    }
                    array = OnCreateLuaArray(ps);
                    spatial = OnCreateMultiPoint(array);
                }
                else if (geo is GM_Curve)
                {
                    GM_Curve c = geo as GM_Curve;
                    spatial = GetCurve(c);
                }
                else if (geo is GM_CompositeCurve)
                {
                    GM_CompositeCurve cc = geo as GM_CompositeCurve;
                    if (geo != null)
                    {
                        List<object> cs = new List<object>();
                        var asso = String.Empty;
                        // The composite is represented by references to its member curves, not by
                        // their geometry. Each member becomes a Curve association carrying its
                        // identifier and orientation, with no scale bounds.
                        foreach (GM_Curve c in cc.Curves)
                        {
                            association = null;
                            asso = RecordName.Curve.ToString();
                            association = OnCreateSpatialAssociation(asso, ((GM_Object)c).Identifier.ToString(), c.Orientation.ToString(), null, null);
                            cs.Add(association);
                        }
                        array = OnCreateLuaArray(cs);
                        spatial = OnCreateCompositeCurve(array);
                    }
                }
                else if (geo is GM_Surface)
                {
                    GM_Surface s = geo as GM_Surface;
                    //外环
                    var exter = s.Exterior;
                    // The exterior ring is passed as a single association whose type string is the
                    // Surface record name, using the exterior's own identifier and orientation.
                    String asso = RecordName.Surface.ToString();
                    var Exterior = OnCreateSpatialAssociation(asso, ((GM_Object)exter).Identifier.ToString(), exter.Orientation.ToString(), null, null);
                    //内环
                    List<object> cs = new List<object>();
                    var interior = s.Interior;
                    foreach (var inter in interior)
                    {
                        // Each interior ring is expected to be a GM_CompositeCurve. Any other type
                        // gives null here, the .Curves access throws, and the catch returns null
                        // for the whole surface.
                        var temp = (inter as GM_CompositeCurve).Curves;
                        asso = RecordName.Curve.ToString();
                        foreach (var tempCurve in temp)
                        {
                            // Each interior edge keeps the orientation of its own curve. All edges
                            // of all inner rings go into one flat array.
                            association = OnCreateSpatialAssociation(asso, ((GM_Object)tempCurve).Identifier.ToString(), tempCurve.Orientation.ToString(), null, null);
                            cs.Add(association);
                        }
                    }

                    {
                        // Even a surface with no interior rings gets an empty Lua array, so
                        // OnCreateSurface always receives an array as its second argument.
                        var lua_interior = OnCreateLuaArray(cs);
                        spatial = OnCreateSurface(Exterior, lua_interior);
                    }
                }
            }
            catch { }

            return spatial;
        }


        /// <summary>
        /// 获取具体的曲线几何对象
        /// </summary>
        private object GetCurve(GM_Curve curve)
        {
            var spatial = null as object;
            List<object> spatials = new List<object>();
            foreach (var p in curve.Boundary)
            {
                var point = OnCreatePoint(p);
                spatials.Add(point);
            }

            var start_end = OnCreateLuaArray(spatials);
            // The segment is built before the point count is checked, so the delegate is called
            // even when no curve is produced.
            var curveSegment = OnCreateCurveSegment(start_end, curve.Interpolation.ToString());

            // Two control points give separate start and end points, read under the Begining and
            // End keys.
            if (curve.Curve_Segment.ControlPoints.Count == 2)
            {
                var startPoint = curve.Curve_Segment.ControlPoints[TopologyIndicator.Begining];
                var startP = OnCreatePoint(startPoint);

                var endPoint = curve.Curve_Segment.ControlPoints[TopologyIndicator.End];
                var endP = OnCreatePoint(endPoint);

                spatial = OnCreateCurve(startP, endP, curveSegment);
            }
            else if (curve.Curve_Segment.ControlPoints.Count == 1)
            {
                // A single control point, stored under BeginingAndEnd, is used as both start and
                // end, which makes the curve closed.
                var onePoint = curve.Curve_Segment.ControlPoints[TopologyIndicator.BeginingAndEnd];
                var oneP = OnCreatePoint(onePoint);
                spatial = OnCreateCurve(oneP, oneP, curveSegment);
            }

            // With neither one nor two control points, null is returned.
            return spatial;
        }

        public object SpatialGetAssociatedInformationIDs(string spatialID, string associationCode, string roleCode)
        {
            List<string> infoes = new List<string>();
            // SpatialAttributeAssociations maps a spatial ID to its attribute-to-information
            // associations. A missing ID, or an entry whose value is null, yields an empty array;
            // this method has no try block.
            if (this.S101ENC.SpatialAttributeAssociations.TryGetValue(spatialID, out Dictionary<S101AttributeAssociation, S101InformationAssociation> info) && info != null)
            {
                // An entry is returned when both its association code and its role code match,
                // and the associated information ID is returned once per match.
                var infoObjects = info.Where(aa => aa.Value.FCInformationAssociation.Code == associationCode && aa.Value.Role.Code == roleCode).ToList();
                foreach (var infoObject in infoObjects)
                {
                    var io = infoObject.Value;
                    infoes.Add(io.ObjectID);
                }
            }
            return OnGetLuaArray(infoes);
        }

        public object SpatialGetAssociatedFeatureIDs(string spatialID)
        {
            List<string> fs = new List<string>();
            // The model works out which features refer to this spatial record. An unknown
            // spatialID throws to the caller, since there is no catch here.
            foreach (S101Feature f in S101ENC.GetS101Features(S101ENC.Spatials[spatialID]))
            {
                // This returns each feature's ID property, whereas GetFeatureIDs returns
                // FeatureID.
                fs.Add(f.ID);
            }

            return OnGetLuaArray(fs);
        }

        public object InformationTypeGetSimpleAttribute(string informationTypeID, string path, string attributeCode)
        {
            // This lookup is outside any try block, so an unknown informationTypeID throws to the
            // caller.
            var info = S101ENC.Informations[informationTypeID];
            List<string> luaArray = new List<string>();
            if (string.IsNullOrEmpty(path))
            {
                try
                {
                    IEnumerable<S101Attribute> simpleAttribute = info.Attributes.Where(a => a.FeatureCatalogueCode == attributeCode);
                    foreach (var attribute in simpleAttribute)
                    {
                        // Empty values are replaced with unKnownAttributeValue, as in
                        // FeatureGetSimpleAttribute.
                        var value = string.IsNullOrEmpty(attribute.Value) ? unKnownAttributeValue : attribute.Value;
                        luaArray.Add(value);
                    }
                }
                catch
                {
                }
            }
            else
            {
                // The path branch has no try block, so exceptions raised while matching
                // sub-attributes reach the caller.
                foreach (var attribute1 in info.AttributesFlattened)
                {
                    if (attribute1.GetPath() == path)
                    {
                        var subAttributes = attribute1.SubAttributes.Where(a => a.FeatureCatalogueCode == attributeCode);
                        foreach (var subAttribute in subAttributes)
                        {
                            var value = string.IsNullOrEmpty(subAttribute.Value) ? unKnownAttributeValue : subAttribute.Value;
                            luaArray.Add(value);
                        }
                    }
                }
            }

            return OnGetLuaArray(luaArray);
        }

        /// <summary>
        /// Counts complex attributes the same way as FeatureGetComplexAttributeCount, but with no
        /// exception handling: an unknown ID throws instead of returning 0.
        /// </summary>
        public object InformationTypeGetComplexAttributeCount(string informationTypeID, string path, string attributeCode)
        {
            var info = S101ENC.Informations[informationTypeID];
            if (string.IsNullOrEmpty(path))
            {
                return info.ComplexAttributes.Where(a => a.FeatureCatalogueCode == attributeCode).ToList().Count;
            }
            else
            {
                var count = 0;
                foreach (var attribute in info.AttributesFlattened)
                {
                    if (attribute.GetPath() == path)
                    {
                        // When several flattened attributes share the path, the last one's count
                        // is the result.
                        count = attribute.SubAttributes.Where(a => a.FeatureCatalogueCode == attributeCode).Count();
                    }
                }
                return count;
            }

        }

        public object SpatialRelate(string spatialID1, string spatialID2, string intersectionPatternMatrix)
        {
            return null;
        }

        public bool PortrayalEmit(string featureID, string drawingInstructions, string observedParameters)
        {
            try
            {
                List<string> instructions = new List<string>();
                var feature = S101ENC.Features[featureID];

                // The instruction string is split on ';' and replaces the feature's whole list.
                // Empty pieces are kept, so "a;b;" stores ["a", "b", ""].
                var splitInstructions = drawingInstructions.Split(";".ToCharArray());
                feature.DrawingInstructions = splitInstructions.ToList();
                // Each non-blank observed parameter maps to the set of feature IDs that used it.
                // Because a HashSet is used, "depth;;depth" records this feature once under
                // "depth".
                var ops = observedParameters.Split(";".ToCharArray());
                foreach (var op in ops)
                {
                    if (!string.IsNullOrWhiteSpace(op))
                    {
                        // Sets are created lazily, on the first feature that reports a parameter.
                        if (!S101ENC.ObservedParameters.ContainsKey(op))
                        {
                            S101ENC.ObservedParameters[op] = new HashSet<string>();
                        }
                        S101ENC.ObservedParameters[op].Add(featureID);
                    }
                }
            }
            catch { }
            // The result is true even when the feature was not found or splitting failed, because
            // the catch above swallows any such error.
            return true;
        }
    }
}
