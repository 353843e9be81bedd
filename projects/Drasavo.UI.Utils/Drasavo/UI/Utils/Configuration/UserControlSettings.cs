/*
 * Holds the chart display settings a user toggles (group and per-category visibility, text and
 * symbol options, a viewing date range and per-category highlight flags), keeps them in an XML
 * file, and decides whether a chart feature gets a hazard highlight. Every property setter goes
 * through NotifyPropertyChanged, which raises PropertyChanged and then calls OnSave. Each real
 * change therefore rewrites the whole file through SaveToFile. Loading runs LoadFromFile and then
 * ReadFromStream, which deserializes a second instance and copies its values into this one. A
 * static flag set during LoadFromFile blocks both nested loads and saves while that runs.
 * DisplayHazardIndication reads the highlight flags to classify a feature by its object label and
 * geometry.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Drasavo.Data.API;
using Drasavo.Data.ENC;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Quamero.Data.IHO;

namespace Drasavo.UI.Utils.Configuration
{
	/// <summary>
	/// A single object serves as the live source for data binding and as its own persisted form;
	/// the base class supplies WriteToStream, which SaveToFile calls.
	/// </summary>
	[Serializable]
	public class UserControlSettings : AbstractXMLSerialisable, INotifyPropertyChanged
	{
		/// <summary>
		/// Built from AppConfig.Current.RootDataFolder when the type is initialized. It is a public
		/// static field, so changing it affects only the FileName of instances constructed
		/// afterwards.
		/// </summary>
		public static string ConfigFolder = Path.Combine(AppConfig.Current.RootDataFolder, "Configuration");

		/// <summary>
		/// Kept out of the XML so a saved file doesn't carry its own path. Each instance starts at
		/// the shared default file, and only the string constructor or code in this assembly can
		/// point it elsewhere.
		/// </summary>
		[XmlIgnore]
		public string FileName { get; internal set; } = Path.Combine(ConfigFolder, "ActiveUserControlSettings.XML");

		/// <summary>
		/// These initializers are the defaults. They are the values written when LoadFromFile finds
		/// no file, and the values that any element missing from a file loaded through LoadFromFile
		/// keeps, since ReadFromStream copies from a fresh instance.
		/// </summary>
		private string name = "ActiveSettings";
		private bool standardDisplayIsVisible = true;
		private bool dryingLineIsVisible = true;
		private bool buoysBeaconsEtcIsVisible = true;
		private bool boundariesAndLimitsIsVisible = true;
		private bool prohibitedAndRestrictedIsVisible = true;
		private bool chartScaleBoundariesIsVisible = true;
		private bool cautionaryNotesIsVisible = true;
		private bool shipsRoutingSystemIsVisible = true;
		private bool archipelagicSeaLanesIsVisible = true;
		private bool miscellaneousStandardIsVisible = true;
		private bool unknownObjectsIsVisible = true;
		/// <summary>
		/// Starts false, so the second group is hidden and DisplayIsFiltered ignores its categories
		/// until it is switched on.
		/// </summary>
		private bool otherDisplayIsVisible;
		private bool spotSoundingsIsVisible = true;
		private bool submarineCablesIsVisible = true;
		private bool allIsolatedDangersIsVisible = true;
		private bool magneticVariationIsVisible = true;
		private bool depthContourIsVisible = true;
		private bool seaBedIsVisible = true;
		private bool tidalIsVisible = true;
		private bool miscellaneousOtherIsVisible = true;
		private bool importantTextIsVisible = true;
		private bool otherTextIsVisible;
		private bool displayNationalLanguage;
		/// <summary>
		/// Nullable: null means no bound is set. ReadFromStream assigns these two through their
		/// properties, not their fields.
		/// </summary>
		private DateTime? viewingStartDate;
		private DateTime? viewingEndDate;
		private bool isPointPaper = true;
		private bool isAreaSymbolised;
		private bool displayShallowPattern;
		private bool displayOverscale;
		private bool accuracyIsVisible;
		private bool highlightInformation;
		private bool highlightDocuments;
		private bool highlightDateDependent;
		private bool highlightReviewUpdates;
		private bool shallowWaterDangersIsVisible = true;
		private bool disableScaminOverride;
		private bool fullLightLinesIsVisible;
		private bool highlightTrafficSeparationZone;
		private bool highlightInshoreTrafficZone;
		private bool highlightRestrictedArea;
		private bool highlightCautionArea;
		private bool highlightOffshoreProductionArea;
		private bool highlightAreasToBeAvoided;
		private bool highlightUserDefinedAreasToBeAvoided;
		private bool highlightMilitaryPracticeArea;
		private bool highlightSeaplaneLandingArea;
		private bool highlightSubmarineTransitLane;
		private bool highlightAnchorageArea;
		private bool highlightMarineFarm;
		private bool highlightPSSA;
		private bool highlightNavigationalHazard;

		/// <summary>
		/// NotifyPropertyChanged calls this after every change unless a load is running. Each
		/// constructor sets it to SaveToFile, except the string constructor when its file is
		/// missing; that leaves it null, so changes are never persisted.
		/// </summary>
		[XmlIgnore]
		public Action OnSave { get; set; }

		/// <summary>
		/// Raised before OnSave runs; an empty property name means every property may have changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		[XmlIgnore]
		public SavedSettings SettingsCollection { get; set; }

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (name != value)
				{
					name = value;
					NotifyPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// True when an enabled group has at least one category hidden, and a disabled group's
		/// categories are ignored. With StandardDisplayIsVisible true and only
		/// BuoysBeaconsEtcIsVisible false, the result is true. With StandardDisplayIsVisible false,
		/// the same state gives false unless the other group filters. It is read-only, so
		/// XmlSerializer does not write it.
		/// </summary>
		public bool DisplayIsFiltered
		{
			get
			{
				bool result = false;
				if (standardDisplayIsVisible)
				{
					result = !DryingLineIsVisible || !BuoysBeaconsEtcIsVisible || !BoundariesAndLimitsIsVisible || !ProhibitedAndRestrictedIsVisible || !ChartScaleBoundariesIsVisible || !CautionaryNotesIsVisible || !ShipsRoutingSystemIsVisible || !ArchipelagicSeaLanesIsVisible || !MiscellaneousStandardIsVisible || !UnknownObjectsIsVisible;
				}
				// The second group is checked only when the first found nothing. Its list includes
				// AccuracyIsVisible but not the text or language options.
				if (!result && OtherDisplayIsVisible)
				{
					result = !SpotSoundingsIsVisible || !SubmarineCablesIsVisible || !AllIsolatedDangersIsVisible || !MagneticVariationIsVisible || !DepthContourIsVisible || !SeaBedIsVisible || !TidalIsVisible || !MiscellaneousOtherIsVisible || !AccuracyIsVisible;
				}
				return result;
			}
		}

		public bool StandardDisplayIsVisible
		{
			get
			{
				return standardDisplayIsVisible;
			}
			set
			{
				if (standardDisplayIsVisible != value)
				{
					standardDisplayIsVisible = value;
					// Turning the group on sets all ten of its categories visible through the
					// fields, so no per-category events fire; one empty-name notification then
					// refreshes every binding and saves once. Turning it off leaves the categories
					// as they were, and switching back on discards any earlier per-category
					// choices.
					if (standardDisplayIsVisible)
					{
						dryingLineIsVisible = true;
						buoysBeaconsEtcIsVisible = true;
						boundariesAndLimitsIsVisible = true;
						prohibitedAndRestrictedIsVisible = true;
						chartScaleBoundariesIsVisible = true;
						cautionaryNotesIsVisible = true;
						shipsRoutingSystemIsVisible = true;
						archipelagicSeaLanesIsVisible = true;
						miscellaneousStandardIsVisible = true;
						unknownObjectsIsVisible = true;
						NotifyPropertyChanged(string.Empty);
					}
					else
					{
						NotifyPropertyChanged("StandardDisplayIsVisible");
					}
				}
			}
		}

		public bool DryingLineIsVisible
		{
			get
			{
				return dryingLineIsVisible;
			}
			set
			{
				// Every simple setter here follows the same pattern: an equal value is ignored, so
				// no event fires and the file is not rewritten.
				if (dryingLineIsVisible != value)
				{
					dryingLineIsVisible = value;
					NotifyPropertyChanged("DryingLineIsVisible");
				}
			}
		}

		public bool BuoysBeaconsEtcIsVisible
		{
			get
			{
				return buoysBeaconsEtcIsVisible;
			}
			set
			{
				if (buoysBeaconsEtcIsVisible != value)
				{
					buoysBeaconsEtcIsVisible = value;
					NotifyPropertyChanged("BuoysBeaconsEtcIsVisible");
				}
			}
		}

		public bool BoundariesAndLimitsIsVisible
		{
			get
			{
				return boundariesAndLimitsIsVisible;
			}
			set
			{
				if (boundariesAndLimitsIsVisible != value)
				{
					boundariesAndLimitsIsVisible = value;
					NotifyPropertyChanged("BoundariesAndLimitsIsVisible");
				}
			}
		}

		public bool ProhibitedAndRestrictedIsVisible
		{
			get
			{
				return prohibitedAndRestrictedIsVisible;
			}
			set
			{
				if (prohibitedAndRestrictedIsVisible != value)
				{
					prohibitedAndRestrictedIsVisible = value;
					NotifyPropertyChanged("ProhibitedAndRestrictedIsVisible");
				}
			}
		}

		public bool ChartScaleBoundariesIsVisible
		{
			get
			{
				return chartScaleBoundariesIsVisible;
			}
			set
			{
				if (chartScaleBoundariesIsVisible != value)
				{
					chartScaleBoundariesIsVisible = value;
					NotifyPropertyChanged("ChartScaleBoundariesIsVisible");
				}
			}
		}

		public bool CautionaryNotesIsVisible
		{
			get
			{
				return cautionaryNotesIsVisible;
			}
			set
			{
				if (cautionaryNotesIsVisible != value)
				{
					cautionaryNotesIsVisible = value;
					NotifyPropertyChanged("CautionaryNotesIsVisible");
				}
			}
		}

		public bool ShipsRoutingSystemIsVisible
		{
			get
			{
				return shipsRoutingSystemIsVisible;
			}
			set
			{
				if (shipsRoutingSystemIsVisible != value)
				{
					shipsRoutingSystemIsVisible = value;
					NotifyPropertyChanged("ShipsRoutingSystemIsVisible");
				}
			}
		}

		public bool ArchipelagicSeaLanesIsVisible
		{
			get
			{
				return archipelagicSeaLanesIsVisible;
			}
			set
			{
				if (archipelagicSeaLanesIsVisible != value)
				{
					archipelagicSeaLanesIsVisible = value;
					NotifyPropertyChanged("ArchipelagicSeaLanesIsVisible");
				}
			}
		}

		public bool MiscellaneousStandardIsVisible
		{
			get
			{
				return miscellaneousStandardIsVisible;
			}
			set
			{
				if (miscellaneousStandardIsVisible != value)
				{
					miscellaneousStandardIsVisible = value;
					NotifyPropertyChanged("MiscellaneousStandardIsVisible");
				}
			}
		}

		public bool UnknownObjectsIsVisible
		{
			get
			{
				return unknownObjectsIsVisible;
			}
			set
			{
				if (unknownObjectsIsVisible != value)
				{
					unknownObjectsIsVisible = value;
					NotifyPropertyChanged("UnknownObjectsIsVisible");
				}
			}
		}

		public bool OtherDisplayIsVisible
		{
			get
			{
				return otherDisplayIsVisible;
			}
			set
			{
				if (otherDisplayIsVisible != value)
				{
					otherDisplayIsVisible = value;
					// Turning the group on restores its categories and accuracy to visible, sets
					// ImportantTextIsVisible on, and sets OtherTextIsVisible and
					// DisplayNationalLanguage off, all without separate events. Turning it off
					// changes only this flag.
					if (otherDisplayIsVisible)
					{
						spotSoundingsIsVisible = true;
						submarineCablesIsVisible = true;
						allIsolatedDangersIsVisible = true;
						magneticVariationIsVisible = true;
						depthContourIsVisible = true;
						seaBedIsVisible = true;
						tidalIsVisible = true;
						miscellaneousOtherIsVisible = true;
						importantTextIsVisible = true;
						otherTextIsVisible = false;
						displayNationalLanguage = false;
						accuracyIsVisible = true;
						NotifyPropertyChanged(string.Empty);
					}
					else
					{
						NotifyPropertyChanged("OtherDisplayIsVisible");
					}
				}
			}
		}

		public bool SpotSoundingsIsVisible
		{
			get
			{
				return spotSoundingsIsVisible;
			}
			set
			{
				if (spotSoundingsIsVisible != value)
				{
					spotSoundingsIsVisible = value;
					NotifyPropertyChanged("SpotSoundingsIsVisible");
				}
			}
		}

		public bool SubmarineCablesIsVisible
		{
			get
			{
				return submarineCablesIsVisible;
			}
			set
			{
				if (submarineCablesIsVisible != value)
				{
					submarineCablesIsVisible = value;
					NotifyPropertyChanged("SubmarineCablesIsVisible");
				}
			}
		}

		public bool AllIsolatedDangersIsVisible
		{
			get
			{
				return allIsolatedDangersIsVisible;
			}
			set
			{
				if (AllIsolatedDangersIsVisible != value)
				{
					allIsolatedDangersIsVisible = value;
					NotifyPropertyChanged("AllIsolatedDangersIsVisible");
				}
			}
		}

		public bool MagneticVariationIsVisible
		{
			get
			{
				return magneticVariationIsVisible;
			}
			set
			{
				if (magneticVariationIsVisible != value)
				{
					magneticVariationIsVisible = value;
					NotifyPropertyChanged("MagneticVariationIsVisible");
				}
			}
		}

		public bool DepthContourIsVisible
		{
			get
			{
				return depthContourIsVisible;
			}
			set
			{
				if (depthContourIsVisible != value)
				{
					depthContourIsVisible = value;
					NotifyPropertyChanged("DepthContourIsVisible");
				}
			}
		}

		public bool SeaBedIsVisible
		{
			get
			{
				return seaBedIsVisible;
			}
			set
			{
				if (seaBedIsVisible != value)
				{
					seaBedIsVisible = value;
					NotifyPropertyChanged("SeaBedIsVisible");
				}
			}
		}

		public bool TidalIsVisible
		{
			get
			{
				return tidalIsVisible;
			}
			set
			{
				if (tidalIsVisible != value)
				{
					tidalIsVisible = value;
					NotifyPropertyChanged("TidalIsVisible");
				}
			}
		}

		public bool MiscellaneousOtherIsVisible
		{
			get
			{
				return miscellaneousOtherIsVisible;
			}
			set
			{
				if (miscellaneousOtherIsVisible != value)
				{
					miscellaneousOtherIsVisible = value;
					NotifyPropertyChanged("MiscellaneousOtherIsVisible");
				}
			}
		}

		public bool ImportantTextIsVisible
		{
			get
			{
				return importantTextIsVisible;
			}
			set
			{
				if (importantTextIsVisible != value)
				{
					importantTextIsVisible = value;
					NotifyPropertyChanged("ImportantTextIsVisible");
				}
			}
		}

		public bool OtherTextIsVisible
		{
			get
			{
				return otherTextIsVisible;
			}
			set
			{
				if (otherTextIsVisible != value)
				{
					otherTextIsVisible = value;
					NotifyPropertyChanged("OtherTextIsVisible");
				}
			}
		}

		public bool DisplayNationalLanguage
		{
			get
			{
				return displayNationalLanguage;
			}
			set
			{
				if (displayNationalLanguage != value)
				{
					displayNationalLanguage = value;
					NotifyPropertyChanged("DisplayNationalLanguage");
				}
			}
		}

		public DateTime? ViewingStartDate
		{
			get
			{
				return viewingStartDate;
			}
			set
			{
				// Lifted comparison of nullables: two nulls count as equal, so clearing an already
				// empty date raises nothing and saves nothing.
				if (viewingStartDate != value)
				{
					viewingStartDate = value;
					NotifyPropertyChanged("ViewingStartDate");
				}
			}
		}

		public DateTime? ViewingEndDate
		{
			get
			{
				return viewingEndDate;
			}
			set
			{
				if (viewingEndDate != value)
				{
					viewingEndDate = value;
					NotifyPropertyChanged("ViewingEndDate");
				}
			}
		}

		public bool IsPointPaper
		{
			get
			{
				return isPointPaper;
			}
			set
			{
				if (isPointPaper != value)
				{
					isPointPaper = value;
					NotifyPropertyChanged("IsPointPaper");
				}
			}
		}

		public bool IsAreaSymbolised
		{
			get
			{
				return isAreaSymbolised;
			}
			set
			{
				if (isAreaSymbolised != value)
				{
					isAreaSymbolised = value;
					NotifyPropertyChanged("IsAreaSymbolised");
				}
			}
		}

		public bool DisplayShallowPattern
		{
			get
			{
				return displayShallowPattern;
			}
			set
			{
				if (displayShallowPattern != value)
				{
					displayShallowPattern = value;
					NotifyPropertyChanged("DisplayShallowPattern");
				}
			}
		}

		public bool DisplayOverscale
		{
			get
			{
				return displayOverscale;
			}
			set
			{
				if (displayOverscale != value)
				{
					displayOverscale = value;
					NotifyPropertyChanged("DisplayOverscale");
				}
			}
		}

		public bool AccuracyIsVisible
		{
			get
			{
				return accuracyIsVisible;
			}
			set
			{
				if (accuracyIsVisible != value)
				{
					accuracyIsVisible = value;
					NotifyPropertyChanged("AccuracyIsVisible");
				}
			}
		}

		public bool HighlightInformation
		{
			get
			{
				return highlightInformation;
			}
			set
			{
				if (highlightInformation != value)
				{
					highlightInformation = value;
					NotifyPropertyChanged("HighlightInformation");
				}
			}
		}

		public bool HighlightDocuments
		{
			get
			{
				return highlightDocuments;
			}
			set
			{
				if (highlightDocuments != value)
				{
					highlightDocuments = value;
					NotifyPropertyChanged("HighlightDocuments");
				}
			}
		}

		public bool HighlightDateDependent
		{
			get
			{
				return highlightDateDependent;
			}
			set
			{
				if (highlightDateDependent != value)
				{
					highlightDateDependent = value;
					NotifyPropertyChanged("HighlightDateDependent");
				}
			}
		}

		public bool HighlightReviewUpdates
		{
			get
			{
				return highlightReviewUpdates;
			}
			set
			{
				if (highlightReviewUpdates != value)
				{
					highlightReviewUpdates = value;
					NotifyPropertyChanged("HighlightReviewUpdates");
				}
			}
		}

		public bool ShallowWaterDangersIsVisible
		{
			get
			{
				return shallowWaterDangersIsVisible;
			}
			set
			{
				if (shallowWaterDangersIsVisible != value)
				{
					shallowWaterDangersIsVisible = value;
					NotifyPropertyChanged("ShallowWaterDangersIsVisible");
				}
			}
		}

		public bool DisableScaminOverride
		{
			get
			{
				return disableScaminOverride;
			}
			set
			{
				if (disableScaminOverride != value)
				{
					disableScaminOverride = value;
					NotifyPropertyChanged("DisableScaminOverride");
				}
			}
		}

		public bool FullLightLinesIsVisible
		{
			get
			{
				return fullLightLinesIsVisible;
			}
			set
			{
				if (fullLightLinesIsVisible != value)
				{
					fullLightLinesIsVisible = value;
					NotifyPropertyChanged("FullLightLinesIsVisible");
				}
			}
		}

		/// <summary>
		/// Reads the settings object held by AppConfig.Current, not this instance, so on any other
		/// instance it reflects the global values. True when at least one of twelve area highlight
		/// flags is off. HighlightUserDefinedAreasToBeAvoided and HighlightNavigationalHazard are
		/// not part of the test. Being read-only, it is not serialized.
		/// </summary>
		public bool IsProhibitedAreaDisplayOff => !AppConfig.Current.CurrentUserControlSettings.HighlightTrafficSeparationZone || !AppConfig.Current.CurrentUserControlSettings.HighlightInshoreTrafficZone || !AppConfig.Current.CurrentUserControlSettings.HighlightRestrictedArea || !AppConfig.Current.CurrentUserControlSettings.HighlightCautionArea || !AppConfig.Current.CurrentUserControlSettings.HighlightOffshoreProductionArea || !AppConfig.Current.CurrentUserControlSettings.HighlightAreasToBeAvoided || !AppConfig.Current.CurrentUserControlSettings.HighlightMilitaryPracticeArea || !AppConfig.Current.CurrentUserControlSettings.HighlightSeaplaneLandingArea || !AppConfig.Current.CurrentUserControlSettings.HighlightSubmarineTransitLane || !AppConfig.Current.CurrentUserControlSettings.HighlightAnchorageArea || !AppConfig.Current.CurrentUserControlSettings.HighlightMarineFarm || !AppConfig.Current.CurrentUserControlSettings.HighlightPSSA;

		public bool HighlightTrafficSeparationZone
		{
			get
			{
				return highlightTrafficSeparationZone;
			}
			set
			{
				if (highlightTrafficSeparationZone != value)
				{
					highlightTrafficSeparationZone = value;
					NotifyPropertyChanged("HighlightTrafficSeparationZone");
				}
			}
		}

		public bool HighlightInshoreTrafficZone
		{
			get
			{
				return highlightInshoreTrafficZone;
			}
			set
			{
				if (highlightInshoreTrafficZone != value)
				{
					highlightInshoreTrafficZone = value;
					NotifyPropertyChanged("HighlightInshoreTrafficZone");
				}
			}
		}

		public bool HighlightRestrictedArea
		{
			get
			{
				return highlightRestrictedArea;
			}
			set
			{
				if (highlightRestrictedArea != value)
				{
					highlightRestrictedArea = value;
					NotifyPropertyChanged("HighlightRestrictedArea");
				}
			}
		}

		public bool HighlightCautionArea
		{
			get
			{
				return highlightCautionArea;
			}
			set
			{
				if (highlightCautionArea != value)
				{
					highlightCautionArea = value;
					NotifyPropertyChanged("HighlightCautionArea");
				}
			}
		}

		public bool HighlightOffshoreProductionArea
		{
			get
			{
				return highlightOffshoreProductionArea;
			}
			set
			{
				if (highlightOffshoreProductionArea != value)
				{
					highlightOffshoreProductionArea = value;
					NotifyPropertyChanged("HighlightOffshoreProductionArea");
				}
			}
		}

		public bool HighlightAreasToBeAvoided
		{
			get
			{
				return highlightAreasToBeAvoided;
			}
			set
			{
				if (highlightAreasToBeAvoided != value)
				{
					highlightAreasToBeAvoided = value;
					NotifyPropertyChanged("HighlightAreasToBeAvoided");
				}
			}
		}

		public bool HighlightUserDefinedAreasToBeAvoided
		{
			get
			{
				return highlightUserDefinedAreasToBeAvoided;
			}
			set
			{
				if (highlightUserDefinedAreasToBeAvoided != value)
				{
					highlightUserDefinedAreasToBeAvoided = value;
					NotifyPropertyChanged("HighlightUserDefinedAreasToBeAvoided");
				}
			}
		}

		public bool HighlightMilitaryPracticeArea
		{
			get
			{
				return highlightMilitaryPracticeArea;
			}
			set
			{
				if (highlightMilitaryPracticeArea != value)
				{
					highlightMilitaryPracticeArea = value;
					NotifyPropertyChanged("HighlightMilitaryPracticeArea");
				}
			}
		}

		public bool HighlightSeaplaneLandingArea
		{
			get
			{
				return highlightSeaplaneLandingArea;
			}
			set
			{
				if (highlightSeaplaneLandingArea != value)
				{
					highlightSeaplaneLandingArea = value;
					NotifyPropertyChanged("HighlightSeaplaneLandingArea");
				}
			}
		}

		public bool HighlightSubmarineTransitLane
		{
			get
			{
				return highlightSubmarineTransitLane;
			}
			set
			{
				if (highlightSubmarineTransitLane != value)
				{
					highlightSubmarineTransitLane = value;
					NotifyPropertyChanged("HighlightSubmarineTransitLane");
				}
			}
		}

		public bool HighlightAnchorageArea
		{
			get
			{
				return highlightAnchorageArea;
			}
			set
			{
				if (highlightAnchorageArea != value)
				{
					highlightAnchorageArea = value;
					NotifyPropertyChanged("HighlightAnchorageArea");
				}
			}
		}

		public bool HighlightMarineFarm
		{
			get
			{
				return highlightMarineFarm;
			}
			set
			{
				if (highlightMarineFarm != value)
				{
					highlightMarineFarm = value;
					NotifyPropertyChanged("HighlightMarineFarm");
				}
			}
		}

		public bool HighlightPSSA
		{
			get
			{
				return highlightPSSA;
			}
			set
			{
				if (highlightPSSA != value)
				{
					highlightPSSA = value;
					NotifyPropertyChanged("HighlightPSSA");
				}
			}
		}

		/// <summary>
		/// DisplayHazardIndication uses this as the last check for points, lines and non-RESARE
		/// areas. That check tests the label against ENCValidator's alwaysTest and
		/// checkForIsolatedHazard sets.
		/// </summary>
		public bool HighlightNavigationalHazard
		{
			get
			{
				return highlightNavigationalHazard;
			}
			set
			{
				if (highlightNavigationalHazard != value)
				{
					highlightNavigationalHazard = value;
					NotifyPropertyChanged("HighlightNavigationalHazard");
				}
			}
		}

		/// <summary>
		/// A plain new UserControlSettings() binds here rather than to the bool overload. It loads
		/// the default file, creating it from the field defaults if absent. XmlSerializer also runs
		/// this constructor while deserializing, so inside a load the nested LoadFromFile call
		/// returns at once because of the static guard.
		/// </summary>
		public UserControlSettings()
		{
			LoadFromFile(FileName);
			OnSave = SaveToFile;
		}

		/// <summary>
		/// Passing false skips the file, giving an instance with field defaults that still saves to
		/// the default path on its first change.
		/// </summary>
		public UserControlSettings(bool loadFromFile = true)
		{
			if (loadFromFile)
			{
				LoadFromFile(FileName);
			}
			OnSave = SaveToFile;
		}

		/// <summary>
		/// Only an existing file is adopted. If it is missing, FileName keeps the default path,
		/// nothing is loaded and OnSave stays null.
		/// </summary>
		public UserControlSettings(string fileName)
		{
			if (File.Exists(fileName))
			{
				FileName = fileName;
				LoadFromFile(FileName);
				OnSave = SaveToFile;
			}
		}

		/// <summary>
		/// Writes the whole object to FileName, creating the folder first; FileMode.Create
		/// truncates an existing file.
		/// </summary>
		public void SaveToFile()
		{
			try
			{
				if (!Directory.Exists(Path.GetDirectoryName(FileName)))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(FileName));
				}
				FileStream fileStream = new FileStream(FileName, FileMode.Create);
				WriteToStream(fileStream);
				fileStream.Close();
			}
			catch (UnauthorizedAccessException ex)
			{
				string customMessage = $"Error writing routing config. ERROR:{ex.Message}";
				ExceptionHandler exceptionHandler = new ExceptionHandler(ex, customMessage);
			}
		}

		/// <summary>
		/// Shared by every instance, not kept per object. While any LoadFromFile runs, other loads
		/// return immediately and NotifyPropertyChanged skips saving on all instances.
		/// </summary>
		private static bool isLoadingFromFile = false;

		public void LoadFromFile(string fileName)
		{
			// Re-entry guard. The instance that XmlSerializer creates inside ReadFromStream runs
			// the parameterless constructor, which calls LoadFromFile again; returning here stops
			// a recursive read of the file.
			if (isLoadingFromFile)
			{
				return;
			}
			isLoadingFromFile = true;
			try
			{
				new FileInfo(fileName);
				if (File.Exists(fileName))
				{
					// A read failure is reported and the method returns without saving, so an
					// unreadable file stays in place and is not overwritten with defaults.
					try
					{
						FileStream fileStream = new FileStream(fileName, FileMode.Open);
						ReadFromStream(fileStream);
						fileStream.Close();
						return;
					}
					catch (Exception error)
					{
						ExceptionHandler exceptionHandler = new ExceptionHandler(error);
						return;
					}
				}
				// Reached only when the file is missing: it writes the current values, normally
				// the field defaults, to create the file. The flag blocks only the indirect save
				// through NotifyPropertyChanged, not this direct call.
				SaveToFile();
			}
			finally
			{
				// Runs on every exit, including the early returns above, so the flag can't stay
				// set after a load.
				isLoadingFromFile = false;
			}
		}

		/// <summary>
		/// Does nothing when the file is absent; a failed delete is reported, not thrown.
		/// </summary>
		public void DeleteFile()
		{
			if (!File.Exists(FileName))
			{
				return;
			}
			try
			{
				File.Delete(FileName);
			}
			catch (Exception error)
			{
				ExceptionHandler exceptionHandler = new ExceptionHandler(error);
			}
		}

		/// <summary>
		/// Deserializes a complete second instance and copies its values into this one, so existing
		/// PropertyChanged subscribers and OnSave stay attached. FileName, OnSave,
		/// SettingsCollection and OnDisplayHazardIndication are not copied.
		/// </summary>
		public override void ReadFromStream(Stream fs)
		{
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(UserControlSettings));
				UserControlSettings userControlSettings = (UserControlSettings)xmlSerializer.Deserialize(fs);
				// Fields are written directly, bypassing setters, so the group setters' cascades
				// don't run and no per-property events fire.
				name = userControlSettings.Name;
				standardDisplayIsVisible = userControlSettings.StandardDisplayIsVisible;
				dryingLineIsVisible = userControlSettings.DryingLineIsVisible;
				buoysBeaconsEtcIsVisible = userControlSettings.BuoysBeaconsEtcIsVisible;
				boundariesAndLimitsIsVisible = userControlSettings.BoundariesAndLimitsIsVisible;
				prohibitedAndRestrictedIsVisible = userControlSettings.ProhibitedAndRestrictedIsVisible;
				chartScaleBoundariesIsVisible = userControlSettings.ChartScaleBoundariesIsVisible;
				cautionaryNotesIsVisible = userControlSettings.CautionaryNotesIsVisible;
				shipsRoutingSystemIsVisible = userControlSettings.ShipsRoutingSystemIsVisible;
				archipelagicSeaLanesIsVisible = userControlSettings.ArchipelagicSeaLanesIsVisible;
				miscellaneousStandardIsVisible = userControlSettings.MiscellaneousStandardIsVisible;
				unknownObjectsIsVisible = userControlSettings.UnknownObjectsIsVisible;
				otherDisplayIsVisible = userControlSettings.OtherDisplayIsVisible;
				spotSoundingsIsVisible = userControlSettings.SpotSoundingsIsVisible;
				submarineCablesIsVisible = userControlSettings.SubmarineCablesIsVisible;
				allIsolatedDangersIsVisible = userControlSettings.AllIsolatedDangersIsVisible;
				magneticVariationIsVisible = userControlSettings.MagneticVariationIsVisible;
				depthContourIsVisible = userControlSettings.DepthContourIsVisible;
				seaBedIsVisible = userControlSettings.SeaBedIsVisible;
				tidalIsVisible = userControlSettings.TidalIsVisible;
				miscellaneousOtherIsVisible = userControlSettings.MiscellaneousOtherIsVisible;
				importantTextIsVisible = userControlSettings.ImportantTextIsVisible;
				otherTextIsVisible = userControlSettings.OtherTextIsVisible;
				displayNationalLanguage = userControlSettings.DisplayNationalLanguage;
				// These two go through their setters, so each raises its own event and, outside a
				// load, triggers a save.
				ViewingStartDate = userControlSettings.ViewingStartDate;
				ViewingEndDate = userControlSettings.ViewingEndDate;
				isPointPaper = userControlSettings.IsPointPaper;
				isAreaSymbolised = userControlSettings.IsAreaSymbolised;
				displayShallowPattern = userControlSettings.DisplayShallowPattern;
				accuracyIsVisible = userControlSettings.AccuracyIsVisible;
				displayOverscale = userControlSettings.displayOverscale;
				highlightInformation = userControlSettings.HighlightInformation;
				highlightDocuments = userControlSettings.HighlightDocuments;
				highlightDateDependent = userControlSettings.HighlightDateDependent;
				highlightReviewUpdates = userControlSettings.HighlightReviewUpdates;
				shallowWaterDangersIsVisible = userControlSettings.ShallowWaterDangersIsVisible;
				disableScaminOverride = userControlSettings.DisableScaminOverride;
				fullLightLinesIsVisible = userControlSettings.FullLightLinesIsVisible;
				highlightTrafficSeparationZone = userControlSettings.HighlightTrafficSeparationZone;
				highlightInshoreTrafficZone = userControlSettings.HighlightInshoreTrafficZone;
				highlightRestrictedArea = userControlSettings.HighlightRestrictedArea;
				highlightCautionArea = userControlSettings.HighlightCautionArea;
				highlightOffshoreProductionArea = userControlSettings.HighlightOffshoreProductionArea;
				highlightAreasToBeAvoided = userControlSettings.HighlightAreasToBeAvoided;
				highlightUserDefinedAreasToBeAvoided = userControlSettings.HighlightUserDefinedAreasToBeAvoided;
				highlightMilitaryPracticeArea = userControlSettings.HighlightMilitaryPracticeArea;
				highlightSeaplaneLandingArea = userControlSettings.HighlightSeaplaneLandingArea;
				highlightSubmarineTransitLane = userControlSettings.HighlightSubmarineTransitLane;
				highlightAnchorageArea = userControlSettings.HighlightAnchorageArea;
				highlightMarineFarm = userControlSettings.HighlightMarineFarm;
				highlightPSSA = userControlSettings.HighlightPSSA;
				highlightNavigationalHazard = userControlSettings.HighlightNavigationalHazard;
				// One empty-name notification afterwards refreshes all bindings. Outside
				// LoadFromFile it also saves, writing back what was just read.
				NotifyPropertyChanged(string.Empty);
			}
			catch (Exception ex)
			{
				// A deserialize failure is reported and leaves this instance's values as they
				// were.
				string customMessage = $"Error reading user control settings. ERROR:{ex.Message}";
				ExceptionHandler exceptionHandler = new ExceptionHandler(ex, customMessage);
			}
		}

		/// <summary>
		/// Fallback classifier for inputs that are not Feature instances; when it is null, such
		/// inputs are never highlighted.
		/// </summary>
		[XmlIgnore]
		public OnDisplayHazardIndication OnDisplayHazardIndication;

		/// <summary>
		/// Decides whether a feature gets a hazard highlight. A Feature is classified by its object
		/// label, and its geometry picks which highlight flags apply. In each if-else chain, the
		/// first matching branch decides the result. Anything that is not a Feature goes to
		/// OnDisplayHazardIndication.
		/// </summary>
		public bool DisplayHazardIndication(IFeature iFeature)
		{
			bool result = false;
			Feature feature = iFeature as Feature;
			if (feature != null)
			{
				// RTPCBD is handled before geometry and ignores every highlight flag. It is
				// highlighted only when its APPLIC text contains "virtual aton", compared in lower
				// case.
				if (feature.GeoObjectLabel == GeoObjectLabel.RTPCBD)
				{
					result = feature.GetStringAttribute(IHOAttribute.APPLIC).ToLower().Contains("Virtual AtoN".ToLower());
				}
				else
				{
					switch (feature.GeometricPrimitive)
					{
					case GeometricPrimitive.point:
					{
						GeoObjectLabel geoObjectLabel = feature.GeoObjectLabel;
						// Points honor five area flags. If the label matches but its flag is off,
						// the chain falls through. A CTNARE point with HighlightCautionArea off is
						// still highlighted when HighlightNavigationalHazard is on and CTNARE is
						// in one of ENCValidator's sets.
						if (HighlightCautionArea && geoObjectLabel == GeoObjectLabel.CTNARE)
						{
							result = true;
						}
						else if (HighlightMilitaryPracticeArea && geoObjectLabel == GeoObjectLabel.MIPARE)
						{
							result = true;
						}
						else if (HighlightSeaplaneLandingArea && geoObjectLabel == GeoObjectLabel.SEAARE)
						{
							result = true;
						}
						else if (HighlightAnchorageArea && geoObjectLabel == GeoObjectLabel.ACHARE)
						{
							result = true;
						}
						else if (HighlightMarineFarm && geoObjectLabel == GeoObjectLabel.MARCUL)
						{
							result = true;
						}
						else if (HighlightNavigationalHazard)
						{
							result = ENCValidator.alwaysTest.Contains(geoObjectLabel) || ENCValidator.checkForIsolatedHazard.Contains(geoObjectLabel);
						}
						break;
					}
					case GeometricPrimitive.line:
					{
						GeoObjectLabel geoObjectLabel = feature.GeoObjectLabel;
						// Lines honor only the marine farm flag and the navigational hazard
						// fallback.
						if (HighlightMarineFarm && geoObjectLabel == GeoObjectLabel.MARCUL)
						{
							result = true;
						}
						else if (HighlightNavigationalHazard)
						{
							result = ENCValidator.alwaysTest.Contains(geoObjectLabel) || ENCValidator.checkForIsolatedHazard.Contains(geoObjectLabel);
						}
						break;
					}
					case GeometricPrimitive.area:
					{
						GeoObjectLabel geoObjectLabel = feature.GeoObjectLabel;
						// RESARE areas are decided here and never reach the navigational hazard
						// fallback. RESTRN and CATREA start at 0.0 and are read by reference.
						if (geoObjectLabel == GeoObjectLabel.RESARE)
						{
							double restriction = 0.0;
							feature.GetDoubleAttribute(IHOAttribute.RESTRN, ref restriction);
							double categoryOfRestrictedArea = 0.0;
							feature.GetDoubleAttribute(IHOAttribute.CATREA, ref categoryOfRestrictedArea);
							// Checked in order: a RESTRN of 14.0 goes with
							// HighlightAreasToBeAvoided, and a CATREA of 28.0 goes with
							// HighlightPSSA. HighlightRestrictedArea covers only areas with
							// neither value. For example, RESTRN 14.0 with
							// HighlightAreasToBeAvoided off and HighlightRestrictedArea on returns
							// false. With none of the three flags on, result stays false.
							if (HighlightAreasToBeAvoided && restriction == 14.0)
							{
								return restriction == 14.0;
							}
							if (HighlightPSSA && categoryOfRestrictedArea == 28.0)
							{
								return result = categoryOfRestrictedArea == 28.0;
							}
							if (HighlightRestrictedArea)
							{
								return restriction != 14.0 && categoryOfRestrictedArea != 28.0;
							}
						}
						else if (HighlightTrafficSeparationZone && geoObjectLabel == GeoObjectLabel.TSEZNE)
						{
							result = true;
						}
						else if (HighlightInshoreTrafficZone && geoObjectLabel == GeoObjectLabel.ISTZNE)
						{
							result = true;
						}
						else if (HighlightCautionArea && geoObjectLabel == GeoObjectLabel.CTNARE)
						{
							result = true;
						}
						else if (HighlightOffshoreProductionArea && geoObjectLabel == GeoObjectLabel.OFSPLF)
						{
							result = true;
						}
						else if (HighlightSeaplaneLandingArea && geoObjectLabel == GeoObjectLabel.SEAARE)
						{
							result = true;
						}
						else if (HighlightSubmarineTransitLane && geoObjectLabel == GeoObjectLabel.SUBTLN)
						{
							result = true;
						}
						else if (HighlightAnchorageArea && geoObjectLabel == GeoObjectLabel.ACHARE)
						{
							result = true;
						}
						else if (HighlightMarineFarm && geoObjectLabel == GeoObjectLabel.MARCUL)
						{
							result = true;
						}
						else if (HighlightMilitaryPracticeArea && geoObjectLabel == GeoObjectLabel.MIPARE)
						{
							result = true;
						}
						else if (geoObjectLabel == GeoObjectLabel.DWRTPT)
						{
							result = true;
						}
						else if (HighlightNavigationalHazard)
						{
							result = ENCValidator.alwaysTest.Contains(geoObjectLabel) || ENCValidator.checkForIsolatedHazard.Contains(geoObjectLabel);
						}
						break;
					}
					// Any geometry other than point, line or area is always highlighted.
					default:
						result = true;
						break;
					}
				}
			}
			else if (OnDisplayHazardIndication != null)
			{
				// A null input also lands here, because the as cast gives null, so the callback
				// receives null.
				result = OnDisplayHazardIndication(iFeature);
			}
			return result;
		}

		/// <summary>
		/// Listeners are told first, then OnSave persists the change unless a load is in progress.
		/// With no argument, CallerMemberName fills in the calling member's name. Exceptions from
		/// handlers or from saving are caught and reported here, so a setter does not throw them.
		/// </summary>
		public void NotifyPropertyChanged([CallerMemberName] string info = null)
		{
			try
			{
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(info));
				}
				// Skipped during loads, so neither the values ReadFromStream copies in nor the
				// setters XmlSerializer runs on its temporary instance write the file mid-read.
				if (!isLoadingFromFile)
				{
					if (OnSave != null)
					{
						OnSave();
					}
				}
			}
			catch (Exception exc)
			{
				new ExceptionHandler(exc, "Error saving user control settings");
			}
		}
	}
}
