/*
 * Declares delegate signatures that match LuaCallBack's public geometry factories, so each one can
 * be passed around and invoked as a callback. Every factory returns an untyped object, which is
 * the Lua-side value it built.
 */
using Quamero.Data.S100;
using System.Collections.Generic;

namespace Quamero.Lua
{
    public delegate object CreateArcByCenterPoint(object centerPoint, float radius, float startAngle, float angularDistance);
    public delegate object CreateCircleByCenterPoint(object centerPoint, float radius, float startAngle, float angularDistance);
    public delegate object CreateCompositeCurve(object curveAssociations);
    public delegate object CreateCurve(object startPoint, object endPoint, object segments);
    public delegate object CreateCurveSegment(object controlPoints, string interpolation);
    public delegate object CreateLuaArray(List<object> items);
    public delegate object CreateLuaArrayString(List<string> items);
    public delegate object CreateMultiPoint(object points);
    public delegate object CreatePoint(IGM_Object point);
    /// <summary>
    /// The scale bounds default to null, as they do on LuaCallBack.CreateSpatialAssociation, so a
    /// bound method can be invoked with only the first three arguments.
    /// </summary>
    public delegate object CreateSpatialAssociation(string spatialType, string spatialID, string orientation, int? scaleMinimum = null, int? scaleMaximum = null);
    public delegate object CreateSurface(object exteriorRing, object interiorRings);

    public delegate void RefreshCells();
}
