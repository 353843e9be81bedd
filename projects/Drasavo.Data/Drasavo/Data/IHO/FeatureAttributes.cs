/*
 * Maps a chart feature label to the ordered list of attribute keys that label may carry.
 * RetrieveAttributesForFeatureType creates an empty list and switches on the label. Most cases
 * append their keys inline, while the beacon, buoy, light, signal station, tide prediction and
 * traffic separation labels hand the list by ref to a helper that varies a few keys by label.
 * Every case, inline or through a helper, finishes with AddCommonAttributeKeys, whose two flags
 * decide whether the picture key and the text pair join the shared information, recording and
 * source keys. The class has no fields, so the helpers share only the list handed to them, and
 * calls do not depend on one another or on their order.
 */
using System.Collections.Generic;
using Quamero.Data.IHO;

namespace Drasavo.Data.IHO
{
    /// <summary>
    /// Static lookup from a chart feature label to the attribute keys that feature may carry. Each
    /// list is built fresh on every call, so callers may change the result without affecting later
    /// lookups.
    /// </summary>
    public static class FeatureAttributes
    {
        /// <summary>
        /// Returns the keys for objLabel in a fixed order: the feature-specific keys first, then
        /// the shared block from AddCommonAttributeKeys. The switch has no default branch, so a
        /// label that no case names gets an empty list rather than an exception. Callers must treat
        /// an empty result as "unknown feature" and not as "no attributes".
        /// </summary>
        public static List<IHOAttribute> RetrieveAttributesForFeatureType(GeoObjectLabel objLabel)
        {
            // The list starts empty and belongs to this call alone. The chosen case appends to it
            // in place, and the same object is returned, so its Count equals the number of Add
            // calls made on that path. For example, an AdministrationArea call makes 4 direct Adds
            // and 9 more inside the common block, leaving Count at 13. No key is removed or
            // reordered after it is added, so the order of appends is the final order.
            List<IHOAttribute> attributeKeys = new List<IHOAttribute>();

            // Every case ends with exactly one append of the common block, either directly or
            // through a helper. UnsurveyedArea is the only case that adds nothing before it. A new
            // case must keep that rule, or its list will lack information and source keys.
            switch (objLabel)
            {
                case GeoObjectLabel.AdministrationArea:
                    // jurisdiction is added by this case and no other. That makes it the one key
                    // separating this list from other lists with nationality and names, such as
                    // ContinentalShelfArea, which has nationality, provinceCode and objectName but
                    // no jurisdiction.
                    attributeKeys.Add(IHOAttribute.jurisdiction);
                    attributeKeys.Add(IHOAttribute.nationality);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    // The two flags choose the optional parts of the common block: picture first,
                    // then text. (true, true) adds all 9 shared keys, so this case returns 4 + 9 =
                    // 13 keys.
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    // C# forbids control from running off the end of a case that has statements
                    // into the next label, so every such case needs its break. Only stacked labels
                    // with nothing between them, as in the beacon group below, can share one body.
                    break;
                // Six own keys plus the full 9-key block give 15. Of the two conspicuousness keys,
                // only visuallyConspicuous is added here. Coastline and Built_UpArea add
                // radarConspicuous as well.
                case GeoObjectLabel.AirportAirfield:
                    attributeKeys.Add(IHOAttribute.categoryOfAirportAirfield);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                case GeoObjectLabel.AnchorBerth:
                    attributeKeys.Add(IHOAttribute.categoryOfAnchorage);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.radius);
                    attributeKeys.Add(IHOAttribute.status);
                    // With (false, true) the common block adds 8 keys (no
                    // pictorialRepresentation), so this case returns 9 + 8 = 17 keys.
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // The same length as AnchorBerth, 9 + 8 = 17 keys, with the same keys in the same
                // order except the eighth: restriction here, where AnchorBerth has radius.
                // MilitaryPracticeArea and RestrictedArea build this shape again, each with its
                // own category key in front.
                case GeoObjectLabel.AnchorageArea:
                    attributeKeys.Add(IHOAttribute.categoryOfAnchorage);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // All five beacon labels share one list, built in AddBeaconAttributeKeys, which
                // adds the category key only for the labels that have one.
                case GeoObjectLabel.BeaconCardinal:
                case GeoObjectLabel.BeaconIsolatedDanger:
                case GeoObjectLabel.BeaconLateral:
                case GeoObjectLabel.BeaconSafeWater:
                case GeoObjectLabel.BeaconSpecialPurpose:
                    // The label is passed on because the helper compares it with particular beacon
                    // labels to choose the category key. The helper also appends the common block,
                    // so this case has no AddCommonAttributeKeys call of its own.
                    AddBeaconAttributeKeys(ref attributeKeys, objLabel);
                    break;
                // 11 own keys plus 8 shared give 19. Berth carries the sounding pair
                // (qualityOfSoundingMeasurement, soundingAccuracy) with only the minimum of the
                // depth range. depthRangeMaximumValue is not added here.
                case GeoObjectLabel.Berth:
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 18 own keys plus the full 9 give 27. The three vertical clearance keys come in
                // the order closed, plain, open. No other case adds verticalClearanceClosed or
                // verticalClearanceOpen.
                case GeoObjectLabel.Bridge:
                    attributeKeys.Add(IHOAttribute.categoryOfBridge);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.horizontalAccuracy);
                    attributeKeys.Add(IHOAttribute.horizontalClearance);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalClearanceClosed);
                    attributeKeys.Add(IHOAttribute.verticalClearance);
                    attributeKeys.Add(IHOAttribute.verticalClearanceOpen);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // Landmark builds the same list except for its first key: buildingShape here,
                // categoryOfLandmark there. Both have 16 own keys and use the full block, so both
                // return 25. Each case has its own code, so a change to one list does not reach
                // the other.
                case GeoObjectLabel.BuildingSingle:
                    attributeKeys.Add(IHOAttribute.buildingShape);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.elevation);
                    attributeKeys.Add(IHOAttribute.function);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // 9 own keys plus 9 shared give 18. This list has no date keys, and height is its
                // only dimension key.
                case GeoObjectLabel.Built_UpArea:
                    attributeKeys.Add(IHOAttribute.categoryOfBuiltUpArea);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // All six buoy labels share one list, built in AddBuoyAttributeKeys, which adds
                // category and product keys only for particular labels.
                case GeoObjectLabel.BuoyCardinal:
                case GeoObjectLabel.BuoyInstallation:
                case GeoObjectLabel.BuoyIsolatedDanger:
                case GeoObjectLabel.BuoyLateral:
                case GeoObjectLabel.BuoySafeWater:
                case GeoObjectLabel.BuoySpecialPurpose:
                    // As with beacons, the helper appends the common block itself. Results are 24
                    // keys for BuoyIsolatedDanger and BuoySafeWater, 25 for the labels that gain a
                    // category key, and 26 for BuoyInstallation, which also gains product.
                    AddBuoyAttributeKeys(ref attributeKeys, objLabel);
                    break;
                // 7 own keys plus 8 give 15. CableArea has restriction, which neither
                // CableOverhead nor SubmarineCable adds, and none of their height or depth keys.
                case GeoObjectLabel.CableArea:
                    attributeKeys.Add(IHOAttribute.categoryOfCable);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 14 own keys plus 8 give 22. iceFactor and verticalClearanceSafe are added here
                // and nowhere else in this class. verticalClearanceSafe follows verticalClearance,
                // so the two clearance values sit together.
                case GeoObjectLabel.CableOverhead:
                    attributeKeys.Add(IHOAttribute.categoryOfCable);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.iceFactor);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalClearance);
                    attributeKeys.Add(IHOAttribute.verticalClearanceSafe);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // Unlike the overhead cable, this list carries buriedDepth and a depth range in
                // place of clearance and conspicuousness keys.
                case GeoObjectLabel.SubmarineCable:
                    attributeKeys.Add(IHOAttribute.buriedDepth);
                    attributeKeys.Add(IHOAttribute.categoryOfCable);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    // Both ends of the depth range are added, minimum first, then maximum. That
                    // gives 11 own keys and 19 in all with the common block.
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.depthRangeMaximumValue);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 10 own keys plus 8 give 18. Canal has horizontalWidth but not horizontalLength,
                // whereas DryDock and LockBasin add both.
                case GeoObjectLabel.Canal:
                    attributeKeys.Add(IHOAttribute.categoryOfCanal);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.horizontalAccuracy);
                    attributeKeys.Add(IHOAttribute.horizontalClearance);
                    attributeKeys.Add(IHOAttribute.horizontalWidth);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 5 own keys plus 8 give 13: condition, the date pair and the two name keys.
                // Unlike Canal, this list has no status key.
                case GeoObjectLabel.CanalBank:
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // CoastguardStation adds exactly these 7 own keys in the same order, so both
                // labels return the same 15-key list. They are separate cases, so either can be
                // changed without touching the other.
                case GeoObjectLabel.CargoTransshipmentArea:
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 6 own keys plus 8 give 14. waterLevelEffect is the last own key here, and it is
                // also the last own key in every other case that adds it, such as Gridiron,
                // SeabedArea and Wreck.
                case GeoObjectLabel.Causeway:
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.waterLevelEffect);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.CautionArea:
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    // CautionArea has only period keys of its own. The result is 4 + 8 = 12 keys.
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 4 own keys plus 8 give 12: the category, the name keys and status. This list
                // holds no date keys of either kind.
                case GeoObjectLabel.Checkpoint:
                    attributeKeys.Add(IHOAttribute.categoryOfCheckpoint);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.CoastguardStation:
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 9 own keys plus the full block give 18, the same total as Built_UpArea. Both add
                // radarConspicuous, visuallyConspicuous, verticalAccuracy and verticalDatum.
                // Coastline has colour and elevation where Built_UpArea has condition and height.
                case GeoObjectLabel.Coastline:
                    attributeKeys.Add(IHOAttribute.categoryOfCoastline);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.elevation);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // 4 own keys plus 8 give 12. This list carries nationality and the date pair but
                // neither provinceCode nor objectName.
                case GeoObjectLabel.ContiguousZone:
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.nationality);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 3 own keys plus 8 give 11. Unlike ContiguousZone, it has the name keys but no
                // date or status keys.
                case GeoObjectLabel.ContinentalShelfArea:
                    attributeKeys.Add(IHOAttribute.nationality);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 8 own keys plus the full 9 give 17. elevation, verticalAccuracy and
                // verticalDatum are its only measurement keys.
                case GeoObjectLabel.ControlPoint:
                    attributeKeys.Add(IHOAttribute.categoryOfControlPoint);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.elevation);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // 18 own keys plus the full block give 27. liftingCapacity is shared with Crane
                // and FloatingDock. product is added too, between objectName and status.
                case GeoObjectLabel.Conveyor:
                    attributeKeys.Add(IHOAttribute.categoryOfConveyor);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.liftingCapacity);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.product);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalClearance);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // 17 own keys plus 9 give 26. Crane and AnchorBerth are the only cases with
                // radius. Crane also adds orientation, placed just before radius.
                case GeoObjectLabel.Crane:
                    attributeKeys.Add(IHOAttribute.categoryOfCrane);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.liftingCapacity);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.radius);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalClearance);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                case GeoObjectLabel.Current:
                    // TidalStreamFloodEbb adds these same eight keys in this order after its
                    // categoryOfTidalStream key. It calls the common block with the text keys,
                    // though, so its list is 17 keys long against 14 here.
                    attributeKeys.Add(IHOAttribute.currentVelocity);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    // (false, false) leaves out both the picture key and the two text keys, so the
                    // common block adds only 6 keys. Current returns 8 + 6 = 14 keys. Only this
                    // case and MagneticVariation drop the text keys.
                    AddCommonAttributeKeys(ref attributeKeys, false, false);
                    break;
                // Both zone labels return the same list: nationality plus the 8-key common block,
                // 9 keys in all.
                case GeoObjectLabel.CustomZone:
                case GeoObjectLabel.ExclusiveEconomicZone:
                    // StraightTerritorialSeaBaseline, in its own case, adds the same single key
                    // with the same flags, so it returns an equal 9-key list.
                    attributeKeys.Add(IHOAttribute.nationality);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 15 own keys plus 8 give 23. Dam carries colour, colourPattern and both
                // conspicuousness keys like the structure cases, but it calls the common block
                // without the picture key, whereas BuildingSingle and Pylon include it.
                case GeoObjectLabel.Dam:
                    attributeKeys.Add(IHOAttribute.categoryOfDam);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 17 own keys plus 8 give 25. The category key is categoryOfSpecialPurposeMark,
                // the same key the beacon and buoy helpers add for their special purpose labels.
                // topmarkShape is shared only with Topmark.
                case GeoObjectLabel.Daymark:
                    attributeKeys.Add(IHOAttribute.categoryOfSpecialPurposeMark);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.elevation);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.topmarkShape);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 14 own keys plus 8 give 22. RecommendedRouteCentreline and RecommendedTrack add
                // these same keys in the same order, with periodicDateEnd and periodicDateStart
                // inserted after orientation, for 24 in all.
                case GeoObjectLabel.DeepwaterRouteCentreline:
                    attributeKeys.Add(IHOAttribute.categoryOfRecommendedTrack);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.depthRangeMaximumValue);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.techniqueOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.trafficFlow);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // Also 14 + 8 = 22, but this list drops categoryOfRecommendedTrack and adds
                // restriction between qualityOfSoundingMeasurement and soundingAccuracy. Its keys
                // therefore do not line up position by position with the centreline list.
                case GeoObjectLabel.DeepwaterRoutePart:
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.depthRangeMaximumValue);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.techniqueOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.trafficFlow);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 5 own keys plus 8 give 13. Both ends of the depth range are present, and there
                // are no name keys.
                case GeoObjectLabel.DepthArea:
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.depthRangeMaximumValue);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 2 own keys plus 8 give 10. valueOfDepthContour is added by this case alone.
                case GeoObjectLabel.DepthContour:
                    attributeKeys.Add(IHOAttribute.valueOfDepthContour);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 5 own keys plus 8 give 13, the same count as CanalBank. The category key stands
                // where CanalBank has condition.
                case GeoObjectLabel.DistanceMark:
                    attributeKeys.Add(IHOAttribute.categoryOfDistanceMark);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 9 own keys plus 8 give 17. The horizontal keys here are accuracy and clearance
                // only; length and width are not added.
                case GeoObjectLabel.DockArea:
                    attributeKeys.Add(IHOAttribute.categoryOfDock);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.horizontalAccuracy);
                    attributeKeys.Add(IHOAttribute.horizontalClearance);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 9 own keys plus 8 give 17. This list pairs the full depth range with restriction
                // and all three sounding keys: quality, accuracy and technique.
                case GeoObjectLabel.DredgedArea:
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.depthRangeMaximumValue);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.techniqueOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 12 own keys plus 8 give 20. Only the minimum depth is added, alongside all four
                // horizontal keys: accuracy, clearance, length and width.
                case GeoObjectLabel.DryDock:
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.horizontalAccuracy);
                    attributeKeys.Add(IHOAttribute.horizontalClearance);
                    attributeKeys.Add(IHOAttribute.horizontalLength);
                    attributeKeys.Add(IHOAttribute.horizontalWidth);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 5 own keys plus 8 give 13. restriction and status follow the name keys in that
                // order, as in CableArea.
                case GeoObjectLabel.DumpingGround:
                    attributeKeys.Add(IHOAttribute.categoryOfDumpingGround);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 9 own keys plus 8 give 17. This list has no name keys, and it adds
                // radarConspicuous without visuallyConspicuous.
                case GeoObjectLabel.Dyke:
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 12 own keys plus 8 give 20. Fairway carries trafficFlow and orientation but,
                // like Berth, only the minimum of the depth range.
                case GeoObjectLabel.Fairway:
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.trafficFlow);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 15 own keys plus 8 give 23, the same total as Dam. Both lists end their own keys
                // with verticalAccuracy, verticalDatum and verticalLength.
                case GeoObjectLabel.FenceLine:
                    attributeKeys.Add(IHOAttribute.categoryOfFenceLine);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.elevation);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 8 own keys plus 8 give 16. RescueStation builds the same shape with its own
                // category key in front, also 16 keys.
                case GeoObjectLabel.Ferry_Route:
                    attributeKeys.Add(IHOAttribute.categoryOfFerry);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 4 own keys plus 8 give 12: nationality, the two name keys and status.
                case GeoObjectLabel.FisheryZone:
                    attributeKeys.Add(IHOAttribute.nationality);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 8 own keys plus 8 give 16. It has the periodic dates but not dateEnd or
                // dateStart, and verticalAccuracy and verticalLength with no verticalDatum.
                case GeoObjectLabel.FishingFacility:
                    attributeKeys.Add(IHOAttribute.categoryOfFishingFacility);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 5 own keys plus 8 give 13. This is FishingFacility's list without its category
                // key and its two vertical keys.
                case GeoObjectLabel.FishingGround:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 18 own keys plus 8 give 26. It adds liftingCapacity and the minimum depth, and
                // horizontalLength without horizontalWidth, whereas DryDock adds both.
                case GeoObjectLabel.FloatingDock:
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.horizontalAccuracy);
                    attributeKeys.Add(IHOAttribute.horizontalClearance);
                    attributeKeys.Add(IHOAttribute.horizontalLength);
                    attributeKeys.Add(IHOAttribute.liftingCapacity);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 12 own keys plus 8 give 20. The first key is CATFOG, used as it stands.
                // signalGeneration is added by no other case, and the signal keys follow the name
                // keys in the order frequency, generation, group, period, sequence.
                case GeoObjectLabel.FogSignal:
                    attributeKeys.Add(IHOAttribute.CATFOG);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.signalFrequency);
                    attributeKeys.Add(IHOAttribute.signalGeneration);
                    attributeKeys.Add(IHOAttribute.signalGroup);
                    attributeKeys.Add(IHOAttribute.signalPeriod);
                    attributeKeys.Add(IHOAttribute.signalSequence);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.valueOfMaximumRange);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 11 own keys plus 8 give 19. This list has no colour and no date keys.
                case GeoObjectLabel.FortifiedStructure:
                    attributeKeys.Add(IHOAttribute.categoryOfFortifiedStructure);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // These three labels share one list. Give one of them its own case before changing
                // this list for it alone.
                case GeoObjectLabel.FreePortArea:
                case GeoObjectLabel.HarbourAreaAdministrative:
                case GeoObjectLabel.River:
                    // 3 own keys plus 8 give 11. LogPond adds the same three keys in its own case
                    // with the same flags, so it returns an equal list.
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 14 own keys plus 8 give 22. Gate mixes the sounding pair and the minimum depth
                // with verticalClearance and the horizontal accuracy and clearance keys.
                case GeoObjectLabel.Gate:
                    attributeKeys.Add(IHOAttribute.categoryOfGate);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.horizontalAccuracy);
                    attributeKeys.Add(IHOAttribute.horizontalClearance);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalClearance);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 10 own keys plus 8 give 18. This list has no date keys and no category key.
                case GeoObjectLabel.Gridiron:
                    attributeKeys.Add(IHOAttribute.horizontalAccuracy);
                    attributeKeys.Add(IHOAttribute.horizontalLength);
                    attributeKeys.Add(IHOAttribute.horizontalWidth);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    attributeKeys.Add(IHOAttribute.waterLevelEffect);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 10 own keys plus 8 give 18. Both date pairs are present, and
                // natureOfConstruction sits between the plain dates and the name keys.
                case GeoObjectLabel.HarbourFacility:
                    attributeKeys.Add(IHOAttribute.categoryOfHarbourFacility);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 13 own keys plus the full block give 22. Hulk has no date or status keys. Its
                // only vertical keys are verticalAccuracy and verticalLength.
                case GeoObjectLabel.Hulk:
                    attributeKeys.Add(IHOAttribute.categoryOfHulk);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.horizontalAccuracy);
                    attributeKeys.Add(IHOAttribute.horizontalLength);
                    attributeKeys.Add(IHOAttribute.horizontalWidth);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // 12 own keys plus 8 give 20. Only the periodic dates are added, not dateEnd or
                // dateStart.
                case GeoObjectLabel.IceArea:
                    attributeKeys.Add(IHOAttribute.categoryOfIce);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.elevation);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 6 own keys plus 8 give 14. SeaplaneLandingArea adds the same six keys in the
                // same order, so the two labels return equal lists.
                case GeoObjectLabel.IncinerationArea:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // This case does not call AddTrafficSeperationKeys. Still, its five own keys
                // (category, date pair, restriction, status) and the 8-key block match what that
                // helper builds for TrafficSeparationSchemeCrossing, so both labels give the same
                // 13 keys.
                case GeoObjectLabel.InshoreTrafficZone:
                    attributeKeys.Add(IHOAttribute.categoryOfTrafficSeparationScheme);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 5 own keys plus 8 give 13. LandElevation adds the same keys with
                // visuallyConspicuous in front, 14 in all.
                case GeoObjectLabel.Lake:
                    attributeKeys.Add(IHOAttribute.elevation);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // The smallest named lists: name keys plus the common block, 2 + 8 = 10 keys.
                case GeoObjectLabel.LakeShore:
                case GeoObjectLabel.RiverBank:
                case GeoObjectLabel.Spring:
                case GeoObjectLabel.Tideway:
                    // SandWaves and TerritorialSeaArea also reach 10 keys, with different own
                    // keys. The nationality-only lists, such as CustomZone, return 9.
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 4 own keys plus 8 give 12: condition, the name keys and status.
                case GeoObjectLabel.LandArea:
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.LandElevation:
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.elevation);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 6 own keys plus 8 give 14. SeabedArea adds the same keys in the same order,
                // except that colour takes the place of categoryOfLandRegion.
                case GeoObjectLabel.LandRegion:
                    attributeKeys.Add(IHOAttribute.categoryOfLandRegion);
                    attributeKeys.Add(IHOAttribute.natureOfSurfaceQualifyingTerms);
                    attributeKeys.Add(IHOAttribute.natureOfSurface);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.waterLevelEffect);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.Landmark:
                    attributeKeys.Add(IHOAttribute.categoryOfLandmark);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.elevation);
                    // function appears only here and in BuildingSingle. In both lists it sits
                    // between elevation and height.
                    attributeKeys.Add(IHOAttribute.function);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // Light takes a different branch in AddLightsAttributeKeys from LightFloat and
                // LightVessel. Only the last two get the picture key.
                case GeoObjectLabel.Light:
                case GeoObjectLabel.LightFloat:
                case GeoObjectLabel.LightVessel:
                    // The label is passed so the helper can choose between its two lists. Light
                    // gets 24 own keys plus 8 shared, 32 in all, and LightFloat or LightVessel
                    // gets 17 plus 9, 26 in all.
                    AddLightsAttributeKeys(ref attributeKeys, objLabel);
                    break;
                // 3 own keys plus 8 give 11. valueOfLocalMagneticAnomaly is added only here, after
                // the name keys.
                case GeoObjectLabel.LocalMagneticAnomaly:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.valueOfLocalMagneticAnomaly);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 9 own keys plus 8 give 17. This list has all four horizontal keys and no
                // vertical ones.
                case GeoObjectLabel.LockBasin:
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.horizontalAccuracy);
                    attributeKeys.Add(IHOAttribute.horizontalClearance);
                    attributeKeys.Add(IHOAttribute.horizontalLength);
                    attributeKeys.Add(IHOAttribute.horizontalWidth);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.LogPond:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.MagneticVariation:
                    // This list has no name keys. Besides the date pair it carries the reference
                    // year, the annual change and the variation value, in that order.
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.referenceYearForMagneticVariation);
                    attributeKeys.Add(IHOAttribute.valueOfAnnualChangeInMagneticVariation);
                    attributeKeys.Add(IHOAttribute.valueOfMagneticVariation);
                    // Like Current, this case omits the text keys, giving 5 + 6 = 11 keys.
                    AddCommonAttributeKeys(ref attributeKeys, false, false);
                    break;
                // 17 own keys plus 8 give 25. It carries valueOfSounding and expositionOfSounding
                // with the sounding quality and accuracy keys, but not
                // techniqueOfSoundingMeasurement.
                case GeoObjectLabel.MarineFarmCulture:
                    attributeKeys.Add(IHOAttribute.categoryOfMarineFarm);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.expositionOfSounding);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.valueOfSounding);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    attributeKeys.Add(IHOAttribute.waterLevelEffect);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.MilitaryPracticeArea:
                    attributeKeys.Add(IHOAttribute.categoryOfMilitaryPracticeArea);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 20 own keys plus the full 9 give 29. buoyShape comes first here, the same key
                // the buoy helper puts first. This case carries both date pairs and ends its own
                // keys with waterLevelEffect.
                case GeoObjectLabel.MooringFacility:
                    attributeKeys.Add(IHOAttribute.buoyShape);
                    attributeKeys.Add(IHOAttribute.categoryOfMooringFacility);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    attributeKeys.Add(IHOAttribute.waterLevelEffect);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // 7 own keys plus 8 give 15. It has orientation and both date pairs but no name
                // keys.
                case GeoObjectLabel.NavigationLine:
                    attributeKeys.Add(IHOAttribute.categoryOfNavigationLine);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 19 own keys plus 8 give 27. It shares the sounding and surface keys with
                // UnderwaterRock, and adds product, height, condition and natureOfConstruction,
                // which UnderwaterRock lacks.
                case GeoObjectLabel.Obstruction:
                    attributeKeys.Add(IHOAttribute.categoryOfObstruction);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.expositionOfSounding);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.natureOfSurfaceQualifyingTerms);
                    attributeKeys.Add(IHOAttribute.natureOfSurface);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.product);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.techniqueOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.valueOfSounding);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    attributeKeys.Add(IHOAttribute.waterLevelEffect);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 17 own keys plus the full 9 give 26, the same total as Silo. It has product but
                // no elevation.
                case GeoObjectLabel.OffshorePlatform:
                    attributeKeys.Add(IHOAttribute.categoryOfOffshorePlatform);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.product);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // 14 own keys plus 8 give 22. It uses categoryOfProductionArea, the same category
                // key as ProductionStorageArea, and adds restriction, which the storage area does
                // not.
                case GeoObjectLabel.OffshoreProductionArea:
                    attributeKeys.Add(IHOAttribute.categoryOfProductionArea);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.product);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 7 own keys plus 8 give 15. condition follows the category key and comes before
                // the date pair.
                case GeoObjectLabel.OilBarrier:
                    attributeKeys.Add(IHOAttribute.categoryOfOilBarrier);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 13 own keys plus 8 give 21. It adds visuallyConspicuous without
                // radarConspicuous, and has no status key.
                case GeoObjectLabel.PilePoint:
                    attributeKeys.Add(IHOAttribute.categoryOfPile);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.PilotBoardingPlace:
                    // 11 own keys plus 8 give 19. communicationChannel comes right after the
                    // category key, as it does in RadarStation.
                    attributeKeys.Add(IHOAttribute.categoryOfPilotBoardingPlace);
                    attributeKeys.Add(IHOAttribute.communicationChannel);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    // Only this case adds alternateObjectName. It is placed right before
                    // objectName, so the two name keys stay next to each other.
                    attributeKeys.Add(IHOAttribute.alternateObjectName);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.pilotDistrict);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 9 own keys plus 8 give 17. All three pipeline cases add product directly after
                // objectName.
                case GeoObjectLabel.PipelineArea:
                    attributeKeys.Add(IHOAttribute.categoryOfPipeline);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.product);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 13 own keys plus 8 give 21. Like CableOverhead, it adds both conspicuousness
                // keys and verticalClearance. Unlike CableOverhead, it has product and lacks
                // iceFactor and verticalClearanceSafe.
                case GeoObjectLabel.PipelineOverhead:
                    attributeKeys.Add(IHOAttribute.categoryOfPipeline);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.product);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalClearance);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 14 own keys plus 8 give 22. Compared with SubmarineCable, this list adds
                // product, verticalAccuracy and verticalLength.
                case GeoObjectLabel.PipelineSubmarine:
                    attributeKeys.Add(IHOAttribute.buriedDepth);
                    attributeKeys.Add(IHOAttribute.categoryOfPipeline);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.depthRangeMaximumValue);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.product);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 13 own keys plus 8 give 21. Both date pairs are present, and there are no colour
                // keys.
                case GeoObjectLabel.Pontoon:
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 4 own keys plus 8 give 12. This is InshoreTrafficZone's list without the
                // category key.
                case GeoObjectLabel.PrecautionaryArea:
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 15 own keys plus 8 give 23. It is OffshoreProductionArea's list without
                // restriction, plus elevation and verticalDatum.
                case GeoObjectLabel.ProductionStorageArea:
                    attributeKeys.Add(IHOAttribute.categoryOfProductionArea);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.elevation);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.product);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 16 own keys plus the full block give 25. The own keys end with waterLevelEffect.
                case GeoObjectLabel.Pylon:
                    attributeKeys.Add(IHOAttribute.categoryOfPylon);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    attributeKeys.Add(IHOAttribute.waterLevelEffect);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // 4 own keys plus 8 give 12. orientation sits between objectName and status.
                case GeoObjectLabel.RadarLine:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 6 own keys plus 8 give 14. communicationChannel comes first, ahead of the date
                // pair.
                case GeoObjectLabel.RadarRange:
                    attributeKeys.Add(IHOAttribute.communicationChannel);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 4 own keys plus 8 give 12, with no name or date keys. RetroReflector adds these
                // four keys too, along with the colour keys and marksNavigationalSystem.
                case GeoObjectLabel.RadarReflector:
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 11 own keys plus 8 give 19. valueOfMaximumRange comes right after status, as in
                // FogSignal and RadarTransponderBeacon.
                case GeoObjectLabel.RadarStation:
                    attributeKeys.Add(IHOAttribute.categoryOfRadarStation);
                    attributeKeys.Add(IHOAttribute.communicationChannel);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.valueOfMaximumRange);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 12 own keys plus 8 give 20. The two sector limit keys are added here and in the
                // Light branch of AddLightsAttributeKeys.
                case GeoObjectLabel.RadarTransponderBeacon:
                    attributeKeys.Add(IHOAttribute.categoryOfRadarTransponderBeacon);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.radarWaveLength);
                    attributeKeys.Add(IHOAttribute.sectorLimitOne);
                    attributeKeys.Add(IHOAttribute.sectorLimitTwo);
                    attributeKeys.Add(IHOAttribute.signalGroup);
                    attributeKeys.Add(IHOAttribute.signalSequence);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.valueOfMaximumRange);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 10 own keys plus 8 give 18. trafficFlow is the last own key.
                case GeoObjectLabel.RadioCallingInPoint:
                    attributeKeys.Add(IHOAttribute.communicationChannel);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.trafficFlow);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 13 own keys plus 8 give 21. callSign comes first, ahead of the category key, and
                // estimatedRangeOfTransmission follows the date pair.
                case GeoObjectLabel.RadioStation:
                    attributeKeys.Add(IHOAttribute.callSign);
                    attributeKeys.Add(IHOAttribute.categoryOfRadioStation);
                    attributeKeys.Add(IHOAttribute.communicationChannel);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.estimatedRangeOfTransmission);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.signalFrequency);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 6 own keys plus 8 give 14. height and verticalAccuracy are present, but
                // verticalDatum is not.
                case GeoObjectLabel.Railway:
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.Rapids:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.RecommendedRouteCentreline:
                // These two labels are stacked, so both run the same statements and return equal
                // 24-key lists. To give one of them a different list, it needs its own case.
                case GeoObjectLabel.RecommendedTrack:
                    attributeKeys.Add(IHOAttribute.categoryOfRecommendedTrack);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.depthRangeMaximumValue);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.techniqueOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.trafficFlow);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 4 own keys plus 8 give 12, with orientation but no name keys.
                case GeoObjectLabel.RecommendedTrafficLanePart:
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.RescueStation:
                    attributeKeys.Add(IHOAttribute.categoryOfRescueStation);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.RestrictedArea:
                    attributeKeys.Add(IHOAttribute.categoryOfRestrictedArea);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 7 own keys plus 8 give 15. Topmark adds the same keys with topmarkShape after
                // status and verticalLength at the end, 17 in all.
                case GeoObjectLabel.RetroReflector:
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.marksNavigationalSystem);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 6 own keys plus 8 give 14. natureOfConstruction follows condition, before the
                // name keys.
                case GeoObjectLabel.Road:
                    attributeKeys.Add(IHOAttribute.categoryOfRoad);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 9 own keys plus 8 give 17. Only the periodic dates are added.
                case GeoObjectLabel.Runway:
                    attributeKeys.Add(IHOAttribute.categoryOfRunway);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 2 own keys plus 8 give 10. The vertical keys are this case's only own keys.
                case GeoObjectLabel.SandWaves:
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 3 own keys plus 8 give 11: the category and the two name keys.
                case GeoObjectLabel.SeaArea:
                    attributeKeys.Add(IHOAttribute.categoryOfSeaArea);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.SeaplaneLandingArea:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.restriction);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.SeabedArea:
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.natureOfSurfaceQualifyingTerms);
                    attributeKeys.Add(IHOAttribute.natureOfSurface);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.waterLevelEffect);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 21 own keys plus 8 give 29, the same total as MooringFacility, although this
                // case leaves out the picture key.
                case GeoObjectLabel.ShorelineConstruction:
                    attributeKeys.Add(IHOAttribute.categoryOfShorelineConstruction);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.horizontalAccuracy);
                    attributeKeys.Add(IHOAttribute.horizontalClearance);
                    attributeKeys.Add(IHOAttribute.horizontalLength);
                    attributeKeys.Add(IHOAttribute.horizontalWidth);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    attributeKeys.Add(IHOAttribute.waterLevelEffect);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // Both signal station labels go through one helper, which picks the category key
                // that matches the label.
                case GeoObjectLabel.Signal_Station_Traffic:
                case GeoObjectLabel.Signal_Station_Warning:
                    // The helper appends the 8-key common block itself. Each label gets 1 category
                    // key and 8 shared own keys, so both station lists have 17 keys.
                    AddSignalStationAttributeKeys(ref attributeKeys, objLabel);
                    break;
                // 17 own keys plus 9 give 26. buildingShape comes first, then the category key.
                case GeoObjectLabel.Silo:
                    attributeKeys.Add(IHOAttribute.buildingShape);
                    attributeKeys.Add(IHOAttribute.categoryOfSilo);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.elevation);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.product);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // 12 own keys plus 8 give 20. SlopingGround adds the same keys except elevation,
                // verticalAccuracy and verticalDatum, so it returns 17.
                case GeoObjectLabel.SlopeTopline:
                    attributeKeys.Add(IHOAttribute.categoryOfSlope);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.elevation);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.natureOfSurfaceQualifyingTerms);
                    attributeKeys.Add(IHOAttribute.natureOfSurface);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.SlopingGround:
                    attributeKeys.Add(IHOAttribute.categoryOfSlope);
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.natureOfSurfaceQualifyingTerms);
                    attributeKeys.Add(IHOAttribute.natureOfSurface);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 6 own keys plus the full 9-key block give 15. The list has the periodic dates
                // but not dateEnd or dateStart.
                case GeoObjectLabel.SmallCraftFacility:
                    attributeKeys.Add(IHOAttribute.categoryOfSmallCraftFacility);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
                // 8 own keys plus 8 give 16. It carries all three sounding keys and
                // expositionOfSounding, but not valueOfSounding.
                case GeoObjectLabel.Sounding:
                    attributeKeys.Add(IHOAttribute.expositionOfSounding);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.techniqueOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 5 own keys plus 8 give 13: condition, natureOfConstruction, the name keys and
                // status.
                case GeoObjectLabel.Square:
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.natureOfConstruction);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.StraightTerritorialSeaBaseline:
                    attributeKeys.Add(IHOAttribute.nationality);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 3 own keys plus 8 give 11: the name keys and restriction.
                case GeoObjectLabel.SubmarineTransitLane:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.restriction);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 5 own keys plus 8 give 13, the same count as DepthArea. DepthArea has both
                // depth-range ends and no technique key. This case has only the minimum, plus
                // techniqueOfSoundingMeasurement.
                case GeoObjectLabel.SweptArea:
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.techniqueOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 2 own keys plus 8 give 10: nationality and restriction, with no name keys.
                case GeoObjectLabel.TerritorialSeaArea:
                    attributeKeys.Add(IHOAttribute.nationality);
                    attributeKeys.Add(IHOAttribute.restriction);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.TidalStreamFloodEbb:
                    attributeKeys.Add(IHOAttribute.categoryOfTidalStream);
                    attributeKeys.Add(IHOAttribute.currentVelocity);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.periodicDateEnd);
                    attributeKeys.Add(IHOAttribute.periodicDateStart);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 5 own keys plus 8 give 13. Here tideMethodOfTidalPrediction comes before the
                // harmonic constituents key.
                case GeoObjectLabel.TidalStreamHarmonicPrediction:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.tideMethodOfTidalPrediction);
                    attributeKeys.Add(IHOAttribute.tideValueOfHarmonicConstituents);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // In this list the time and height differences key comes before
                // tideMethodOfTidalPrediction. AddTideAttributeKeys uses the reverse order for
                // TideNonHarmonicPrediction.
                case GeoObjectLabel.TidalStreamNonHarmonicPrediction:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.tideTimeAndHeightDifferences);
                    attributeKeys.Add(IHOAttribute.tideMethodOfTidalPrediction);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 3 own keys plus 8 give 11. tidalStreamPanelValues follows the name keys.
                case GeoObjectLabel.TidalStreamPanelData:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.tidalStreamPanelValues);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 7 own keys plus 8 give 15. timeEnd and timeStart come before tideTimeInterval
                // here, whereas TideTimeSeries adds them after its values key.
                case GeoObjectLabel.TidalStreamTimeSeries:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.timeEnd);
                    attributeKeys.Add(IHOAttribute.timeStart);
                    attributeKeys.Add(IHOAttribute.tideTimeInterval);
                    attributeKeys.Add(IHOAttribute.tidalStreamTimeSeriesValues);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // Both tide prediction labels go through AddTideAttributeKeys. That helper appends
                // the common block with default arguments, which is the same as (false, true).
                case GeoObjectLabel.TideHarmonicPrediction:
                case GeoObjectLabel.TideNonHarmonicPrediction:
                    // Either label gets 6 own keys from the helper plus the 8-key block, 14 in
                    // all.
                    AddTideAttributeKeys(ref attributeKeys, objLabel);
                    break;
                // 9 own keys plus 8 give 17. status is the last own key, after the time pair.
                case GeoObjectLabel.TideTimeSeries:
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.tideAccuracyOfWaterLevel);
                    attributeKeys.Add(IHOAttribute.tideHighAndLowWaterValues);
                    attributeKeys.Add(IHOAttribute.tideTimeInterval);
                    attributeKeys.Add(IHOAttribute.tideTimeSeriesValues);
                    attributeKeys.Add(IHOAttribute.timeEnd);
                    attributeKeys.Add(IHOAttribute.timeStart);
                    attributeKeys.Add(IHOAttribute.status);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.Topmark:
                    attributeKeys.Add(IHOAttribute.colour);
                    attributeKeys.Add(IHOAttribute.colourPattern);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.marksNavigationalSystem);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.topmarkShape);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // All six traffic separation labels share AddTrafficSeperationKeys. Orientation
                // and restriction are added only for some of them.
                case GeoObjectLabel.TrafficSeparationLine:
                case GeoObjectLabel.TrafficSeparationSchemeBoundary:
                case GeoObjectLabel.TrafficSeparationSchemeCrossing:
                case GeoObjectLabel.TrafficSeparationSchemeLane_Part:
                case GeoObjectLabel.TrafficSeparationSchemeRoundabout:
                case GeoObjectLabel.TrafficSeparationZone:
                    // The helper adds the common block itself, so adding another append here would
                    // duplicate the shared keys.
                    AddTrafficSeperationKeys(ref attributeKeys, objLabel);
                    break;
                // 9 own keys plus 8 give 17. buriedDepth is the first key, as in SubmarineCable
                // and PipelineSubmarine.
                case GeoObjectLabel.Tunnel:
                    attributeKeys.Add(IHOAttribute.buriedDepth);
                    attributeKeys.Add(IHOAttribute.condition);
                    attributeKeys.Add(IHOAttribute.horizontalAccuracy);
                    attributeKeys.Add(IHOAttribute.horizontalClearance);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalClearance);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 12 own keys plus 8 give 20. This is DeepwaterRouteCentreline's list without
                // provinceCode and objectName.
                case GeoObjectLabel.TwoWayRoutePart:
                    attributeKeys.Add(IHOAttribute.categoryOfRecommendedTrack);
                    attributeKeys.Add(IHOAttribute.dateEnd);
                    attributeKeys.Add(IHOAttribute.dateStart);
                    attributeKeys.Add(IHOAttribute.depthRangeMinimumValue);
                    attributeKeys.Add(IHOAttribute.depthRangeMaximumValue);
                    attributeKeys.Add(IHOAttribute.orientation);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.techniqueOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.trafficFlow);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 12 own keys plus 8 give 20. The surface keys come right after
                // expositionOfSounding, and waterLevelEffect comes last.
                case GeoObjectLabel.UnderwaterRock:
                    attributeKeys.Add(IHOAttribute.expositionOfSounding);
                    attributeKeys.Add(IHOAttribute.natureOfSurfaceQualifyingTerms);
                    attributeKeys.Add(IHOAttribute.natureOfSurface);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.techniqueOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.valueOfSounding);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.waterLevelEffect);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // The only case with no keys of its own: the result is the 8 shared keys alone.
                case GeoObjectLabel.UnsurveyedArea:
                    // With no own keys, the list is the block itself: information,
                    // heightWidthLength, the two text keys, then the four recording and source
                    // keys.
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 9 own keys plus 8 give 17. There are no date or status keys.
                case GeoObjectLabel.Vegetation:
                    attributeKeys.Add(IHOAttribute.categoryOfVegetation);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.elevation);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 3 own keys plus 8 give 11. WeedAndKelpArea has the same shape with its own
                // category key.
                case GeoObjectLabel.WaterTurbulence:
                    attributeKeys.Add(IHOAttribute.categoryOfWaterTurbulence);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 5 own keys plus 8 give 13. It has verticalLength but no verticalDatum.
                case GeoObjectLabel.Waterfall:
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                case GeoObjectLabel.WeedAndKelpArea:
                    attributeKeys.Add(IHOAttribute.categoryOfWeedKelp);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    AddCommonAttributeKeys(ref attributeKeys, false, true);
                    break;
                // 16 own keys plus the full block give 25. The two conspicuousness keys follow the
                // category key, and the sounding keys and waterLevelEffect come after the name
                // keys.
                case GeoObjectLabel.Wreck:
                    attributeKeys.Add(IHOAttribute.categoryOfWreck);
                    attributeKeys.Add(IHOAttribute.radarConspicuous);
                    attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                    attributeKeys.Add(IHOAttribute.expositionOfSounding);
                    attributeKeys.Add(IHOAttribute.height);
                    attributeKeys.Add(IHOAttribute.provinceCode);
                    attributeKeys.Add(IHOAttribute.objectName);
                    attributeKeys.Add(IHOAttribute.qualityOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.soundingAccuracy);
                    attributeKeys.Add(IHOAttribute.status);
                    attributeKeys.Add(IHOAttribute.techniqueOfSoundingMeasurement);
                    attributeKeys.Add(IHOAttribute.valueOfSounding);
                    attributeKeys.Add(IHOAttribute.verticalAccuracy);
                    attributeKeys.Add(IHOAttribute.verticalDatum);
                    attributeKeys.Add(IHOAttribute.verticalLength);
                    attributeKeys.Add(IHOAttribute.waterLevelEffect);
                    AddCommonAttributeKeys(ref attributeKeys, true, true);
                    break;
            }

            // The list comes back empty for labels that no case handles.
            return attributeKeys;
        }

        /// <summary>
        /// Builds the list for every beacon label. The order is shape, optional category, the fixed
        /// keys, then the full 9-key common block. BeaconIsolatedDanger and BeaconSafeWater get no
        /// category key. That makes their lists one key shorter than the others: 19 + 9 = 28 keys
        /// against 29.
        /// </summary>
        private static void AddBeaconAttributeKeys(ref List<IHOAttribute> attributeKeys, GeoObjectLabel obj)
        {
             // The list arrives by ref from RetrieveAttributesForFeatureType and is only appended
             // to, so the keys land in the caller's list object. Nothing here reads or clears what
             // is already in it.
             attributeKeys.Add(IHOAttribute.beaconShape);
             // Each of these checks is exclusive, so at most one category key is added, and it is
             // always in second position.
             if (obj == GeoObjectLabel.BeaconCardinal) { attributeKeys.Add(IHOAttribute.categoryCardinalMark); }
             if (obj == GeoObjectLabel.BeaconLateral) { attributeKeys.Add(IHOAttribute.categoryLateralMark); }
             if (obj == GeoObjectLabel.BeaconSpecialPurpose) { attributeKeys.Add(IHOAttribute.categoryOfSpecialPurposeMark); }
             // From here on, no add depends on the label. 19 keys follow, so a beacon list holds
             // 20 own keys without a category or 21 with one. The full common block then makes 29
             // or 30.
             attributeKeys.Add(IHOAttribute.colour);
             attributeKeys.Add(IHOAttribute.colourPattern);
             attributeKeys.Add(IHOAttribute.condition);
             attributeKeys.Add(IHOAttribute.radarConspicuous);
             attributeKeys.Add(IHOAttribute.visuallyConspicuous);
             attributeKeys.Add(IHOAttribute.dateEnd);
             attributeKeys.Add(IHOAttribute.dateStart);
            attributeKeys.Add(IHOAttribute.elevation);
            attributeKeys.Add(IHOAttribute.height);
            attributeKeys.Add(IHOAttribute.marksNavigationalSystem);
            attributeKeys.Add(IHOAttribute.natureOfConstruction);
            attributeKeys.Add(IHOAttribute.provinceCode);
            attributeKeys.Add(IHOAttribute.objectName);
            attributeKeys.Add(IHOAttribute.periodicDateEnd);
            attributeKeys.Add(IHOAttribute.periodicDateStart);
            attributeKeys.Add(IHOAttribute.status);
            attributeKeys.Add(IHOAttribute.verticalAccuracy);
            attributeKeys.Add(IHOAttribute.verticalDatum);
            attributeKeys.Add(IHOAttribute.verticalLength);
            // Beacons always get the picture key as well as the text keys.
            AddCommonAttributeKeys(ref attributeKeys, true, true);
        }

        /// <summary>
        /// Builds the list for every buoy label. BuoyInstallation gains two keys (its category and
        /// product), so it has 2 keys more than BuoyIsolatedDanger or BuoySafeWater, which get
        /// neither.
        /// </summary>
        private static void AddBuoyAttributeKeys(ref List<IHOAttribute> attributeKeys, GeoObjectLabel obj)
        {
            // Unlike the beacon list, this one has no condition, visuallyConspicuous, elevation,
            // height or verticalDatum keys. Every buoy label starts with buoyShape.
            attributeKeys.Add(IHOAttribute.buoyShape);
            if (obj == GeoObjectLabel.BuoyCardinal) { attributeKeys.Add(IHOAttribute.categoryCardinalMark); }
            // A label can match at most one of these four checks, so at most one category key is
            // added, right after buoyShape. BuoyIsolatedDanger and BuoySafeWater match none.
            if (obj == GeoObjectLabel.BuoyInstallation) { attributeKeys.Add(IHOAttribute.categoryOfInstallationBuoy); }
            if (obj == GeoObjectLabel.BuoyLateral) { attributeKeys.Add(IHOAttribute.categoryLateralMark); }
            if (obj == GeoObjectLabel.BuoySpecialPurpose) { attributeKeys.Add(IHOAttribute.categoryOfSpecialPurposeMark); }
            // The next 14 adds, from colour to verticalLength, run for every buoy label. The
            // product check below is the only other label test.
            attributeKeys.Add(IHOAttribute.colour);
            attributeKeys.Add(IHOAttribute.colourPattern);
            attributeKeys.Add(IHOAttribute.radarConspicuous);
            attributeKeys.Add(IHOAttribute.dateEnd);
            attributeKeys.Add(IHOAttribute.dateStart);
            attributeKeys.Add(IHOAttribute.marksNavigationalSystem);
            attributeKeys.Add(IHOAttribute.natureOfConstruction);
            attributeKeys.Add(IHOAttribute.provinceCode);
            attributeKeys.Add(IHOAttribute.objectName);
            attributeKeys.Add(IHOAttribute.periodicDateEnd);
            attributeKeys.Add(IHOAttribute.periodicDateStart);
            // Product is inserted between the periodic dates and status, only for installation
            // buoys, so that the key order stays aligned with the other buoy lists.
            if (obj == GeoObjectLabel.BuoyInstallation) { attributeKeys.Add(IHOAttribute.product); }
            attributeKeys.Add(IHOAttribute.status);
            attributeKeys.Add(IHOAttribute.verticalAccuracy);
            attributeKeys.Add(IHOAttribute.verticalLength);
            // Worked through for BuoyCardinal: 1 shape + 1 category + 14 fixed = 16 own keys
            // before this call, and 25 after it. BuoyInstallation reaches 17 own keys and 26 in
            // all.
            AddCommonAttributeKeys(ref attributeKeys, true, true);
        }

        /// <summary>
        /// Splits the light labels. Light gets its own signal and sector keys, with no picture key.
        /// LightFloat and LightVessel share a structure-style list that does include the picture
        /// key.
        /// </summary>
        private static void AddLightsAttributeKeys(ref List<IHOAttribute> attributeKeys, GeoObjectLabel obj)
        {
            // Any label other than Light goes to the float and vessel list below, so a single
            // equality test chooses the branch.
            if (obj == GeoObjectLabel.Light)
            {
                // The Light list opens with its category and has no colourPattern, conspicuousness
                // or horizontal keys. It holds 24 own keys before the common block.
                attributeKeys.Add(IHOAttribute.categoryOfLight);
                attributeKeys.Add(IHOAttribute.colour);
                attributeKeys.Add(IHOAttribute.dateEnd);
                attributeKeys.Add(IHOAttribute.dateStart);
                attributeKeys.Add(IHOAttribute.exhibitionConditionOfLight);
                attributeKeys.Add(IHOAttribute.height);
                attributeKeys.Add(IHOAttribute.lightCharacteristics);
                attributeKeys.Add(IHOAttribute.lightVisibility);
                attributeKeys.Add(IHOAttribute.marksNavigationalSystem);
                attributeKeys.Add(IHOAttribute.multiplicityOfLights);
                attributeKeys.Add(IHOAttribute.provinceCode);
                attributeKeys.Add(IHOAttribute.objectName);
                attributeKeys.Add(IHOAttribute.orientation);
                attributeKeys.Add(IHOAttribute.periodicDateEnd);
                attributeKeys.Add(IHOAttribute.periodicDateStart);
                attributeKeys.Add(IHOAttribute.sectorLimitOne);
                attributeKeys.Add(IHOAttribute.sectorLimitTwo);
                attributeKeys.Add(IHOAttribute.signalGroup);
                attributeKeys.Add(IHOAttribute.signalPeriod);
                attributeKeys.Add(IHOAttribute.signalSequence);
                attributeKeys.Add(IHOAttribute.status);
                attributeKeys.Add(IHOAttribute.verticalAccuracy);
                attributeKeys.Add(IHOAttribute.valueOfNominalRange);
                attributeKeys.Add(IHOAttribute.verticalDatum);
                // With the 8-key block that has no picture key, a Light list ends at 32 keys.
                AddCommonAttributeKeys(ref attributeKeys, false, true);
                // The early return keeps the float and vessel keys below from being appended to a
                // Light list as well.
                return;
            }
            
                // Reached only for LightFloat and LightVessel. Any other label passed here would
                // also get this list.
                attributeKeys.Add(IHOAttribute.colour);
                attributeKeys.Add(IHOAttribute.colourPattern);
                attributeKeys.Add(IHOAttribute.radarConspicuous);
                attributeKeys.Add(IHOAttribute.visuallyConspicuous);
                attributeKeys.Add(IHOAttribute.dateEnd);
                attributeKeys.Add(IHOAttribute.dateStart);
                attributeKeys.Add(IHOAttribute.horizontalAccuracy);
                attributeKeys.Add(IHOAttribute.horizontalLength);
                attributeKeys.Add(IHOAttribute.horizontalWidth);
                attributeKeys.Add(IHOAttribute.natureOfConstruction);
                attributeKeys.Add(IHOAttribute.provinceCode);
                attributeKeys.Add(IHOAttribute.objectName);
                attributeKeys.Add(IHOAttribute.periodicDateEnd);
                attributeKeys.Add(IHOAttribute.periodicDateStart);
                attributeKeys.Add(IHOAttribute.status);
                attributeKeys.Add(IHOAttribute.verticalAccuracy);
                attributeKeys.Add(IHOAttribute.verticalLength);
                // With the picture key, the float and vessel list is 17 + 9 = 26 keys, six fewer
                // than Light, even though Light has no picture key.
                AddCommonAttributeKeys(ref attributeKeys, true, true);
            
        }

        /// <summary>
        /// Adds the category key for the traffic or the warning station, then the keys the two
        /// share. A label that is neither gets only the shared keys.
        /// </summary>
        private static void AddSignalStationAttributeKeys(ref List<IHOAttribute> attributeKeys, GeoObjectLabel obj)
        {
            // The two checks are separate ifs, and a label equals at most one of them, so at most
            // one category key is added. When it is, it is the first key in the list.
            if (obj == GeoObjectLabel.Signal_Station_Traffic)
            {
                attributeKeys.Add(IHOAttribute.categoryOfSignalStationTraffic);
            }
            if (obj == GeoObjectLabel.Signal_Station_Warning)
            {
                attributeKeys.Add(IHOAttribute.categoryOfSignalStationWarning);
            }
            // Eight keys follow for either label, then the 8-key common block, so a traffic or
            // warning station list has 17 keys.
            attributeKeys.Add(IHOAttribute.communicationChannel);
            attributeKeys.Add(IHOAttribute.dateEnd);
            attributeKeys.Add(IHOAttribute.dateStart);
            attributeKeys.Add(IHOAttribute.provinceCode);
            attributeKeys.Add(IHOAttribute.objectName);
            attributeKeys.Add(IHOAttribute.periodicDateEnd);
            attributeKeys.Add(IHOAttribute.periodicDateStart);
            attributeKeys.Add(IHOAttribute.status);
            // Both station labels get the text keys but not the picture key.
            AddCommonAttributeKeys(ref attributeKeys, false, true);
        }

        /// <summary>
        /// The two prediction labels differ by one key: harmonic constituents for the harmonic
        /// label, time and height differences for the non-harmonic one.
        /// </summary>
        private static void AddTideAttributeKeys(ref List<IHOAttribute> attributeKeys, GeoObjectLabel obj)
        {
            // Both prediction labels share these four keys. The label check then adds one key,
            // status follows, and the default common block brings the total to 4 + 1 + 1 + 8 = 14.
            attributeKeys.Add(IHOAttribute.provinceCode);
            attributeKeys.Add(IHOAttribute.objectName);
            attributeKeys.Add(IHOAttribute.tideAccuracyOfWaterLevel);
            attributeKeys.Add(IHOAttribute.tideMethodOfTidalPrediction);
            // Each of the two labels matches exactly one check. A label matching neither would get
            // a 13-key list with no prediction-specific key.
            if (obj == GeoObjectLabel.TideHarmonicPrediction) { attributeKeys.Add(IHOAttribute.tideValueOfHarmonicConstituents); }
            if (obj == GeoObjectLabel.TideNonHarmonicPrediction) { attributeKeys.Add(IHOAttribute.tideTimeAndHeightDifferences); }
            attributeKeys.Add(IHOAttribute.status);
            // The default arguments give text keys and no picture key.
            AddCommonAttributeKeys(ref attributeKeys);
        }

        /// <summary>
        /// Orientation is added only for the lane part. Restriction is added for the crossing, lane
        /// part and roundabout, so the boundary, line and zone lists are the shortest.
        /// </summary>
        private static void AddTrafficSeperationKeys(ref List<IHOAttribute> attributeKeys, GeoObjectLabel obj)
        {
            // Three keys open every traffic separation list. With status and the default block,
            // TrafficSeparationLine, TrafficSeparationSchemeBoundary and TrafficSeparationZone get
            // 3 + 1 + 8 = 12 keys, the crossing and roundabout 13, and the lane part 14.
            attributeKeys.Add(IHOAttribute.categoryOfTrafficSeparationScheme);
            attributeKeys.Add(IHOAttribute.dateEnd);
            attributeKeys.Add(IHOAttribute.dateStart);
            if (obj == GeoObjectLabel.TrafficSeparationSchemeLane_Part) { attributeKeys.Add(IHOAttribute.orientation); }
            // The lane part matches both conditions, so it gets orientation and then restriction,
            // in that order.
            if (obj == GeoObjectLabel.TrafficSeparationSchemeCrossing || obj == GeoObjectLabel.TrafficSeparationSchemeLane_Part || obj == GeoObjectLabel.TrafficSeparationSchemeRoundabout) { attributeKeys.Add(IHOAttribute.restriction); }
            // status is added after the optional keys, so it sits at index 3, 4 or 5, depending on
            // how many of orientation and restriction were added.
            attributeKeys.Add(IHOAttribute.status);
            // Called with the defaults, so every traffic separation list gets the 8-key block with
            // the text keys and no picture key.
            AddCommonAttributeKeys(ref attributeKeys);
        }

        /// <summary>
        /// Appends the shared keys to the caller's list in a fixed order: information,
        /// heightWidthLength, the optional text pair, the optional picture key, then four recording
        /// and source keys. The length ranges from 6 (no text, no picture) to 9 (both). The
        /// defaults, picture off and text on, give 8.
        /// </summary>
        private static void AddCommonAttributeKeys(ref List<IHOAttribute> attributeKeys, bool includePicRep = false, bool includeText = true)
        {
            // information and heightWidthLength open the block for every flag combination, so they
            // always sit at the indexes just after the caller's own keys. In a 13-key
            // AdministrationArea list, for example, they are at indexes 4 and 5.
            attributeKeys.Add(IHOAttribute.information);
            attributeKeys.Add(IHOAttribute.heightWidthLength);
            // The two text keys are added together or not at all.
            if(includeText)
            {
                // With text on, these two keys sit at the block's positions 2 and 3. With text
                // off, the picture key, if any, or else recordingDate moves up to position 2.
                attributeKeys.Add(IHOAttribute.verticalLengthSymbolUnderline);
                attributeKeys.Add(IHOAttribute.textualDescription);
            }
            // The picture key always comes after the text keys and before the recording keys,
            // whichever flags are set.
            if(includePicRep)
            {
                // With both flags on, this key is the fifth of the block's nine. With text off and
                // picture on, a combination no call in this class uses, it would be the third.
                attributeKeys.Add(IHOAttribute.pictorialRepresentation);
            }
            // These four keys are always added, whatever the flags, so every non-empty result ends
            // with the same four entries.
            attributeKeys.Add(IHOAttribute.recordingDate);
            // The block length is 2 + (text ? 2 : 0) + (picture ? 1 : 0) + 4. So (false, false)
            // gives 6, (false, true) gives 8 and (true, true) gives 9.
            attributeKeys.Add(IHOAttribute.recordingIndication);
            attributeKeys.Add(IHOAttribute.sourceDate);
            attributeKeys.Add(IHOAttribute.sourceIndication);
        }
    }
}
