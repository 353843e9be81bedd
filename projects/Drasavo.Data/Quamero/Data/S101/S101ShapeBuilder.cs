/*
 * Turns an S101 feature's spatial associations into a Shape. It checks each association's concrete
 * type and passes its geometry to the matching S100ShapeBuilder call. GetShape(feature) walks the
 * associations in list order, and each match replaces the previous result, so the last recognized
 * association decides the returned shape. Each private overload unwraps one association kind:
 * surface, composite curve, curve, multipoint or point. The feature argument is passed to them but
 * never read.
 */
using Drasavo.IO.SHP;
using Quamero.Data.IHO;

namespace Quamero.Data.S101
{
    public static class S101ShapeBuilder
    {
        /// <summary>
        /// Returns null when the feature has no associations or when none is one of the five
        /// handled types; for example, the list [point, surface] yields the surface's shape.
        /// </summary>
        public static Shape GetShape(S101Feature feature)
        {
            Shape shape = null;

            for (int i = 0; i < feature.SpatialAssoications.Count; i++)
            {
                var sa = feature.SpatialAssoications[i];

                if (sa is S101SpatialAssoicationSurface)
                {
                    shape = GetShape(feature, sa as S101SpatialAssoicationSurface);
                }
                else if (sa is S101SpatialAssoicationCompositeCurve)
                {
                    shape = GetShape(feature, sa as S101SpatialAssoicationCompositeCurve);
                }
                else if (sa is S101SpatialAssociationCurve)
                {
                    shape = GetShape(feature, sa as S101SpatialAssociationCurve);
                }
                else if (sa is S101SpatialAssoicationMultiPoint)
                {
                    shape = GetShape(feature, sa as S101SpatialAssoicationMultiPoint);
                }
                else if (sa is S101SpatialAssoicationPoint)
                {
                    shape = GetShape(feature, sa as S101SpatialAssoicationPoint);
                }
            }

            return shape;
        }

        static Shape GetShape(S101Feature feature, S101SpatialAssoicationSurface spatialAssociation)
        {
            return S100.S100ShapeBuilder.GetShape(spatialAssociation.Surface);
        }

        static Shape GetShape(S101Feature feature, S101SpatialAssoicationCompositeCurve spatialAssociation)
        {
            return S100.S100ShapeBuilder.GetShape(spatialAssociation.CompositeCurve, false);
        }

        static Shape GetShape(S101Feature feature, S101SpatialAssociationCurve spatialAssociation)
        {
            // The cast to S100.IGM_Object fixes at compile time which S100ShapeBuilder.GetShape
            // overload receives the curve.
            return S100.S100ShapeBuilder.GetShape((S100.IGM_Object)spatialAssociation.Curve, false);
        }

        static Shape GetShape(S101Feature feature, S101SpatialAssoicationMultiPoint spatialAssociation)
        {
            return S100.S100ShapeBuilder.GetShape(spatialAssociation.Points);
        }

        static Shape GetShape(S101Feature feature, S101SpatialAssoicationPoint spatialAssociation)
        {
            return S100.S100ShapeBuilder.GetShapePoint(spatialAssociation.Point);
        }
    }
}
