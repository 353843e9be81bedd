/*
 * Holds settings for the VRM and EBL chart tools. VRMConfig is a plain property bag with no change
 * notification, while EBLConfig raises NotifyPropertyChanged from ConfigItem on every property
 * set. ToolsConfig stores the same kinds of values as flat public fields for four numbered tools
 * of each kind, plus range rings.
 */
using System;

namespace Quamero.SkiaUI.Utils.Adorners.Instrumentation
{
    /// <summary>
    /// The auto-properties raise no change notification, so bound views do not see updates to them.
    /// </summary>
    public class VRMConfig : ConfigItem
    {
        public bool Enabled { get; set; }
        public double Range { get; set; }
    }

    /// <summary>
    /// Each setter stores the value and then notifies listeners under the property's name.
    /// </summary>
    public class EBLConfig : ConfigItem
    {
        private bool enabled;
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // The field is assigned before notifying, so handlers that read the property see
                // the new value.
                enabled = value;
                // Notification fires even when the new value equals the old one.
                NotifyPropertyChanged(nameof(Enabled));
            }
        }

        private double bearing;
        public double Bearing
        {
            get
            {
                return bearing;
            }
            set
            {
                bearing = value;
                NotifyPropertyChanged(nameof(Bearing));
            }
        }

        private double offsetRange;
        public double OffsetRange
        {
            get
            {
                return offsetRange;
            }
            set
            {
                offsetRange = value;
                NotifyPropertyChanged(nameof(OffsetRange));
            }
        }

        private double offsetBearing;
        public double OffsetBearing
        {
            get
            {
                return offsetBearing;
            }
            set
            {
                offsetBearing = value;
                NotifyPropertyChanged(nameof(OffsetBearing));
            }
        }
    }

    /// <summary>
    /// Uses public fields rather than properties, so nothing here raises change notification;
    /// numbers 1 to 4 in each field name tie an enabled flag, a value and the offsets to one tool.
    /// </summary>
    public class ToolsConfig
    {
        public bool VRM1Enabled;
        public bool VRM2Enabled;
        public bool VRM3Enabled;
        public bool VRM4Enabled;

        /// <summary>
        /// Stored as an integer count next to its own enabled flag.
        /// </summary>
        public int RangeRings;
        public bool RangeRingsEnabled;

        public double EBL1;
        public double EBL2;
        public double EBL3;
        public double EBL4;

        public bool EBL1Enabled;
        public bool EBL2Enabled;
        public bool EBL3Enabled;
        public bool EBL4Enabled;

        public double EBL1OffsetBrg;
        public double EBL2OffsetBrg;
        public double EBL3OffsetBrg;
        public double EBL4OffsetBrg;

        public double EBL1OffsetRange;
        public double EBL2OffsetRange;
        public double EBL3OffsetRange;
        public double EBL4OffsetRange;

        public double VRM1;
        public double VRM2;
        public double VRM3;
        public double VRM4;
    }
}
