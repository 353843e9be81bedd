/*
 * Holds chart display settings: depth contour values, visibility toggles, tag intervals, category
 * and text-group visibility, and reference times. The four depth setters ignore changes of 0.01 or
 * less and otherwise raise DepthChanged; the safety depth and safety contour setters also raise
 * SafteyCriteriaChanged. ConfigureScreenGrab copies the three contours, both tag values and the
 * names of the visible VisibilityControl properties into an S52ScreenGrabSettings. It finds those
 * properties by reflection on this object, CategoryVisibility and TextGroupVisibility.
 * ConfigureFromScreenGrab reverses the copy, so the two methods share property names as their only
 * key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Drasavo.Data.S52
{
    public class S52Options
    {
        /// <summary>
        /// Raised by the setters of all four depth values, and by any call to DoDepthChanged.
        /// </summary>
        public event EventHandler DepthChanged;
        /// <summary>
        /// Setting DisplayNationalLanguage does not raise this; it fires only when
        /// DoNationalTextChanged is called.
        /// </summary>
        public event EventHandler NationalTextChanged;
        public event EventHandler DateDependentChanged;
        /// <summary>
        /// Raised by the SAFETY_DEPTH and SAFETY_CONTOUR setters, always after DepthChanged.
        /// </summary>
        public event EventHandler SafteyCriteriaChanged;

        #region Misc Processing
        public bool HighlightUpdates { get; set; }
        public bool HighlightDateDependent { get; set; }
        #endregion

        #region Over Scan Processing
        public bool SymboliseOverScaleRegions { get; set; } = true;
        #endregion

        #region Depth Contour Processing
        /// <summary>
        /// Defaults: safety depth, safety contour and deep contour are 30, and the shallow contour
        /// is 2.
        /// </summary>
        private double safetyDepth = 30.0;
        private double shallowContour = 2.0;
        private double safetyContour = 30.0;
        private double deepContour = 30.0;
        public bool ScaminOverride { get; set; }
        public bool DisplayNationalLanguage { get; set; }
        public double SAFETY_DEPTH
        {
            get
            {
                return safetyDepth;
            }
            set
            {
                // A change within tolerance is dropped entirely, with no store and no event:
                // setting 30.005 while 30 is held leaves 30.
                if (Math.Abs(safetyDepth - value) > 0.01)
                {
                    safetyDepth = value;
                    // Depth listeners run before safety-criteria listeners.
                    DoDepthChanged();
                    DoSafteyCriteriaChanged();
                }
            }
        }

        public void DoSafteyCriteriaChanged()
        {
            FireEvent(SafteyCriteriaChanged);
        }

        public void DoDepthChanged()
        {
            FireEvent(DepthChanged);
        }

        public void DoNationalTextChanged()
        {            
            FireEvent(NationalTextChanged);
        }

        public void DoDateDependentChanged()
        {            
            FireEvent(DateDependentChanged);
        }

        public double SHALLOW_CONTOUR
        {
            get
            {
                return shallowContour;
            }
            set
            {
                if (Math.Abs(shallowContour - value) > 0.01)
                {
                    shallowContour = value;
                    FireEvent(DepthChanged);
                }

            }
        }

        public double SAFETY_CONTOUR
        {
            get
            {
                return safetyContour;
            }
            set
            {
                if (Math.Abs(safetyContour - value) > 0.01)
                {
                    safetyContour = value;
                    FireEvent(DepthChanged);
                    FireEvent(SafteyCriteriaChanged);
                }
            }
        }

        public double DEEP_CONTOUR
        {
            get
            {
                return deepContour;
            }
            set
            {
                if (Math.Abs(deepContour - value) > 0.01)
                {
                    deepContour = value;
                    FireEvent(DepthChanged);
                }
            }
        }

        /// <summary>
        /// The property names, not the first constructor argument, are what screen grabs save and
        /// match, so renaming a property breaks restoring older grabs.
        /// </summary>
        private VisibilityControl twoShades = new VisibilityControl("TWO_SHADES", "Display only 2 depth-shades", false, true);
        public VisibilityControl TWO_SHADES { get { return twoShades; } }

        private VisibilityControl shallowPattern = new VisibilityControl("SHALLOW_PATTERN", "Display shallow-water pattern", false, true);
        public VisibilityControl SHALLOW_PATTERN { get { return shallowPattern; } }

        private VisibilityControl shipsOutline = new VisibilityControl("SHIPS_OUTLINE", "Display ship's scale symbol", false, true);
        public VisibilityControl SHIPS_OUTLINE { get { return shipsOutline; } }

        #endregion

        #region Distance tag processing        
        /// <summary>
        /// Starts at -1.0. The setter takes any value and raises no event.
        /// </summary>
        private double distanceTags = -1.0;
        
        public double DISTANCE_TAGS { get { return distanceTags; } set { distanceTags = value; } }

        private double timeTags = -1.0;
        public double TIME_TAGS { get { return timeTags; } set { timeTags = value; } }
        #endregion

        #region Light Line Processing
        private VisibilityControl fullSectors = new VisibilityControl("FULL_SECTORS", "Display full length light sector lines", false, true);
        public VisibilityControl FULL_SECTORS { get { return fullSectors; } }
        #endregion

        #region Graphs/Correlations
        /// <summary>
        /// The constructor assigns this. It must stay non-null for the screen-grab methods, which
        /// call GetType on it.
        /// </summary>
        public ENCDisplayCategories CategoryVisibility { get; set; }
        #endregion

        #region Text/Text Group Processing
        public ENCTextGroups TextGroupVisibility { get; set; }
        #endregion

        #region Date-dependent processing
        public DateTime? ReferenceStartTime { get; set; }
        public DateTime? ReferenceEndTime { get; set; }
        #endregion

        public S52Options()
        {
            CategoryVisibility = new ENCDisplayCategories();
            TextGroupVisibility = new ENCTextGroups();
        }

        /// <summary>
        /// Raises with a null sender and empty arguments, and does nothing when there are no
        /// subscribers.
        /// </summary>
        private void FireEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }

        public void ConfigureScreenGrab(S52ScreenGrabSettings grabSettings)
        {
            grabSettings.SHALLOW_CONTOUR = SHALLOW_CONTOUR;
            grabSettings.SAFETY_CONTOUR = SAFETY_CONTOUR;
            grabSettings.DEEP_CONTOUR = DEEP_CONTOUR;
            grabSettings.DISTANCE_TAGS = DISTANCE_TAGS;
            grabSettings.TIME_TAGS = TIME_TAGS;
            // Replaces the grab's three lists with new ones rather than adding to them.
            grabSettings.TopLevelVisibility = GetVisibles(this);
            grabSettings.CategoryVisibility = GetVisibles(CategoryVisibility);
            grabSettings.TextGroups = GetVisibles(TextGroupVisibility);
        }

        public void ConfigureFromScreenGrab(S52ScreenGrabSettings grabSettings)
        {
            // Each assignment goes through a setter, so a restore can raise DepthChanged up to
            // three times and SafteyCriteriaChanged once.
            SHALLOW_CONTOUR = grabSettings.SHALLOW_CONTOUR;
            SAFETY_CONTOUR = grabSettings.SAFETY_CONTOUR;
            DEEP_CONTOUR = grabSettings.DEEP_CONTOUR;
            DISTANCE_TAGS = grabSettings.DISTANCE_TAGS;
            TIME_TAGS = grabSettings.TIME_TAGS;
            SetVisibles(this, grabSettings.TopLevelVisibility);
            SetVisibles(CategoryVisibility, grabSettings.CategoryVisibility);
            SetVisibles(TextGroupVisibility, grabSettings.TextGroups);
        }

        private List<string> GetVisibles(object o)
        {
            var vcType = typeof(VisibilityControl);
            List<string> resultSet = new List<string>();
            foreach (var prop in o.GetType().GetProperties())
            {
                // IsSubclassOf is false for the type itself, so both tests are needed to include
                // plain and derived controls such as VetoedVisibilityControl.
                if (prop.PropertyType == vcType || prop.PropertyType.IsSubclassOf(vcType))
                {
                    // Indexers are skipped because GetValue without index arguments would throw on
                    // them.
                    if (prop.GetIndexParameters().Length == 0)
                    {
                        // For a VetoedVisibilityControl, IsVisible also requires its veto to be
                        // visible, so such a control is left out when its veto is hidden.
                        if (((VisibilityControl)prop.GetValue(o)).IsVisible)
                        {
                            // With only TWO_SHADES and FULL_SECTORS visible, the result is those
                            // two names, in the order reflection lists them.
                            resultSet.Add(prop.Name);
                        }
                    }
                }
            }

            return resultSet;
        }

        private void SetVisibles(object o, List<string> visibleFlags)
        {

            var vcType = typeof(VisibilityControl);
            foreach (var prop in o.GetType().GetProperties())
            {
                if (prop.PropertyType == vcType || prop.PropertyType.IsSubclassOf(vcType))
                {
                    // Every control ends up visible exactly when its name is in the list. A
                    // control whose name is missing, including one added after the grab was saved,
                    // is hidden.
                    if (prop.GetIndexParameters().Length == 0)
                    {
                        ((VisibilityControl)prop.GetValue(o)).SetVisibility(visibleFlags.Contains(prop.Name), false);
                    }
                }
            }
        }

        /// <summary>
        /// A plain container of public fields whose lists start empty rather than null.
        /// </summary>
        public class S52ScreenGrabSettings
        {
            public S52ScreenGrabSettings()
            {
                TopLevelVisibility = new List<string>();
                CategoryVisibility = new List<string>();
                TextGroups = new List<string>();
            }

            /// <summary>
            /// These zero defaults differ from S52Options' own defaults, so restoring from an
            /// unfilled settings object sets all three contours to 0.
            /// </summary>
            public double SHALLOW_CONTOUR = 0.0;
            public double SAFETY_CONTOUR = 0.0;
            public double DEEP_CONTOUR = 0.0;
            public double DISTANCE_TAGS = 0.0;
            public double TIME_TAGS = 0.0;
            public List<string> TopLevelVisibility;
            public List<string> CategoryVisibility;
            public List<string> TextGroups;
        }
    }
}
