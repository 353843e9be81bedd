/*
 * Builds one chart view's catalogue of text display groups. Each group is a VisibilityControl
 * created in the constructor, sorted into category arrays and registered in one dictionary keyed
 * by its Name. The reserved, not-allocated, future-requirement and current-velocity groups are
 * static: the first instance creates them and all later instances share them, while the other
 * groups are made anew for each instance. Callers fetch a group by name, list the names, hide
 * every group, or read the visible names from GrabOptions. Each control's VisibilityChanged is
 * wired to ForwardChange, which re-raises it as TextGroupChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Drasavo.Data.S52
{
    /// <summary>
    /// The class holds two kinds of members. Static groups have private setters and are assigned
    /// only inside the constructor's one-time block or the CurrentVelocity null check. Instance
    /// groups are replaced by every constructor call. The private arrays and the dictionary belong
    /// to each instance, but they can hold the same static control objects as every other instance.
    /// </summary>
    public class ENCTextGroups
    {
        /// <summary>
        /// The order of steps matters here. The static groups must exist before the arrays
        /// reference them. OtherText must exist before the sub-groups that take it as an argument.
        /// Every group must be in allGroups before the final loop subscribes to it. Any Name
        /// registered twice makes Dictionary.Add throw, which aborts construction.
        /// </summary>
        public ENCTextGroups()
        {
            // ReservedIHO00 marks the whole block, because every static group in it is assigned
            // together, so null here means no instance has been built yet. On later constructions
            // the block is skipped and the existing objects are reused, still in whatever
            // visibility state earlier instances left them.
            if (ReservedIHO00 == null)
            {
                //reserved
                ReservedIHO00 = new VisibilityControl("00", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO01 = new VisibilityControl("01", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO02 = new VisibilityControl("02", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO03 = new VisibilityControl("03", "Reserved for rved for future assignment by IHO.", false, false);
                ReservedIHO07 = new VisibilityControl("07", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO08 = new VisibilityControl("08", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO09 = new VisibilityControl("09", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO10 = new VisibilityControl("10", "Reserved for future assignment by IHO.", false, false);
                NotAllocated22 = new VisibilityControl("22", "Not allocated.", false, false);
                ReservedIHO04 = new VisibilityControl("04", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO05 = new VisibilityControl("05", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO06 = new VisibilityControl("06", "Reset allocated.", false, false);
                //To be allocated, when needed for a specific version possible future requirements:
                ReservedIHO32 = new VisibilityControl("32", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO33 = new VisibilityControl("33", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO34 = new VisibilityControl("34", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO35 = new VisibilityControl("35", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO36 = new VisibilityControl("36", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO37 = new VisibilityControl("37", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO38 = new VisibilityControl("38", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO39 = new VisibilityControl("39", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO40 = new VisibilityControl("40", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO41 = new VisibilityControl("41", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO42 = new VisibilityControl("42", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO43 = new VisibilityControl("43", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO44 = new VisibilityControl("44", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO45 = new VisibilityControl("45", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO46 = new VisibilityControl("46", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO47 = new VisibilityControl("47", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO48 = new VisibilityControl("48", "Reserved for future assignment by IHO.", false, false);
                ReservedIHO49 = new VisibilityControl("49", "Reserved for future assignment by IHO.", false, false);
                //Reserved for Future Requirements
                FutureRequirements81 = new VisibilityControl("81", "Reserved for Future Requirements", false, false); ;
                FutureRequirements82 = new VisibilityControl("82", "Reserved for Future Requirements", false, false); ;
                FutureRequirements83 = new VisibilityControl("83", "Reserved for Future Requirements", false, false); ;
                FutureRequirements84 = new VisibilityControl("84", "Reserved for Future Requirements", false, false); ;
                FutureRequirements85 = new VisibilityControl("85", "Reserved for Future Requirements", false, false); ;
                FutureRequirements86 = new VisibilityControl("86", "Reserved for Future Requirements", false, false); ;
                FutureRequirements87 = new VisibilityControl("87", "Reserved for Future Requirements", false, false); ;
                FutureRequirements88 = new VisibilityControl("88", "Reserved for Future Requirements", false, false); ;
                FutureRequirements89 = new VisibilityControl("89", "Reserved for Future Requirements", false, false); ;
                FutureRequirements90 = new VisibilityControl("90", "Reserved for Future Requirements", false, false); ;
                FutureRequirements91 = new VisibilityControl("91", "Reserved for Future Requirements", false, false); ;
                FutureRequirements92 = new VisibilityControl("92", "Reserved for Future Requirements", false, false); ;
                FutureRequirements93 = new VisibilityControl("93", "Reserved for Future Requirements", false, false); ;
                FutureRequirements94 = new VisibilityControl("94", "Reserved for Future Requirements", false, false); ;
                FutureRequirements95 = new VisibilityControl("95", "Reserved for Future Requirements", false, false); ;
                FutureRequirements96 = new VisibilityControl("96", "Reserved for Future Requirements", false, false); ;
                FutureRequirements97 = new VisibilityControl("97", "Reserved for Future Requirements", false, false); ;
                FutureRequirements98 = new VisibilityControl("98", "Reserved for Future Requirements", false, false); ;
                FutureRequirements99 = new VisibilityControl("99", "Reserved for Future Requirements", false, false); ;
            }
            //Compilation scale or Radar Mapping Scale
            //ignored
            //ENC Mariner's Important Text
            Important = new VisibilityControl("11", "Important text", true, true);
            //ENC Miscellaneous Text
            OtherText = new VisibilityControl("20", "Other text", true, true);
            // These groups receive this instance's OtherText as their last constructor argument,
            // so OtherText has to be assigned just above. Moving them ahead of it would pass null,
            // because OtherText is an instance property that starts out null.
            PositionReporting = new VisibilityControl("21", "Position reports", false, true, false, OtherText);
            GeographicName = new VisibilityControl("26", "Geographic names", false, true, false, OtherText); ;
            BerthNumber = new VisibilityControl("29", "Berth numbers", false, true, false, OtherText);
            LightDescription = new VisibilityControl("23", "Description of lights", false, true, false, OtherText);
            Note = new VisibilityControl("24", "Chart and nautical publication notes", false, true, false, OtherText); ;
            NatureOfSeabed = new VisibilityControl("25", "Nature of seabed", false, true, false, OtherText);
            MagneticVariationSweptDepth = new VisibilityControl("27", "Magnetic variation/swept depth", false, true, false, OtherText);
            HeightOfLand = new VisibilityControl("28", "Height of land features", false, true, false, OtherText);
            // CurrentVelocity is static, so this null-coalescing assignment creates it only on the
            // first construction. Later instances keep that same object, which was built with the
            // first instance's OtherText rather than their own.
            CurrentVelocity = CurrentVelocity ?? new VisibilityControl("30", "Current Velocity", false, true, false, OtherText);
            NationalLanguageText = new VisibilityControl("31", "National language text", false, true, false, OtherText);
            MarinerText50 = new VisibilityControl("50", "Mariner's text", false, true, true);
            MarinerText51 = new VisibilityControl("51", "Mariner's text", false, true, true);
            MarinerText52 = new VisibilityControl("52", "Mariner's text", false, true, true);
            MarinerText53 = new VisibilityControl("53", "Mariner's text", false, true, true);
            MarinerText54 = new VisibilityControl("54", "Mariner's text", false, true, true);
            MarinerText55 = new VisibilityControl("55", "Mariner's text", false, true, true);
            MarinerText56 = new VisibilityControl("56", "Mariner's text", false, true, true);
            MarinerText57 = new VisibilityControl("57", "Mariner's text", false, true, true);
            MarinerText58 = new VisibilityControl("58", "Mariner's text", false, true, true);
            MarinerText59 = new VisibilityControl("59", "Mariner's text", false, true, true);
            MarinerText60 = new VisibilityControl("60", "Mariner's text", false, true, true);
            MarinerText61 = new VisibilityControl("61", "Mariner's text", false, true, true);
            MarinerText62 = new VisibilityControl("62", "Mariner's text", false, true, true);
            MarinerText63 = new VisibilityControl("63", "Mariner's text", false, true, true);
            MarinerText64 = new VisibilityControl("64", "Mariner's text", false, true, true);
            MarinerText65 = new VisibilityControl("65", "Mariner's text", false, true, true);
            MarinerText66 = new VisibilityControl("66", "Mariner's text", false, true, true);
            MarinerText67 = new VisibilityControl("67", "Mariner's text", false, true, true);
            MarinerText68 = new VisibilityControl("68", "Mariner's text", false, true, true);
            MarinerText69 = new VisibilityControl("69", "Mariner's text", false, true, true);
            // Soundings uses the four-argument constructor with no OtherText argument, although it
            // is listed first in otherInformation below, alongside groups that do take OtherText.
            Soundings = new VisibilityControl("70", "Soundings", false, true);
            ManufacturerText71 = new VisibilityControl("71", "Manufacturer's text", false, true, true);
            ManufacturerText72 = new VisibilityControl("72", "Manufacturer's text", false, true, true);
            ManufacturerText73 = new VisibilityControl("73", "Manufacturer's text", false, true, true);
            ManufacturerText74 = new VisibilityControl("74", "Manufacturer's text", false, true, true);
            ManufacturerText75 = new VisibilityControl("75", "Manufacturer's text", false, true, true);
            ManufacturerText76 = new VisibilityControl("76", "Manufacturer's text", false, true, true);
            ManufacturerText77 = new VisibilityControl("77", "Manufacturer's text", false, true, true);
            ManufacturerText78 = new VisibilityControl("78", "Manufacturer's text", false, true, true);
            ManufacturerText79 = new VisibilityControl("79", "Manufacturer's text", false, true, true);

            // Collects the 29 reserved static controls: 00 to 10, then 32 to 49. Because they are
            // static, this instance's array points at the same objects as every other instance's
            // array.
            reservedIHO = new[]
               {
                   ReservedIHO00,
                   ReservedIHO01,
                   ReservedIHO02,
                   ReservedIHO03,
                   ReservedIHO04,
                   ReservedIHO05,
                   ReservedIHO06,
                   ReservedIHO07,
                   ReservedIHO08,
                   ReservedIHO09,
                   ReservedIHO10,
                   ReservedIHO32,
                   ReservedIHO33,
                   ReservedIHO34,
                   ReservedIHO35,
                   ReservedIHO36,
                   ReservedIHO37,
                   ReservedIHO38,
                   ReservedIHO39,
                   ReservedIHO40,
                   ReservedIHO41,
                   ReservedIHO42,
                   ReservedIHO43,
                   ReservedIHO44,
                   ReservedIHO45,
                   ReservedIHO46,
                   ReservedIHO47,
                   ReservedIHO48,
                   ReservedIHO49
               };
            //summarize all of them
            allGroups = new Dictionary<string, VisibilityControl>();
            // Dictionary.Add throws ArgumentException on a repeated key. Each control's Name must
            // therefore differ from every other Name registered in this constructor, across all
            // the categories and the three standalone adds below.
            foreach (var group in reservedIHO)
            {
                allGroups.Add(group.Name, group);
            }
            //Compilation Scale and
            //Informatin at radar Mapping not used for our purpouses
            //Mariner's important text
            important = new[]
            {
                Important
            };
            // This is looped like the other categories even though the array holds one control, so
            // placing another control in the array is enough to register it.
            foreach (var group in important)
            {
                allGroups.Add(group.Name, group);
            }
            //Miscellaneous ENC Text
            otherInformation = new[]
            {
                Soundings,
                PositionReporting,
                LightDescription,
                Note,
                NatureOfSeabed,
                GeographicName,
                MagneticVariationSweptDepth,
                HeightOfLand,
                BerthNumber,
                NationalLanguageText
            };
            // Registers the 10 miscellaneous groups. OtherText itself is not in this array and is
            // added on its own after the category loops.
            foreach (var group in otherInformation)
            {
                allGroups.Add(group.Name, group);
            }
            marinerText = new[]
           {
                MarinerText50,
                MarinerText51,
                MarinerText52,
                MarinerText53,
                MarinerText54,
                MarinerText55,
                MarinerText56,
                MarinerText57,
                MarinerText58,
                MarinerText59,
                MarinerText60,
                MarinerText61,
                MarinerText62,
                MarinerText63,
                MarinerText64,
                MarinerText65,
                MarinerText66,
                MarinerText67,
                MarinerText68,
                MarinerText69,
            };

            // Registers the 20 mariner groups, 50 to 69.
            foreach (var group in marinerText)
            {
                allGroups.Add(group.Name, group);
            }
            manufacturerText = new[]
          {
                ManufacturerText71,
                ManufacturerText72,
                ManufacturerText73,
                ManufacturerText74,
                ManufacturerText75,
                ManufacturerText76,
                ManufacturerText77,
                ManufacturerText78,
                ManufacturerText79
            };

            // Registers the 9 manufacturer groups, 71 to 79.
            foreach (var group in manufacturerText)
            {
                allGroups.Add(group.Name, group);
            }
            // Lists 18 static controls, 81 to 92 and 94 to 99, which are shared by every instance
            // like the reserved ones.
            futureRequirements = new[]{
                FutureRequirements81,
                FutureRequirements82,
                FutureRequirements83,
                FutureRequirements84,
                FutureRequirements85,
                FutureRequirements86,
                FutureRequirements87,
                FutureRequirements88,
                FutureRequirements89,
                FutureRequirements90,
                FutureRequirements91,
                FutureRequirements92,
                FutureRequirements94,
                FutureRequirements95,
                FutureRequirements96,
                FutureRequirements97,
                FutureRequirements98,
                FutureRequirements99
            };

            // Because these controls are static, the same objects appear in every instance's
            // dictionary.
            foreach (var group in futureRequirements)
            {
                allGroups.Add(group.Name, group);
            }
            // These groups belong to no category array, so they are added here on their own to
            // make them reachable through the indexer, Groups, ClearAll and GrabOptions.
            allGroups.Add(OtherText.Name, OtherText);
            // NotAllocated22 is static, so like the reserved groups it is shared by all instances
            // and receives a handler from each of them.
            allGroups.Add(NotAllocated22.Name, NotAllocated22);
            // CurrentVelocity is the object created by the first instance, and every instance's
            // dictionary registers it under its Name.
            allGroups.Add(CurrentVelocity.Name, CurrentVelocity);

            // Subscription comes last so that it covers every control registered above. A fresh
            // instance's own controls get one handler each. Each static control gains another
            // handler for every instance constructed, so a change to a shared group raises
            // TextGroupChanged on every instance built so far.
            foreach (var group in allGroups.Values)
            {
                group.VisibilityChanged += ForwardChange;
            }

        }

        /// <summary>
        /// Looks a group up by the key it was registered under, its Name. An unknown name throws
        /// ArgumentException rather than returning null, so callers that may pass an unregistered
        /// name should check Groups first.
        /// </summary>
        public VisibilityControl this[string groupName]
        {
            get
            {

                Drasavo.Data.S52.VisibilityControl group;
                // A null groupName makes TryGetValue throw ArgumentNullException before the
                // ArgumentException below is reached.
                if (allGroups.TryGetValue(groupName, out group))
                {

                    return group;
                }
                // nameof(groupName) is passed as the exception's message, so the message text is
                // the word groupName, not the name that was looked up.
                throw new ArgumentException(nameof(groupName));
            }
        }
        /// <summary>
        /// Returns the dictionary's live key collection. The dictionary is not changed after the
        /// constructor, so once construction has finished this lists all 90 registered names.
        /// </summary>
        public IEnumerable<string> Groups
        {
            get
            {
                return allGroups.Keys;
            }
        }
        /// <summary>
        /// Sets IsVisible to false on every registered control, the static ones included. Clearing
        /// through one instance therefore also hides the shared groups that all other instances
        /// see.
        /// </summary>
        public void ClearAll()
        {
            foreach (var s52AssigmnetGroup in allGroups.Values)
            {
                s52AssigmnetGroup.IsVisible = false;
            }
        }
        #region Group allocated by IHO
        /// <summary>
        /// These are static with a private setter. They are assigned only in the constructor's
        /// one-time block and then shared by every instance.
        /// </summary>
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO00 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO01 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO02 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO03 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO04 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO05 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO06 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO07 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO08 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO09 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO10 { get; private set; }

        #endregion

        #region ENC Mariner's Imporant text
        /// <summary>
        /// Created anew by each constructor call; it is the only member of the important category
        /// array.
        /// </summary>
        public VisibilityControl Important { get; private set; }
        #endregion

        /// <summary>
        /// Passed to the miscellaneous sub-groups when they are built. No category array contains
        /// it, so it is registered in allGroups on its own.
        /// </summary>
        public VisibilityControl OtherText { get; private set; }
        public VisibilityControl PositionReporting { get; private set; }
        /// <summary>
        /// Static and created once, in the same one-time block as the reserved groups. It belongs
        /// to no category array, so apart from this property it is reachable only through
        /// allGroups.
        /// </summary>
        public static Drasavo.Data.S52.VisibilityControl NotAllocated22 { get; private set; }
        public VisibilityControl LightDescription { get; private set; }
        public VisibilityControl Note { get; private set; }
        public VisibilityControl NatureOfSeabed { get; private set; }
        public VisibilityControl GeographicName { get; private set; }
        public VisibilityControl MagneticVariationSweptDepth { get; private set; }
        public VisibilityControl HeightOfLand { get; private set; }
        public VisibilityControl BerthNumber { get; private set; }
        /// <summary>
        /// Set by the null-coalescing assignment in the first constructor call and not replaced
        /// afterwards. The private setter allows no assignment from outside this class.
        /// </summary>
        public static VisibilityControl CurrentVelocity { get; private set; }
        public VisibilityControl NationalLanguageText { get; private set; }

        #region Tobe allocated by IHO
        /// <summary>
        /// Like 00 to 10, these are static and created once. They appear in the reserved category
        /// array after ReservedIHO10.
        /// </summary>
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO32 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO33 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO34 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO35 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO36 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO37 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO38 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO39 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO40 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO41 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO42 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO43 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO44 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO45 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO46 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO47 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO48 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl ReservedIHO49 { get; private set; }
        #endregion

        #region Marine text
        /// <summary>
        /// Instance groups, recreated on every construction and registered through the mariner
        /// category array.
        /// </summary>
        public VisibilityControl MarinerText50 { get; private set; }
        public VisibilityControl MarinerText51 { get; private set; }
        public VisibilityControl MarinerText52 { get; private set; }
        public VisibilityControl MarinerText53 { get; private set; }
        public VisibilityControl MarinerText54 { get; private set; }
        public VisibilityControl MarinerText55 { get; private set; }
        public VisibilityControl MarinerText56 { get; private set; }
        public VisibilityControl MarinerText57 { get; private set; }
        public VisibilityControl MarinerText58 { get; private set; }
        public VisibilityControl MarinerText59 { get; private set; }
        public VisibilityControl MarinerText60 { get; private set; }
        public VisibilityControl MarinerText61 { get; private set; }
        public VisibilityControl MarinerText62 { get; private set; }
        public VisibilityControl MarinerText63 { get; private set; }
        public VisibilityControl MarinerText64 { get; private set; }
        public VisibilityControl MarinerText65 { get; private set; }
        public VisibilityControl MarinerText66 { get; private set; }
        public VisibilityControl MarinerText67 { get; private set; }
        public VisibilityControl MarinerText68 { get; private set; }
        public VisibilityControl MarinerText69 { get; private set; }
        #endregion

        public VisibilityControl Soundings { get; private set; }

        #region
        /// <summary>
        /// Instance groups, recreated on every construction and registered through the manufacturer
        /// category array.
        /// </summary>
        public VisibilityControl ManufacturerText71 { get; private set; }
        public VisibilityControl ManufacturerText72 { get; private set; }
        public VisibilityControl ManufacturerText73 { get; private set; }
        public VisibilityControl ManufacturerText74 { get; private set; }
        public VisibilityControl ManufacturerText75 { get; private set; }
        public VisibilityControl ManufacturerText76 { get; private set; }
        public VisibilityControl ManufacturerText77 { get; private set; }
        public VisibilityControl ManufacturerText78 { get; private set; }
        public VisibilityControl ManufacturerText79 { get; private set; }

        #endregion

        #region ReservedForFutureRequirements
        /// <summary>
        /// Static controls, created once in the constructor's one-time block and shared by every
        /// instance.
        /// </summary>
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements81 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements82 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements83 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements84 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements85 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements86 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements87 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements88 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements89 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements90 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements91 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements92 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements93 { get; private set; } //Not present
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements94 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements95 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements96 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements97 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements98 { get; private set; }
        public static Drasavo.Data.S52.VisibilityControl FutureRequirements99 { get; private set; }

        #endregion


        #region Groups
        /// <summary>
        /// Per-instance category arrays filled by the constructor. Each one is handed out unchanged
        /// by the matching Groups-suffixed property below.
        /// </summary>
        VisibilityControl[] reservedIHO;
        VisibilityControl[] important;
        VisibilityControl[] otherInformation;
        VisibilityControl[] marinerText;
        VisibilityControl[] manufacturerText;
        VisibilityControl[] futureRequirements;


        /// <summary>
        /// Holds every registered control keyed by its Name. It is the single source for the
        /// indexer, Groups, ClearAll, GrabOptions and the event subscription loop.
        /// </summary>
        Dictionary<string, VisibilityControl> allGroups;
        #endregion

        /// <summary>
        /// These category properties return the backing arrays themselves, typed as IEnumerable.
        /// Enumerating them yields the same control objects that allGroups holds.
        /// </summary>
        public IEnumerable<VisibilityControl> ReservedIHOGroups
        {
            get
            {
                return reservedIHO;
            }
        }
        public IEnumerable<VisibilityControl> ImportantGroups
        {
            get
            {
                return important;
            }
        }

        public IEnumerable<VisibilityControl> OtherInformationGroups
        {
            get
            {
                return otherInformation;
            }
        }

        public IEnumerable<VisibilityControl> MarinerTextGroups
        {
            get
            {
                return marinerText;
            }
        }
        public IEnumerable<VisibilityControl> ManufacturerTextGroups
        {
            get
            {
                return manufacturerText;
            }
        }
        public IEnumerable<VisibilityControl> ReservedForFutureGroups
        {
            get
            {
                return futureRequirements;
            }
        }


        /// <summary>
        /// Builds a comma-separated list of the names whose control has IsVisible set, in the
        /// dictionary's enumeration order. For example, if only the groups named 11 and 24 are
        /// visible, the result is "11,24". If none is visible, it is an empty string. The trailing
        /// ToString returns each key string as it is.
        /// </summary>
        public string GrabOptions()
        {
            return string.Join(",", allGroups.Keys.Where(f => allGroups[f].IsVisible).Select(f => f.ToString()));
        }

        /// <summary>
        /// ForwardChange raises this whenever a registered control raises VisibilityChanged. The
        /// sender is this ENCTextGroups, and the arguments wrap the control that changed.
        /// </summary>
        public event EventHandler<VisibilityChangedArgs> TextGroupChanged;
        private void ForwardChange(object sender, EventArgs args)
        {
            // Copying the delegate to a local first means that a handler removed between the null
            // check and the call cannot leave a null delegate to invoke.
            var handler = TextGroupChanged;
            if (handler != null)
            {
                // The as cast yields null if the sender is not a VisibilityControl, so the
                // arguments then carry null instead of the cast throwing here.
                handler(this, new VisibilityChangedArgs(sender as VisibilityControl));

            }

        }
    }
}
