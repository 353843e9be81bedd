/*
 * Turns route-check results into alerts on a route monitoring device and builds the alert texts.
 * The constructor registers ProcessResults and GetAlarmText as the device's callbacks, so the
 * device drives both. For every dataset and each feature flagged in it, S-57 cells are classified
 * by the device and S-101 datasets by the local GetAlertType. Either way an alarm, warning or
 * caution is raised, and its key is struck from a snapshot of the current alarms. Alarms still
 * left in that snapshot were not raised in this pass and are reset at the end.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.IHO;
using Drasavo.Data.Query;
using Drasavo.Data.ValueConverters;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Exec;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100;
using Quamero.Data.S101;
using Quamero.Media;
using GeometricPrimitive = Quamero.Data.S101.GeometricPrimitive;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Quamero.SkiaUI.Utils
{
    public class CellValidation
    {
        private RouteMonitoringDevice routeMonitoringDevice;

        public CellValidation(RouteMonitoringDevice routeMonitoringDevice)
        {
            this.routeMonitoringDevice = routeMonitoringDevice;

            // The callbacks are assigned, not added, so a second CellValidation built on the same
            // device replaces this one's handlers.
            this.routeMonitoringDevice.OnProcessResults = ProcessResults;
            this.routeMonitoringDevice.OnGetAlarmText = GetAlarmText;
        }

        public RouteMonitoringDevice RouteMonitoringDevice => this.routeMonitoringDevice;

        /// <summary>
        /// Always returns true; the real work is the alerts set and reset on the device. resultsSet
        /// maps each dataset to its flagged features, and each feature to the point pairs passed in
        /// for it.
        /// </summary>
        public bool ProcessResults(ConcurrentDictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> resultsSet)
        {
            // A copy, so removing keys here leaves the device's own dictionary untouched. The copy
            // then serves as the list of alarms not raised again in this pass.
            var oldAlarms = new Dictionary<string, Alert>(RouteMonitoringDevice.AlarmDictionary);

            var count = 0;

            foreach (var kkv in resultsSet)
            {
                foreach (var kv in kkv.Value)
                {
                    // The cell name plus the feature's string form, so the same feature found in
                    // two cells yields two different keys.
                    var key = $"{kkv.Key.CellName}-{kv.Key}";
                    if (kkv.Key is IS57ENC cell)
                    {

                        // Only S-57 cells reach this branch, and for them the device decides the
                        // alert type; the cast gives null when the key is not a Feature.
                        var result = RouteMonitoringDevice.GetAlertType(kv.Key as Feature);
                        var r = ValueConverter.EnumToDisplayNameConverter(result, typeof(string));
                        var text = string.Empty;

                        var safetyContour = RouteMonitoringDevice.Options.SAFETY_CONTOUR;

                        // The text lists the feature and its depth detail; the display name of the
                        // alert type is put in front of it on the next step.
                        text = this.GetAlarmText(cell, kv.Key as Feature, kv.Value, safetyContour);

                        text = r + " " + text;
                        IAlert alert;
                        switch (result)
                        {
                            // Every under-keel hit uses the fixed key SafetyContour and a fixed
                            // text, so several such features collapse into one alarm.
                            case AlertType.UnderKeel: 
                                alert = RouteMonitoringDevice.SetAlarm(AlertType.UnderKeel, "SafetyContour", "Crossing Safety Contour", true);
                                break;
                            case AlertType.SpecialCondition: // Crossing Area For Which Special Condition Exisit Alert
                                                                   //b)	The visual and arual CAUTION or WARNING alarms should not be more severe in the future.
                                                                   // WARNING->CAUTION

                                if (RouteMonitoringDevice.AreaForWhichSpecialConditionExisitIsWarnning)
                                {
                                    // The device flag chooses the severity: a warning when it is
                                    // set, a caution otherwise, both with the same key and text.
                                    alert = RouteMonitoringDevice.SetWarning(result, key, text);
                                }
                                else
                                {
                                    alert = RouteMonitoringDevice.SetCaution(result, key, text);
                                }
                                break;
                            // Any other type is raised as a caution of type
                            // CrossingNavigationHazard, whatever type the device returned.
                            default:
                                alert = RouteMonitoringDevice.SetCaution(AlertType.CrossingNavigationHazard, key, text);
                                break;
                        }

                        // Attaches the feature together with its point pairs to the alert.
                        alert.Data = kv;
                        alert.IsCategoryA = true;

                        count++;
                        // Striking the returned alert's key keeps that alarm out of the reset pass
                        // below; for under-keel alerts this is whatever key the device gives the
                        // SafetyContour alarm.
                        oldAlarms.Remove(alert.Key);
                    }

                    else if (kkv.Key is Quamero.Data.S100.S100_DatasetDiscovery s100 && s100.ProductTypeString == "S-101") 
                    {
                        // Only S-101 products reach here, and of their features only S101Feature
                        // instances. Other product types and feature kinds raise nothing, so any
                        // old alarm for them is reset.
                        if (kv.Key is S101Feature f101)
                        {
                            // S-101 features are classified locally, by geometry and catalogue
                            // code, not by the device.
                            var result = this.GetAlertType(kv.Key as S101Feature);
                            var r = String.Empty;

                            if (ValueConverter.OnEnumToDisplayNameConverter != null)
                            {
                                r = ValueConverter.EnumToDisplayNameConverter(result, typeof(string));
                            }

                            // S101FeatureDrawingInstructions.Alert.Description
                            var text = f101.FeatureDrawingInstruction?.Alert.Description;
                            // The text is the description from the feature's drawing-instruction
                            // alert. It is null when the feature has no drawing instruction, and
                            // unlike the S-57 branch it gets no type prefix.
                            IAlert alert;
                            switch (result)
                            {
                                case AlertType.UnderKeel:
                                    // Here the under-keel alarm carries the feature's own
                                    // description instead of the fixed S-57 text.
                                    alert = RouteMonitoringDevice.SetAlarm(AlertType.UnderKeel, "SafetyContour", text, true);
                                    break;
                                case AlertType.SpecialCondition: // Crossing Area For Which Special Condition Exisit Alert
                                                                       //b)	The visual and arual CAUTION or WARNING alarms should not be more severe in the future.
                                                                       // WARNING->CAUTION
                                    if (RouteMonitoringDevice.AreaForWhichSpecialConditionExisitIsWarnning)
                                    {
                                        alert = RouteMonitoringDevice.SetWarning(result, key, text);
                                    }
                                    else
                                    {
                                        alert = RouteMonitoringDevice.SetCaution(result, key, text);
                                    }
                                    break;
                                default:
                                    alert = RouteMonitoringDevice.SetCaution(AlertType.CrossingNavigationHazard, key, text);
                                    break;
                            }

                            alert.Data = kv;
                            alert.IsCategoryA = true;

                            count++;
                            oldAlarms.Remove(alert.Key);
                        }

                    }



                }
            }

            // Remove outdated alarms
            foreach (var alert in oldAlarms.Values)
            {
                // Each alarm that was not raised in this pass is reset by its type and object id.
                RouteMonitoringDevice.ResetAlert(alert.Type, alert.ObjectID);
            }

            return true;
        }

        /// <summary>
        /// Builds one line per distinct text, each ending with a newline, and returns an empty
        /// string for an empty points set. The line depends only on f, cell and safetyContour, not
        /// on the pair, so the duplicate check leaves a single line.
        /// </summary>
        private string GetAlarmText(IS57ENC cell, Feature f, IEnumerable<PointPair> points, double safetyContour)
        {
            var builder = new StringBuilder();
            var tempList = new List<String>();


            var aType = RouteMonitoringDevice.GetAlertType(f);

            foreach (var pair in points)
            {
                // this is the pair which has an intersection with the other pair from the polygon.
                var feature = !pair.IsIntersection ? pair.Other.Value : pair.This;

                var alarmText = string.Empty;
                // Without a registered converter the line starts with the alert type name; with
                // one, it starts with the display name of the feature's object class.
                if (ValueConverter.OnEnumToDisplayNameConverter == null)
                {
                    alarmText = aType.ToString();
                }
                else
                {
                    alarmText += ValueConverter.EnumToDisplayNameConverter(f.GeoObjectLabel, typeof(string));
                }

                alarmText += $" with objectID ={f.ObjectIdentifier} : ";

                switch (f.GeoObjectLabel)
                {
                    case GeoObjectLabel.DEPARE:
                        // depth starts as safetyContour, so that value stands if the lookup leaves
                        // it unchanged. Example: safetyContour 10 and DRVAL1 12 give " at 12m
                        // (nearest contour depth)", while DRVAL1 10.005 differs by less than 0.01
                        // and gets no suffix.
                        double depth = safetyContour;
                        f.GetDoubleAttribute(IHOAttribute.DRVAL1, ref depth);

                        alarmText += " at " + depth.ToString() + "m";
                        if (Math.Abs(depth - safetyContour) > 0.01)
                        {
                            alarmText += " (nearest contour depth)";
                        }
                        alarmText += $": found in cell { cell.CellName}.";
                        break;
                    case GeoObjectLabel.UWTROC:
                    case GeoObjectLabel.WRECKS:
                        // Starts at 0, so a rock or wreck without VALSOU is reported with a
                        // minimum depth of 0m.
                        double minimumDepth = 0;
                        f.GetDoubleAttribute(IHOAttribute.VALSOU, ref minimumDepth);
                        alarmText += $" with minimum depth of {minimumDepth}m under keel";
                        alarmText += $": found in cell { cell.CellName}.";
                        break;

                    // Every other object class gets only the cell name.
                    default:
                        //SOUNDG
                        alarmText += $" found in cell { cell.CellName}.";
                        break;

                }

                // A list keeps the lines in first-seen order, and each text goes into the builder
                // at most once.
                if (!tempList.Contains(alarmText))
                {
                    tempList.Add(alarmText);
                    builder.AppendLine(alarmText);
                }
            }

            return builder.ToString();
        }
        /// <summary>
        /// Classifies an S-101 feature by its geometry. Surfaces in DangerFeatures, curves in
        /// DangerLines and points in DangerPoints are UnderKeel, and a surface passing the
        /// special-condition test is SpecialCondition. Everything else, including other geometries,
        /// is CrossingNavigationHazard. For surfaces the danger list is checked first, so a listed
        /// surface never becomes SpecialCondition.
        /// </summary>
        private AlertType GetAlertType(S101Feature f)
        {
            var result = AlertType.CrossingNavigationHazard;
            switch (f.GeometricPrimitive)
            {
                case GeometricPrimitive.Surface:
                    // Custom test
                    if (CellValidator.DangerFeatures.Contains(f.FeatureCatalogueCode))
                    {
                        result = AlertType.UnderKeel;
                    }
                    else if (CellValidator.AreaForWhichSpecialConditionExistIsWarning(f))
                    {
                        result = AlertType.SpecialCondition;
                    }
                    else
                    {
                        result = AlertType.CrossingNavigationHazard;
                    }
                    break;
                case GeometricPrimitive.Curve:
                    // If Safety
                    if (CellValidator.DangerLines.Contains(f.FeatureCatalogueCode))
                    {
                        result = AlertType.UnderKeel;
                    }
                    break;
                case GeometricPrimitive.Point:
                    if (CellValidator.DangerPoints.Contains(f.FeatureCatalogueCode))
                    {
                        result = AlertType.UnderKeel;
                    }
                    break;
                default:
                    result = AlertType.CrossingNavigationHazard;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Builds the S-101 text: the drawing-instruction description, catalogue code and id, then
        /// the depth detail. A minimum depth takes precedence over a depth contour. For example,
        /// with safetyContour 10 and a contour of 20 the detail is " at  20m  (nearest contour
        /// depth) " followed by " : found in cell" and the name. When neither depth is found, only
        /// the cell part is added.
        /// </summary>
        private string GetAlarmText(IDataSetDiscovery cell, S101Feature f, IEnumerable<PointPair> points, double safetyContour)
        {
            var aType = this.GetAlertType(f);


            var text=f.FeatureDrawingInstruction?.Alert.Description;

            var textA = text;

            StringBuilder builder = new StringBuilder();
            var tempList = new List<String>();

            foreach (var pair in points)
            {
                // this is the pair which has an intersection with the other pair from the polygon.
                var feature = !pair.IsIntersection ? pair.Other.Value : pair.This;

                var alarmText = string.Empty;

                alarmText = alarmText + textA +" " + f.FeatureCatalogueCode + " objectID =" + f.ID + " ";
                var tempText = string.Empty;

                // Sucess tells whether the lookup found a value, and Value is read only when it
                // did.
                var minDepth = S101FeatureCodeLookups.MinimumDepth(f);
                if (minDepth.Sucess)
                {
                    tempText = $" with minimum depth of {minDepth.Value}m under keel";
                    tempText = $"{tempText} : found in cell {cell.CellName}";
                }
                else if (S101FeatureCodeLookups.DepthContour(f).Sucess)
                {
                    var depth= S101FeatureCodeLookups.DepthContour(f).Value;

                    tempText = $" at  {depth}m ";
                    if (Math.Abs(depth - safetyContour) > 0.01)
                    {
                        tempText += " (nearest contour depth) ";
                    }
                    tempText = $"{tempText} : found in cell {cell.CellName}";
                }

                else 
                {
                    tempText = $"{tempText} : found in cell {cell.CellName}";

                }

                alarmText = alarmText + tempText;

                // As in the S-57 overload, the line does not vary with the pair, so the check
                // keeps one line.
                if (!tempList.Contains(alarmText))
                {
                    tempList.Add(alarmText);
                    builder.AppendLine(alarmText);
                }
            }

            return builder.ToString();
        }
    }

}
