/*
 * Builds HTML report text for AIS, ARPA and waypoint targets, hazard annotations, ENC cells and
 * S-57 or S-101 chart features, and turns several of these reports into WPF FlowDocuments. Each
 * body builder appends one "<b>Label: </b>value <br/>" line per field to a StringBuilder, putting
 * MissingValueText in place of an empty value. The public wrappers can put a styled header, taken
 * from application resources, in front of the body. The FlowDocument variants pass the finished
 * HTML through HtmlToXamlConverter and then XamlReader.Parse. The static members Settings,
 * LookUpS57Cell and ProcessS101Feature are shared by every call and must be set before the methods
 * that read them run.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.Data.ValueConverters;
using Drasavo.IO.NMEA.AIS;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.UI.Utils.HelperClasses;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100;
using Quamero.Data.S101;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Documents;
using System.Windows.Markup;
using Quamero.Data.IHO.Data;

namespace Drasavo.UI.Utils.Reporting
{
	/// <summary>
	/// All members are static, so the configuration fields below act as process-wide state that
	/// every report reads; changing one changes later output for every caller.
	/// </summary>
	public static class ReportGenerator
	{
		/// <summary>
		/// Placeholder text for an empty value. Its trailing space plus the two spaces in each
		/// template become one run of whitespace, which HTML rendering collapses.
		/// </summary>
		private const string MissingValueText = "Missing ";
		/// <summary>
		/// Checked for null only in the ENC summary. The feature report
		/// (ShowCatCAttributesForSearch) and LookUpPath (RootDataFolder) read it directly, so it
		/// must be assigned before either runs.
		/// </summary>
		public static IPlanValitorSettings Settings;
		private	static Drasavo.UI.PlanValidation.ValueConverters.DateTimeConverter       dateTimeConverter  = new Drasavo.UI.PlanValidation.ValueConverters.DateTimeConverter();
		/// <summary>
		/// The latitude and longitude converters are called directly as Convert(position, null,
		/// null, null), outside any binding, with only the position argument filled in.
		/// </summary>
		private	static Drasavo.UI.PlanValidation.ValueConverters.LatitudeConverter        latitudeConverter  = new Drasavo.UI.PlanValidation.ValueConverters.LatitudeConverter();
		private	static Drasavo.UI.PlanValidation.ValueConverters.LongitudeConverter       longitudeConverter = new Drasavo.UI.PlanValidation.ValueConverters.LongitudeConverter();
		/// <summary>
		/// Delegate that maps a feature to its cell, called in RetrieveFullFileName. When it is
		/// unset or yields no cell, file references fall back to a search of the AVCS ENC_ROOT
		/// tree. GenerateFeatureDescription only tests it for null.
		/// </summary>
		public	static Drasavo.Data.ENC.LookUpS57Cell											   LookUpS57Cell { get; set; }

		public static System.Windows.Documents.FlowDocument GenerateReportFlowDoc(string html)
		{
			// The result of XamlReader.Parse is cast to FlowDocument. If the converted XAML has
			// any other root element, an InvalidCastException is thrown.
			return (System.Windows.Documents.FlowDocument)XamlReader.Parse(HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml(html, true));
		}


		/// <summary>
		///  Method to generate the the ais report flow document.
		/// </summary>
		/// <param name="target">Target set.</param>
		/// <returns>Flow document.</returns>
		public static System.Windows.Documents.FlowDocument GenerateAISReportFlowDoc(IAISTarget target)
		{
			// The interface is cast to the concrete AISTarget, so any other IAISTarget
			// implementation throws here. No header is requested, so the document holds only the
			// labelled field lines, with no title or style block.
			return ReportGenerator.GenerateReportFlowDoc(GenerateAISReport((AISTarget)target, false));
		}


		/// <summary>
		///  Method to generate ais report
		/// </summary>
		/// <param name="target">AIS target set.</param>
		/// <param name="includeHeader">Bool to check header.</param>
		/// <returns> report. </returns>
		public static string GenerateAISReport(AISTarget target, bool includeHeader = true)
		{
			string result = string.Empty;

			// With the default true, the text starts with the HTML head, the style block and the
			// opening BODY and H1 tags. Pass false to get only the field lines.
			if (includeHeader)
			{
				result = GenerateHTMLReportHeader("AIS Vessel Details");
			}

			// The body is appended after the header. A null target fails inside the body builder,
			// which reads its properties without a check.
			result += GenerateAISReportBodyHTML(target);

			return result;
		}

		/// <summary>
		///  Method to generate arpa report
		/// </summary>
		/// <param name="includeHeader">Bool to check header.</param>
		/// <returns> report. </returns>
		public static string GenerateARPAReport(ARPATarget target, bool includeHeader = true)
		{
			string result = string.Empty;

			if (includeHeader)
			{
				// Same header-then-body pattern as the AIS report, with its own title.
				result = GenerateHTMLReportHeader("ARPA Target Details");
			}

			result += GenerateARPAReportBodyHTML(target);

			return result;
		}


		/// <summary>
		///  Method to generate waypoint report
		/// </summary>
		/// <param name="includeHeader">Bool to check header.</param>
		/// <returns> report. </returns>
		public static string GenerateWaypointReport(WaypointTarget target, bool includeHeader = true)
		{
			string result = string.Empty;

			if (includeHeader)
			{
				// Same pattern again. The waypoint body adds the free-text notes after the
				// position.
				result = GenerateHTMLReportHeader("Waypoint Target Details");
			}

			result += GenerateWaypointReportBodyHTML(target);

			return result;
		}

		/// <summary>
		///  Method to generate content for report body html.
		/// </summary>
		/// <param name="target">AIS target set.</param>
		/// <returns>Description for ais report body html.</returns>
		private static string GenerateAISReportBodyHTML(AISTarget target)
		{
			// Fields are written in a fixed display order. Environment.NewLine lines only space
			// out the HTML source; <br/> produces the visible breaks, and the AIS body has no
			// paragraph tags of its own.
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

			if (string.IsNullOrEmpty(target.BearingFormatted))
			{
				stringBuilder.AppendLine($"<b>Bearing: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>Bearing: </b>{target.BearingFormatted}  <br/>");
			}

			// The emptiness test uses Range's own string form, but the printed text is
			// RangeFormated. If Range is a nullable without a value, ToString gives "" and the
			// placeholder is printed.
			if (string.IsNullOrEmpty(target.Range.ToString()))
			{
				stringBuilder.AppendLine($"<b>Range: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>Range: </b>{target.RangeFormated}  <br/>");
			}

			// The intercept course line appears only for intercept targets, and no placeholder is
			// written when it is missing.
			if (target.IsInterceptTarget && !string.IsNullOrEmpty(target.InterceptCourseFormatted.ToString()))
			{
				stringBuilder.AppendLine($"<b>Intercept Course: </b>{target.InterceptCourseFormatted}  <br/>");
			}

			// COG, SOG, HDG, ROT and TCPA all follow the Range pattern: the raw value is tested
			// and the formatted text is printed.
			if (string.IsNullOrEmpty(target.COG.ToString()))
			{
				stringBuilder.AppendLine($"<b>COG: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>COG: </b>{target.COGFormatted}  <br/>");
			}

			if (string.IsNullOrEmpty(target.SOG.ToString()))
			{
				stringBuilder.AppendLine($"<b>SOG: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>SOG: </b>{target.SOGFormatted}  <br/>");
			}

			if (string.IsNullOrEmpty(target.HDG.ToString()))
			{
				stringBuilder.AppendLine($"<b>HDG: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>HDG: </b>{target.HDGFormatted}  <br/>");
			}

			if (string.IsNullOrEmpty(target.ROT.ToString()))
			{
				stringBuilder.AppendLine($"<b>ROT: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>ROT: </b>{target.ROTFormatted}  <br/>");
			}

			if (string.IsNullOrEmpty(target.CPAFormated))
			{
				stringBuilder.AppendLine($"<b>CPA: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>CPA: </b>{target.CPAFormated}  <br/>");
			}


			if (string.IsNullOrEmpty(target.TCPA.ToString()))
			{
				stringBuilder.AppendLine($"<b>TCPA: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>TCPA: </b>{target.TCPAFormated}  <br/>");
			}

			// Latitude and longitude are always written, with no missing-value check, from
			// Fix.GeogPosition through the shared converters.
			stringBuilder.AppendLine($"<b>Latitude: </b>{latitudeConverter.Convert(target.Fix.GeogPosition, null, null, null)}  <br/>");
			stringBuilder.AppendLine($"<b>Longitude: </b>{longitudeConverter.Convert(target.Fix.GeogPosition, null, null, null)}  <br/>");
			stringBuilder.AppendLine(Environment.NewLine);

			if (string.IsNullOrEmpty(target.CallSign))
			{
				stringBuilder.AppendLine($"<b>Call Sign: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>Call Sign: </b>{target.CallSign}  <br/>");
			}

			// A null ImoNumber gives the placeholder; any other value is printed through its
			// ToString.
			if (target.ImoNumber == null)
			{
				stringBuilder.AppendLine($"<b>IMO: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>IMO: </b>{target.ImoNumber.ToString()}  <br/>");
			}

			// Both dimensions are printed only when both are positive. For example, Length 120
			// with Beam 0 prints neither line and no placeholder.
			if (target.Length > 0 && target.Beam > 0)
			{
				stringBuilder.AppendLine($"<b>Length: </b>{target.Length} m  <br/>");
				stringBuilder.AppendLine($"<b>Beam: </b>{target.Beam} m <br/>");
			}

			if (string.IsNullOrEmpty(target.Draught.ToString()))
			{
				stringBuilder.AppendLine($"<b>Draught: </b>{MissingValueText} <br/>");
			}
			else
			{
				// The custom format "00.0" pads to two integer digits and one decimal, so 7.2
				// becomes "07.2" and 12.34 becomes "12.3".
				stringBuilder.AppendLine($"<b>Draught: </b>{target.Draught:00.0} m <br/>");
			}

			// Altitude is shown only when strictly between 0 and 4095. A value of 0, 4095 or more,
			// or a negative value, writes no line at all.
			if (target.Altitude > 0 && target.Altitude < 4095)
			{
				stringBuilder.AppendLine($"<b>Altitude: </b>{target.Altitude} <br/>");
			}

			if (string.IsNullOrEmpty(target.Class))
			{
				stringBuilder.AppendLine($"<b>Class: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>Class: </b>{target.Class}  <br/>");
			}

			if (string.IsNullOrEmpty(target.Destination))
			{
				stringBuilder.AppendLine($"<b>Destination: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>Destination: </b>{target.Destination}  <br/>");
			}

			if (target.ETA == null)
			{
				stringBuilder.AppendLine($"<b>ETA: </b>{MissingValueText}  <br/>");
			}
			else
			{
				// Convert.ToDateTime accepts the boxed or nullable ETA. Month abbreviations under
				// "MMM" follow the current culture.
				stringBuilder.AppendLine($"<b>ETA: </b>{Convert.ToDateTime(target.ETA).ToString("dd-MMM-yyyy HH:mm:ss")}  <br/>");
			}

			// The display-name lookup may return an empty string for the cargo value, and in that
			// case the placeholder is written instead.
			string cargoString = ValueConverter.EnumToDisplayNameConverter(target.CargoCategory, typeof(CargoCategory));
			if (string.IsNullOrEmpty(cargoString))
			{
				stringBuilder.AppendLine($"<b>Cargo category: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>Cargo category: </b>{cargoString}  <br/>");
			}

			if (target.IsAidToNavigation)
			{
				// For aids to navigation, each sum is printed only when both of its addends are
				// positive. For example, A = 10 and B = 5 prints 15 m, while A = 0 prints no
				// length line.
				if (target.A > 0 && target.B > 0)
				{
					stringBuilder.AppendLine($"<b>Length (A + B): </b>{target.A + target.B} m  <br/>");
				}

				if (target.C > 0 && target.D > 0)
				{
					stringBuilder.AppendLine($"<b>Beam (C + D): </b>{target.C + target.D} m  <br/>");
				}
			}

			stringBuilder.AppendLine(Environment.NewLine);

			// ShipType is cast to the ShipType enum before lookup, so an undefined number is
			// passed on as an unnamed enum value.
			string shipTypeString = ValueConverter.EnumToDisplayNameConverter((ShipType)target.ShipType, typeof(ShipType));

			if (string.IsNullOrEmpty(shipTypeString))
			{
				stringBuilder.AppendLine($"<b>Ship Type: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>Ship Type: </b>{shipTypeString}  <br/>");
			}

			// Navigation status exists only on CommonNavigationalBlock data. For other message
			// types the line is left out entirely rather than shown as missing.
			if (target.Data is CommonNavigationalBlock)
			{
				var data = (CommonNavigationalBlock)target.Data;
				string navStatusText = ValueConverter.EnumToDisplayNameConverter(data.NavigationStatus, typeof(NavigationStatus));
				if (string.IsNullOrEmpty(navStatusText))
				{
					stringBuilder.AppendLine($"<b>Navigation Status: </b>{MissingValueText}  <br/>");
				}
				else
				{
					stringBuilder.AppendLine($"<b>Navigation Status: </b>{navStatusText}  <br/>");
				}
			}

			if (string.IsNullOrEmpty(target.Fix.FixQuality))
			{
				stringBuilder.AppendLine($"<b>Quality: </b>{MissingValueText}  <br/>");
			}
			else
			{
				stringBuilder.AppendLine($"<b>Quality: </b>{target.Fix.FixQuality}  <br/>");
			}

			// The same type test is repeated so that Source follows Quality in the display order.
			if (target.Data is CommonNavigationalBlock)
			{
				var data = (CommonNavigationalBlock)target.Data;
				if (string.IsNullOrEmpty(data.Source))
				{
					stringBuilder.AppendLine($"<b>Source: </b>{MissingValueText}  <br/>");
				}
				else
				{
					stringBuilder.AppendLine($"<b>Source: </b>{data.Source}  <br/>");
				}
			}

			stringBuilder.AppendLine(Environment.NewLine);

			// Building the report calls MarkAsRead on the target, so generating this text changes
			// the target's state on every call that includes a safety message.
			if (!string.IsNullOrEmpty(target.SafetyMessage))
			{
				stringBuilder.AppendLine($"<b>Safety Message ({target.SafteyMessageType}): </b>{target.SafetyMessage}  <br/>");
				stringBuilder.AppendLine($"<b>Safety Message Received: </b>{target.SafetyMessageReceivedAt.ToString("dd-MMM-yyyy HH:mm:ss")}  <br/>");

				// The destination is printed only when the MMSI is non-zero; zero writes no line.
				if (target.SafetyDestinationMMSI != 0)
				{
					stringBuilder.AppendLine($"<b>Safety Message Destination: </b>{target.SafetyDestinationMMSI}  <br/>");
				}
				target.MarkAsRead();
			}

			// Retained messages are printed without calling MarkAsRead, unlike the current safety
			// message above.
			if (!string.IsNullOrEmpty(target.RetainedSafetyMessage))
			{
				stringBuilder.AppendLine($"<b>Retained Message  ({target.RetainedMessageType}) : </b>{target.RetainedSafetyMessage}  <br/>");
				stringBuilder.AppendLine($"<b>Retained Message Received: </b>{target.RetainedMessageReceivedAt.ToString("dd-MMM-yyyy HH:mm:ss")}  <br/>");
			}

			stringBuilder.AppendLine(Environment.NewLine);

			// DTE is always printed, as "available" when true and "un-available" otherwise.
			string dteStatus = target.DTE ? "available" : "un-available";
			stringBuilder.AppendLine($"<b>DTE: </b>{dteStatus}  <br/>");

			if (!string.IsNullOrEmpty(target.RepeatStatus))
			{
				stringBuilder.AppendLine($"<b>Repeat Status: </b>{target.RepeatStatus}  <br/>");
			}

			// FixType is printed as its raw enum member name through ToString, without a
			// display-name lookup.
			stringBuilder.AppendLine($"<b>EPFD: </b>{target.FixType.ToString()}  <br/>");

			if (target.IsRaconLight)
			{
				stringBuilder.AppendLine($"<b>AtoN Status: </b>{target.AtoNStatus}  <br/>");
			}

			return stringBuilder.ToString();
		}



		/// <summary>
		///  Method to generate content for arpa report body html.
		/// </summary>
		/// <param name="target">ARPA target set.</param>
		/// <returns>Description for arpa report body html.</returns>
		private static string GenerateARPAReportBodyHTML(ARPATarget target)
		{
			// The ARPA order puts Range before Bearing, the reverse of the AIS body.
			var report = new System.Text.StringBuilder();

			if (string.IsNullOrEmpty(target.Range.ToString()))
			{
				report.AppendLine($"<b>Range: </b>{MissingValueText}  <br/>");
			}
			else
			{
				report.AppendLine($"<b>Range: </b>{target.RangeFormated}  <br/>");
			}

			if (string.IsNullOrEmpty(target.BearingFormatted))
			{
				report.AppendLine($"<b>Bearing: </b>{MissingValueText}  <br/>");
			}
			else
			{
				report.AppendLine($"<b>Bearing: </b>{target.BearingFormatted}  <br/>");
			}

			if (target.IsInterceptTarget && !string.IsNullOrEmpty(target.InterceptCourseFormatted.ToString()))
			{
				report.AppendLine($"<b>Intercept Course: </b>{target.InterceptCourseFormatted}  <br/>");
			}

			// COG comes from Vector.CourseFormatted and SOG from SpeedFormated, and both are
			// printed without a missing-value check.
			report.AppendLine($"<b>COG: </b>{target.Vector.CourseFormatted}  <br/>");
			report.AppendLine($"<b>SOG: </b>{target.SpeedFormated}  <br/>");

			// CPA and TCPA come only from TTM data. For any other data both are shown as missing.
			// TCPA is printed raw rather than formatted.
			if (target.Data is TTM)
			{
				report.AppendLine($"<b>CPA: </b>{target.CPAFormated}  <br/>");
				report.AppendLine($"<b>TCPA: </b>{target.TCPA}  <br/>");
			}
			else
			{
				report.AppendLine($"<b>CPA: </b>{MissingValueText}  <br/>");
				report.AppendLine($"<b>TCPA: </b>{MissingValueText}  <br/>");
			}

			// Status precedence is Lost, then acquisition (shown as "Query"), then Tracking. A
			// target that is both lost and in acquisition shows Lost.
			if (target.IsLost)
			{
				report.AppendLine($"<b>Status: </b>Lost  <br/>");
			}
			else if (target.IsAcquisition)
			{
				report.AppendLine($"<b>Status: </b>Query  <br/>");
			}
			else
			{
				report.AppendLine($"<b>Status: </b>Tracking  <br/>");
			}

			report.AppendLine($"<b>Latitude: </b>{latitudeConverter.Convert(target.Fix.GeogPosition, null, null, null)}  <br/>");
			report.AppendLine($"<b>Longitude: </b>{longitudeConverter.Convert(target.Fix.GeogPosition, null, null, null)}  <br/>");

			return report.ToString();
		}


		/// <summary>
		///  Method to generate content for waypoint report body html.
		/// </summary>
		/// <param name="target">Waypoint target set.</param>
		/// <returns>Description for waypoint report body html.</returns>
		private static string GenerateWaypointReportBodyHTML(WaypointTarget target)
		{
			// Waypoint bodies hold range, bearing, position and notes only.
			var report = new System.Text.StringBuilder();

			if (string.IsNullOrEmpty(target.Range.ToString()))
			{
				report.AppendLine($"<b>Range: </b>{MissingValueText}  <br/>");
			}
			else
			{
				report.AppendLine($"<b>Range: </b>{target.RangeFormated}  <br/>");
			}

			if (string.IsNullOrEmpty(target.BearingFormatted))
			{
				report.AppendLine($"<b>Bearing: </b>{MissingValueText}  <br/>");
			}
			else
			{
				report.AppendLine($"<b>Bearing: </b>{target.BearingFormatted}  <br/>");
			}

			report.AppendLine($"<b>Latitude: </b>{latitudeConverter.Convert(target.Fix.GeogPosition, null, null, null)}  <br/>");
			report.AppendLine($"<b>Longitude: </b>{longitudeConverter.Convert(target.Fix.GeogPosition, null, null, null)}  <br/>");
			// Notes are always printed. A null Text interpolates as an empty string, leaving just
			// the label.
			report.AppendLine($"<b>Notes: </b>{target.Text}  <br/>");

			return report.ToString();
		}

		/// <summary>
		///  Method to generate content for hazard report.
		/// </summary>
		/// <param name="annotation">AnnotationPoint object.</param>
		/// <returns>Description for hazard report html.</returns>
		public static string GenerateGroupedHazardReportHTML(AnnotationPoint annotation)
		{
			string result = string.Empty;
			// The report opens with the full header, and the footer appended at the end closes the
			// BODY and HTML tags it opened.
			result = GenerateHTMLReportHeader("Hazard Details Grouped By Type");

			// OrderBy is stable and GroupBy keeps first-seen key order, so groups come out in
			// ascending WarningType order. Inside each group, annotations keep their original list
			// order.
			var filter=	from a in annotation.Group
						orderby a.WarningType
						group a by  a.WarningType  into grp

						select new
						{
							// Each projection carries the key, the group's items and a count. For
							// example, three KeelClearance annotations yield one entry with cnt 3.
							key = grp.Key,
							content = grp,
							cnt = grp.Count()
						};            
            
			foreach ( var l in filter )
			{
				// The heading reads "Hazard Type: <display name> (3)". Its <p> wraps the
				// per-annotation <p> blocks produced by the body builder and is closed after them.
				result += $"<p><b>Hazard Type: {ValueConverter.EnumToDisplayNameConverter(l.key, typeof(HazardType))} ({l.cnt})</b>";
				result += GenerateHazardReportBodyHTML(l.content.ToList());
				result += "</p>";
			}

			result += GenerateHTMLReportFooter();
			return result;
		}

		/// <summary>
		///  Method to generate content for hazard report fow flow doc.
		/// </summary>
		/// <param name="annotations"> list of AnnotationPoint object.</param>
		/// <returns>Description for hazard report html.</returns>
		public static System.Windows.Documents.FlowDocument GenerateHazardReportHTMLFlowDoc(List<AnnotationPoint> annotations)
		{
			// Only the body is converted, with no header or footer, so the document holds just the
			// per-hazard paragraphs.
			return (System.Windows.Documents.FlowDocument)XamlReader.Parse(HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml(GenerateHazardReportBodyHTML(annotations), true));
		}

		/// <summary>
		///  Method to generate content for hazard report body.
		/// </summary>
		/// <param name="annotations">AnnotationPoint objects.</param>
		/// <returns>Description for hazard report html.</returns>
		private static string GenerateHazardReportBodyHTML(List<AnnotationPoint> annotations)
		{
			var stringBuilder = new System.Text.StringBuilder();

			foreach (var annotation in annotations)
			{
				// Each annotation becomes its own paragraph, opened here and closed after the
				// switch.
				stringBuilder.AppendLine($"<p><b>Hazard ID: </b>{annotation.Number}  <br/>");

				// Navigation, KeelClearance and S111 hazards show the enum display name as
				// "Warning Type". All other types show the annotation's DisplayText as "Warning".
				// Description follows in both cases.
				switch (annotation.WarningType)
				{
					case HazardType.Navigation:
					case HazardType.KeelClearance:
					case HazardType.S111:
						stringBuilder.AppendLine($"<b>Warning Type: </b>{ValueConverter.EnumToDisplayNameConverter(annotation.WarningType, typeof(HazardType))}  <br/>");
						stringBuilder.AppendLine($"<b>Description: </b>{annotation.Description}  <br/>");
						break;
					default:
						stringBuilder.AppendLine($"<b>Warning: </b>{annotation.DisplayText}  <br/>");
						stringBuilder.AppendLine($"<b>Description: </b>{annotation.Description}  <br/>");
						break;
				}

				stringBuilder.AppendLine($"</p>");
			}

			return stringBuilder.ToString();
		}



		/// <summary>
		///  Method to generate content for styled html flow doc.
		/// </summary>
		/// <param name="text">text.</param>
		/// <returns>Description for styled html flow doc html.</returns>
		public static System.Windows.Documents.FlowDocument GenerateStyledHTMLFlowDoc(string text)
		{
			// The styled text is wrapped in a paragraph before conversion, so plain text becomes a
			// single-paragraph document.
			return (System.Windows.Documents.FlowDocument)XamlReader.Parse(HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml(ReportGenerator.GenerateStyledHTML(text), true));
		}


		/// <summary>
		///  Method to generate content for styled html.
		/// </summary>
		/// <param name="text">text.</param>
		/// <returns>Description for styled html.</returns>
		public static string GenerateStyledHTML(string text)
		{
			// The text is inserted without encoding, so any markup it contains is kept and
			// converted.
			return string.Empty + $"<p>{text}</p>";
		}


		/// Method to generate the enc report flow document.
		/// <param name="encModel">Enc Model Details.</param>
		/// <param name="s57Cell">S57 Cell set.</param>
		/// <returns>Flow document.</returns>
		public static FlowDocument GenerateENCReportHTMLFlowDoc(IHOENCDataModel encModel, S57Cell s57Cell, List<Feature> featureList)
		{
			// This overload is used for S-57 cells. The S-101 overload below builds its own body
			// inline.
			return (System.Windows.Documents.FlowDocument)XamlReader.Parse(HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml(GenerateENCReportBodyHtml(encModel, s57Cell, featureList), true));
		}

		/// Method to generate the enc report Body.
		/// <param name="encModel">Enc Model Details.</param>
		/// <param name="s57Cell">S57 Cell set.</param>
		/// <returns>string.</returns>
		private static string GenerateENCReportBodyHtml(IHOENCDataModel encModel, S57Cell s57Cell, List<Feature> featureList)
		{
			// Everything below runs inside one try. On any exception the handler is constructed
			// and the lines appended so far are returned as a partial report.
			var stringBuilder = new System.Text.StringBuilder();

            try
            {
				stringBuilder.AppendLine($"<p><b>Details for Chart {s57Cell.ENC.CellName}: {s57Cell.ENC.Title}</b> <br/>");

				// IssueDate is used only when it matches as a DateTime. A null nullable date falls
				// to "unknown".
				if (s57Cell.ENC.IssueDate is DateTime dt)
				{
					stringBuilder.AppendLine($"Issue Date: {dt.ToString("dd-MMM-yyyy")} <br/>");
				}
				else
				{
					stringBuilder.AppendLine($"Issue Date: unknown <br/>");
				}

				stringBuilder.AppendLine($"Last Update Number: {s57Cell.ENC.LastUpdateNumber} <br/>");
				// LastUpdateDate is nullable; when it is null, "unknown" is printed after the
				// edition number.
				stringBuilder.AppendLine($"Edition: {s57Cell.ENC.Edition.ToString()}, {s57Cell.ENC.LastUpdateDate?.ToString("dd-MMM-yyyy") ?? "unknown"} <br/>");

				// The projection, and the depth and height units further down, are fixed texts
				// that do not come from the cell data.
				stringBuilder.AppendLine($"Projection: Mercator <br/>");

				// M_QUAL attributes CATZOC Table used
				
				var qualityOfData = featureList.Where(f => f.GeoObjectLabel == GeoObjectLabel.M_QUAL_QualityOfData)?.FirstOrDefault();
				// Only the first M_QUAL feature in featureList is read. When there is none, no
				// quality line is written at all.
				if (qualityOfData != null)
				{
					// An absent CATZOC yields the string.Empty default and prints "n/a".
					// Enum.Parse accepts a member name or an integer string; anything else throws,
					// and the catch below ends the report there.
					var catZoc = qualityOfData.GetStringAttribute(IHOAttribute.CATZOC, string.Empty);
					if (catZoc != string.Empty)
					{
						var catZocStr = ValueConverter.EnumToDisplayNameConverter(Enum.Parse(typeof(CATZOC), catZoc), typeof(CATZOC));
						stringBuilder.AppendLine($"Data quality indicator (CATZOC of M_QUAL): {catZocStr} <br/>");
					}
					else
					{
						stringBuilder.AppendLine($"Data quality indicator (CATZOC of M_QUAL): {"n/a"} <br/>");
					}

				}

				var acc = featureList.Where(f => f.GeoObjectLabel == GeoObjectLabel.M_ACCY_Accuracy)?.FirstOrDefault();
				if (acc != null)
				{
					// -1 acts as the "not read" marker. If the POSACC read leaves d unchanged,
					// "n/a" is printed instead of a number.
					double d = -1;
					acc.GetDoubleAttribute(IHOAttribute.POSACC, ref d);
					if (d != -1)
					{
						stringBuilder.AppendLine($"Data quality indicator (POSACC of M_ACCY): {d.ToString()} <br/>");
					}
					else
					{
						stringBuilder.AppendLine($"Data quality indicator (POSACC of M_ACCY): {"n/a"} <br/>");
					}

				}

				stringBuilder.AppendLine($"Units for depth (metric): metres <br/>");

                stringBuilder.AppendLine($"Units for height (metric): metres <br/>");

                // CompilationScale is printed raw, for example 22000 with no "1:" prefix or
                // grouping.
                stringBuilder.AppendLine($"Scale of display: {encModel.CompilationScale} <br/>");

                // Datums equal to NA are skipped. Other values are parsed back from their own
                // names only to obtain the display name.
                if (encModel.SoundingDatum != VERDAT.NA)
				{
					stringBuilder.AppendLine($"Sounding datum: {ValueConverter.EnumToDisplayNameConverter((VERDAT)Enum.Parse(typeof(VERDAT), encModel.SoundingDatum.ToString()), typeof(VERDAT))} <br/>");
				}

				if (encModel.VerticalDatum != VERDAT.NA)
				{
					stringBuilder.AppendLine($"Vertical datum: {ValueConverter.EnumToDisplayNameConverter((VERDAT)Enum.Parse(typeof(VERDAT), encModel.VerticalDatum.ToString()), typeof(VERDAT))} <br/>");
				}

				// The horizontal datum has no NA check, so a line is always written for it.
				stringBuilder.AppendLine($"Horizontal datum: {ValueConverter.EnumToDisplayNameConverter((HORDAT)Enum.Parse(typeof(HORDAT), encModel.HorizontalDatum.ToString()), typeof(HORDAT))} <br/>");


				// Without Settings, the three mariner lines are omitted. The displayed contour is
				// whatever the model picks for the mariner's requested contour.
				if (Settings != null)
				{
					stringBuilder.AppendLine($"Mariner safety depth: {Settings.MarinerSafetyDepth.ToString()} <br/>");
					stringBuilder.AppendLine($"Mariner safety contour: {Settings.MarinerSafetyContour.ToString()} <br/>");
					stringBuilder.AppendLine($"Displayed safety contour: {encModel.GetSafetyContourForModel(Settings.MarinerSafetyContour)} <br/>");
				}

				// Only the first MAGVAR feature is used. With none, no magnetic variation line is
				// written.
				var mdlt = featureList.Where(f => f.GeoObjectLabel == GeoObjectLabel.MAGVAR_MagneticVariation)?.FirstOrDefault();
				if (mdlt != null)
				{
					// d starts at 0, so a feature without VALMAG prints "0°E". A negative value
					// switches the suffix to W and is made positive.
					double d = 0;
					mdlt.GetDoubleAttribute(IHOAttribute.VALMAG, ref d);
					var latHemi = "E";
					if (d < 0)
					{
						latHemi = "W";
						d *= -1;
					}

					// The number is split on '.' into degree and fraction text. For example, -3.5
					// gives "3°5W" and 2 gives "2°E". Under a culture using a decimal comma,
					// ToString gives "3,5", which stays in one piece as "3,5°W".
					var myOrient = d.ToString().Split('.');
					string orientString = string.Empty;
					if (myOrient.Count() == 1)
					{
						orientString = $"{myOrient[0]}°{latHemi}";
					}
					else
					{
						orientString = $"{myOrient[0]}°{myOrient[1]}{latHemi}";
					}

					// VALACM is read the same way. Only its magnitude reaches the output, in
					// parentheses, so -8 prints "(8)".
					double d1 = 0;
					mdlt.GetDoubleAttribute(IHOAttribute.VALACM, ref d1);
					var lonHemi = "W";
					if (d1 < 0)
					{
						lonHemi = "E";
						d1 *= -1;
					}

					if (mdlt != null)
					{
						// RYRMGV is appended as stored; when absent it contributes an empty string
						// between the value and the parentheses.
						stringBuilder.AppendLine($"Magnetic variation: {orientString} {mdlt.GetStringAttribute(IHOAttribute.RYRMGV, string.Empty)} ({d1.ToString()}) <br/>");
					}
				}
			}
			catch (Exception exc)
			{
				// The exception is passed to ExceptionHandler and not rethrown, so the caller gets
				// whatever was built before the failure.
				var handler = new ExceptionHandler(exc);
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Method to generate the feature report.
		/// </summary>
		/// <param name="featuresList">The list of features to be reported.</param>
		/// <param name="cellDataModelLoader">data model loader to get model if needed.</param>
		/// <returns>FlowDocument.</returns>
		public static System.Windows.Documents.FlowDocument GenerateFeaturesReport(IList<Drasavo.Data.IHO.IFeature> featuresList, ICellModelLoader cellDataModelLoader)
		{
			string reportString = string.Empty;

			// A null list throws here. cellDataModelLoader is touched only when an S-57 Feature is
			// present.
			if (featuresList.Count > 0)
			{
				foreach (var iFeature in featuresList)
				{
					// S-57 features are rendered with the loader's S57Cache, and S101Feature
					// instances with the attribute renderer. Any other IFeature type adds nothing.
					var feature = iFeature as Feature;
					if (feature != null)
					{
						reportString += GenerateFeatureReportHTML(feature, cellDataModelLoader.S57Cache);
					}
					else
					{
						var featureS101 = iFeature as S101Feature;
						if (featureS101 != null)
						{
							reportString += GenerateFeatureReportHTML(featureS101);
						}
					}
				}
			}

			// When no feature produced text, null is returned instead of an empty document, so
			// callers must handle a null result.
			if (!string.IsNullOrEmpty(reportString))
			{
				return (System.Windows.Documents.FlowDocument)XamlReader.Parse(HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml(reportString, true));
			}

			return null;
		}

		/// <summary>
		/// Method to generate the feature report html.
		/// </summary>
		/// <param name="feature">The feature to be reported.</param>
		/// <param name="modelCache">model cache to get model if needed.</param>
		/// <returns>reportstring.</returns>
		private static string GenerateFeatureReportHTML(Feature feature, Cache modelCache)
		{
			string reportString = string.Empty;

			// The cache lookups and unit conversions below sit outside the per-attribute try. A
			// failure there propagates out of this method and out of GenerateFeaturesReport.
			if (feature != null)
			{
				var cell = modelCache.FindCellFromFeature(feature);

				var encModel = modelCache.GetModel(cell, null);

				// The model's depth and height units become display names that are used as
				// suffixes for the unit-bearing attributes further down.
				var unitsOfDepth = ValueConverter.EnumToDisplayNameConverter((DUNITS)Enum.Parse(typeof(DUNITS), encModel.UnitsOfDepth.ToString()), typeof(string));
				var unitsOfHeight = ValueConverter.EnumToDisplayNameConverter((HUNITS)Enum.Parse(typeof(HUNITS), encModel.UnitsOfHeight.ToString()), typeof(string));

				var stringBuilder = new System.Text.StringBuilder();

				// When the display-name lookup returns blank, the heading falls back to "unknown
				// object type" next to the raw label.
				var description = ValueConverter.EnumToDisplayNameConverter(feature.GeoObjectLabel, typeof(string));
				if (string.IsNullOrWhiteSpace(description))
				{
					description = "unknown object type";
				}

				stringBuilder.AppendLine($"<p><b>{feature.GeoObjectLabel}: {description}</b> <br/>");
				stringBuilder.AppendLine($"<b>Identifiers:</b> {feature.ObjectIdentifier}/{feature.Identifier}</b> <br/>");

				// Each attribute has its own try, so one value that fails to format or resolve is
				// passed to ExceptionHandler and the remaining attributes are still listed.
				foreach (IHOAttribute key in feature.AttributeKeys)
				{
					try
					{
						var keyDescription = ValueConverter.EnumToDisplayNameConverter(key, typeof(string));

						switch (key)
						{
							case IHOAttribute.PICREP: // pictorial representation
							case IHOAttribute.TXTDSC: // textual description
								var value = feature.GetStringAttribute(key);
								// The file name is resolved against the cell folder or the
								// ENC_ROOT search. When the resolver returns an empty string, this
								// attribute adds no line.
								var fullPath2 = RetrieveFullFileName(feature, value);
								if (fullPath2 != string.Empty)
								{
									if (key == IHOAttribute.TXTDSC)
									{
										// Text descriptions get a link followed by the file's
										// contents. The contents are HTML-encoded so that
										// characters such as < in the file appear literally.
										var fileInfo = RetrieveTextFileContent(fullPath2);
										stringBuilder.AppendLine($"{keyDescription} ({key.ToString()}): {RetrieveFileAsHyperlinkString(fullPath2, value)} <br/>");
										stringBuilder.AppendLine($"{ HttpUtility.HtmlEncode(fileInfo)}<br/>");
									}
									else if (key == IHOAttribute.PICREP)
									{
										stringBuilder.AppendLine($"{keyDescription} ({key.ToString()}): {RetrieveFileAsHyperlinkString(fullPath2, value)} <br/>");
										// Pictures get a link followed by an img element pointing
										// at the same file.
										var htmlInfo = RetrieveImageFileHTML(fullPath2);
										stringBuilder.AppendLine(htmlInfo);
									}
								}

								break;

							case IHOAttribute.TS_TSP: // tidal stream panel values
								stringBuilder.AppendLine($"{keyDescription} ({key.ToString()}): <br/>");
								stringBuilder.AppendLine(GenerateTidalStreamPanelTable(feature.GetStringAttribute(key)));
								break;

							case IHOAttribute.T_VAHC: // harmonic constituents
								stringBuilder.AppendLine($"{keyDescription} ({key.ToString()}): <br/>");
								stringBuilder.AppendLine(GenerateHarmonicTidalStreamPanelTable(feature.GetStringAttribute(key)));
								break;

							case IHOAttribute.RECDAT:
							case IHOAttribute.RECIND:
							case IHOAttribute.SORDAT:
							case IHOAttribute.SORIND:
								// These four attributes are listed only when the
								// ShowCatCAttributesForSearch setting is on, which requires
								// Settings to be assigned.
								if (Settings.ShowCatCAttributesForSearch)
								{
									stringBuilder.AppendLine(GetFeatureDescriptionLine(feature, key, keyDescription));
								}

								break;

							case IHOAttribute.CURVEL: // current velocity
								// The unit string is appended after the encoded value, so a CURVEL
								// of "2.5" renders as "<name>: 2.5 kn <br/>".
								stringBuilder.AppendLine(GetFeatureDescriptionLine(feature, key, keyDescription, "kn"));
								break;

							case IHOAttribute.ESTRNG:
							case IHOAttribute.VALMXR:
							case IHOAttribute.VALNMR:
								stringBuilder.AppendLine(GetFeatureDescriptionLine(feature, key, keyDescription, "NM"));
								break;

							case IHOAttribute.LIFCAP:  // lifting capacity
								stringBuilder.AppendLine(GetFeatureDescriptionLine(feature, key, keyDescription, "t"));
								break;

							case IHOAttribute.ORIENT:
							case IHOAttribute.SECTR1:
							case IHOAttribute.SECTR2:
								stringBuilder.AppendLine(GetFeatureDescriptionLine(feature, key, keyDescription, "°"));
								break;

							case IHOAttribute.RADWAL:
								stringBuilder.AppendLine(GetFeatureDescriptionLine(feature, key, keyDescription, "m"));
								break;

							case IHOAttribute.SIGFRQ:
								stringBuilder.AppendLine(GetFeatureDescriptionLine(feature, key, keyDescription, "Hz"));
								break;

							case IHOAttribute.SIGPER:   // The time for one full cycle of the light
								stringBuilder.AppendLine(GetFeatureDescriptionLine(feature, key, keyDescription, "s"));
								break;

							case IHOAttribute.VALACM:
							case IHOAttribute.VALLMA:
								stringBuilder.AppendLine(GetFeatureDescriptionLine(feature, key, keyDescription, "'"));
								break;

							// "Units in" = depth units
							case IHOAttribute.DRVAL1:
							// These attributes take the cell's depth-unit display name as their
							// suffix, so the unit follows the model rather than a fixed text.
							case IHOAttribute.DRVAL2:
							case IHOAttribute.HEIGHT:
							case IHOAttribute.HORACC:
							case IHOAttribute.HORCLR:
							case IHOAttribute.HORLEN:
							case IHOAttribute.HORWID:
							case IHOAttribute.ICEFAC:
							case IHOAttribute.SOUACC:
							case IHOAttribute.VALDCO:
							case IHOAttribute.VALSOU:
								stringBuilder.AppendLine(GetFeatureDescriptionLine(feature, key, keyDescription, unitsOfDepth));
								break;

							// "Units in" = height units
							case IHOAttribute.BURDEP:
							// Same approach with the cell's height units.
							case IHOAttribute.ELEVAT:
							case IHOAttribute.RADIUS:
							case IHOAttribute.SDISMX:
							case IHOAttribute.SDISMN:
							case IHOAttribute.VERACC:
							case IHOAttribute.VERCLR:
							case IHOAttribute.VERCCL:
							case IHOAttribute.VERCOP:
							case IHOAttribute.VERCSA:
							case IHOAttribute.VERLEN:
								stringBuilder.AppendLine(GetFeatureDescriptionLine(feature, key, keyDescription, unitsOfHeight));
								break;

							default:
								// Any attribute not listed above is printed without a unit.
								stringBuilder.AppendLine(GetFeatureDescriptionLine(feature, key, keyDescription));
								break;
						}
					}
					catch (Exception exc)
					{
						var handler = new ExceptionHandler(exc);
					}
				}

				// Closes the paragraph that the heading line opened.
				stringBuilder.AppendLine("</p>");
				reportString = stringBuilder.ToString();
			}

			return reportString;
		}


        /// <summary>
        /// Generate a flow document for an S101 ENC
        /// </summary>
        /// <param name="s101ENCDataModel">The S101 data model of the cell.</param>
        /// <param name="features">The features of the cell.</param>
        /// <returns>Flow document.</returns>
        public static System.Windows.Documents.FlowDocument GenerateENCReportHTMLFlowDoc(S101ENCDataModel s101ENCDataModel, List<Drasavo.Data.IHO.IFeature> features)
        {
            // Unlike the S-57 overload, this has no try block. Any missing discovery data throws
            // straight to the caller.
            var stringBuilder = new System.Text.StringBuilder();

            stringBuilder.AppendLine($"<p><b>Details for Chart {s101ENCDataModel.S101Cell.S100_DatasetDiscovery.CellName}</b> <br/>");
            // Issue and update application dates are formatted directly, with no "unknown"
            // fallback.
            stringBuilder.AppendLine($"Issue Date: {s101ENCDataModel.S101Cell.S100_DatasetDiscovery.IssueDate.ToString("dd-MMM-yyyy")} <br/>");
            stringBuilder.AppendLine($"Last Update Number: {s101ENCDataModel.S101Cell.S100_DatasetDiscovery.UpdateNumber} <br/>");
            stringBuilder.AppendLine($"Edition: {s101ENCDataModel.S101Cell.S100_DatasetDiscovery.EditionNumber.ToString()}, {s101ENCDataModel.S101Cell.S100_DatasetDiscovery.UpdateApplicationDate.ToString("dd-MMM-yyyy")} <br/>");
            stringBuilder.AppendLine($"Projection: Mercator <br/>");

            //check max, min and opt display scales
            stringBuilder.AppendLine($"Maximum Display Scale: {s101ENCDataModel.S101Cell.S100_DatasetDiscovery.DataCoverage.MaximumDisplayScale} <br/>");
            // The display scales are printed as stored, with no "1:" prefix.
            stringBuilder.AppendLine($"Minimum Display Scale: {s101ENCDataModel.S101Cell.S100_DatasetDiscovery.DataCoverage.MinimumDisplayScale} <br/>");
            stringBuilder.AppendLine($"Optimum Display Scale: {s101ENCDataModel.S101Cell.S100_DatasetDiscovery.DataCoverage.OptimumDisplayScale} <br/>");

            return (System.Windows.Documents.FlowDocument)System.Windows.Markup.XamlReader.Parse(HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml(stringBuilder.ToString(), true));
        }

        private static string GenerateFeatureReportHTML(global::Quamero.Data.S101.S101Feature feature)
        {
            string reportString = string.Empty;

            if (feature != null)
            {
                var stringBuilder = new System.Text.StringBuilder();

                // The heading uses the feature type's catalogue name, inserted without encoding.
                var description = feature.FeatureTypeInfo.Name;

                stringBuilder.AppendLine($"<p><b>{description}</b> <br/>");
                stringBuilder.AppendLine($"<b>Identifier:</b> {feature.Identifier}</b> <br/>");

                // Simple attributes are listed first, then complex ones, each with its
                // sub-attributes directly beneath it.
                foreach (var attrib in feature.Attributes)
                {
                    AddAttribute(stringBuilder, attrib);
                }

                foreach (var attrib in feature.ComplexAttributes)
                {
                    AddAttribute(stringBuilder, attrib);
                }

                stringBuilder.AppendLine("</p>");
                reportString = stringBuilder.ToString();
            }

            return reportString;
        }

        private static void AddAttribute(System.Text.StringBuilder report, global::Quamero.Data.S101.S101Attribute attrib)
        {
            // A null entry in the attribute collections is skipped.
            if (attrib != null)
            {
                string t = string.Empty;
                // A blank value prints the code alone, which suits complex attributes that only
                // group sub-attributes. Otherwise the line reads "code = value", with the value
                // HTML-encoded.
                if (string.IsNullOrWhiteSpace(attrib.Value))
                {
                    t = $" {attrib.FeatureCatalogueCode}  <br/>";
                }
                else
                {
                    t = $" {attrib.FeatureCatalogueCode} = {System.Web.HttpUtility.HtmlEncode(attrib.Value)} <br/>";
                }
                report.AppendLine(t);

                // Only one level of sub-attributes is printed, and blank ones are dropped. For
                // example, two subs with one empty value add a single line.
                foreach (var sub in attrib.SubAttributes)
                {
                    if (!string.IsNullOrWhiteSpace(sub.Value))
                    {
                        t = $" {sub.FeatureCatalogueCode} = {System.Web.HttpUtility.HtmlEncode(sub.Value)} <br/>";
                        report.AppendLine(t);
                    }
                }
            }
        }


			/// <summary>
			/// Method to get a line of text that is the feature attribute description
			/// </summary>
			/// <param name="feature">The feature holding the attribute.</param>
			/// <param name="key">The attribute.</param>
			/// <param name="keyDescription">The name of the attribute.</param>
			/// <param name="unitText">Text to say what the value represents.</param>
			/// <returns>Text line.</returns>
			private static string GetFeatureDescriptionLine(Feature feature, IHOAttribute key, string keyDescription, string unitText = "")
		{
			// A blank display name is replaced so the line never starts with a bare colon.
			if (string.IsNullOrWhiteSpace(keyDescription))
			{
				keyDescription = "Unknown attribute";
			}

			var value = feature.GetStringAttribute(key);

			// FormatAttributeString turns the raw stored value into readable text. A null result
			// becomes "<not defined>", which HtmlEncode turns into &lt;not defined&gt; so it shows
			// literally.
			var formatted = global::Quamero.Data.IHO.Data.IHOStrings.FormatAttributeString(key, value);
			if (formatted == null)
			{
				formatted = "<not defined>";
			}
			// With the default empty unit the line ends in two spaces before <br/>, which renders
			// the same as one.
			return $"{keyDescription}: {HttpUtility.HtmlEncode(formatted)} {unitText} <br/>";
		}

		/// <summary>
		/// Method to generate the feature description text.
		/// </summary>
		/// <param name="rootFolder">Root data folder.</param>
		/// <param name="cell">The cell holding the feature.</param>
		/// <param name="ifeature">The feature to be reported.</param>
		/// <returns>reportstring.</returns>
		public static string GenerateFeatureDescription(string rootFolder, IDataSetDiscovery cell, Drasavo.Data.IHO.IFeature ifeature)
		{
			string reportString = string.Empty;

			// The output is plain text lines rather than HTML, although values are still
			// HTML-encoded.
			var stringBuilder = new System.Text.StringBuilder();
			var feature = ifeature as Feature;

			if (feature != null)
			{
				var description = ValueConverter.EnumToDisplayNameConverter(feature.GeoObjectLabel, typeof(string));
				stringBuilder.AppendLine($"{feature.GeoObjectLabel}: {description}");
				stringBuilder.AppendLine($"Identifiers: {feature.ObjectIdentifier}/{feature.Identifier}");

				foreach (IHOAttribute key in feature.AttributeKeys)
				{
					var keyDescription = ValueConverter.EnumToDisplayNameConverter(key, typeof(string));
					if (key == IHOAttribute.TXTDSC)
					{// TEXT DESCRIPTION. Text string (file location)

						var value = feature.GetStringAttribute(key);
						string fullPath = string.Empty;
						// The file path is built only when LookUpS57Cell is set and the cell is an
						// IS57ENC. Otherwise fullPath stays empty and no file is read.
						if (LookUpS57Cell != null && cell != null)
						{
							var c = cell as IS57ENC;
							if (c != null)
							{
								var path = System.IO.Path.GetDirectoryName(c.BaseCellFileReference);
								// For example, a BaseCellFileReference of X\1\CELL.000 with value
								// TXT.TXT gives rootFolder\ENC_ROOT\X\1\TXT.TXT. Unlike
								// LookUpPath, there is no AVCS folder in this path.
								var cellFolder = System.IO.Path.Combine(rootFolder, "ENC_ROOT", path);
								var candidatePath = System.IO.Path.Combine(cellFolder, value);
								// A value containing ".." or a rooted path that lands outside the
								// cell folder is rejected, leaving fullPath empty.
								if (IsWithinFolder(cellFolder, candidatePath))
								{
									fullPath = candidatePath;
								}
							}
						}

						var fileInfo = string.Empty;
						// File.Exists returns false for the empty path, so the contents line is
						// blank while the reference value itself is still printed.
						if (System.IO.File.Exists(fullPath))
						{
							fileInfo = RetrieveTextFileContent(fullPath);
						}
						stringBuilder.AppendLine($"{keyDescription} ({key.ToString()}): {value}");
						stringBuilder.AppendLine($"{ HttpUtility.HtmlEncode(fileInfo)}");
					}
					else
					{
						var value = feature.GetStringAttribute(key);
						var formatted = global::Quamero.Data.IHO.Data.IHOStrings.FormatAttributeString(key, value);
						if (formatted == null)
						{
							formatted = "<not defined>";
						}
						stringBuilder.AppendLine($"{keyDescription} ({key.ToString()}): {HttpUtility.HtmlEncode(formatted)}");
					}
				}
				// The trailing blank line separates this feature's text from the next one when
				// descriptions are concatenated.
				stringBuilder.AppendLine("");
			}
			else
			{
				// Non-S-57 features are handed to the ProcessS101Feature delegate, which may
				// append to the builder. When it is null the result is an empty string.
				ProcessS101Feature?.Invoke(ref stringBuilder, ifeature);
			}

			reportString = stringBuilder.ToString();
			return reportString;
		}

		public static string GenerateFeatureDescription(string rootFolder, IDataSetDiscovery cell, GridFeature wlafeature)
		{
			string reportString = string.Empty;

			var stringBuilder = new System.Text.StringBuilder();
			// The first line is always written. The S-102 and S-104 lines follow from independent
			// type tests on the grid feature.
			stringBuilder.AppendLine($"[wla] - Available for leg.");

			var feature102 = wlafeature as WaterLevelAdjustmentS102Feature;
			if (feature102 != null)
			{
				stringBuilder.AppendLine($"S-102 Min Depth found in cell {feature102.CellName}.");
			}
			var feature104 = wlafeature as WaterLevelAdjustmentS104Feature;
			if (feature104 != null)
			{
				stringBuilder.AppendLine($"S-104 Found in cell {feature104.CellName}.");
			}
			stringBuilder.AppendLine("");


			reportString = stringBuilder.ToString();
			return reportString;
		}

		/// <summary>
		///  Method to generate content for html report header.
		/// </summary>
		/// <param name="title">title.</param>
		/// <returns>Description for html report header html.</returns>
		private static string GenerateHTMLReportHeader(string title)
		{
			// Every value comes from Application.Current resources, so this needs a running WPF
			// application with all five keys; FindResource throws for a missing one. Stripping
			// "#FF" turns an opaque "#FF202020" into "#202020", while a translucent colour keeps
			// all eight digits.
			var uiBackgroundColourString = System.Windows.Application.Current.FindResource("ControlBackground").ToString().Replace("#FF", "#");
			var uiTextColourString = System.Windows.Application.Current.FindResource("ControlForeground").ToString().Replace("#FF", "#");
			var uiFontString = System.Windows.Application.Current.FindResource("StandardFont").ToString();
			var uiFontSizeString = System.Windows.Application.Current.FindResource("PageStandardFontSize").ToString();
			var uiTitleFontSizeString = System.Windows.Application.Current.FindResource("PageSubHeaderFontSize").ToString();

			var stringBuilder = new System.Text.StringBuilder();
			stringBuilder.AppendLine("<HTML>");
			stringBuilder.Append("<HEAD>\r\n");
			stringBuilder.Append("<META http-equiv='Content-Type' content='text/html;charset=UTF-8'/>\r\n");
			// The title is HTML-encoded both in TITLE and in H1, so characters such as & display
			// literally.
			stringBuilder.Append("<TITLE>" + System.Web.HttpUtility.HtmlEncode(title) + "</TITLE>\r\n");
			stringBuilder.Append("<STYLE>\r\n");
			stringBuilder.Append("body {background-color:" + uiBackgroundColourString + "; color:" + uiTextColourString + "; font-family: " + uiFontString + "; font-size: " + uiFontSizeString + "}");
			stringBuilder.Append("body,th,p,td,select,input {font-family:" + uiFontString + "; font-size:" + uiFontSizeString + "}\r\n");
			stringBuilder.Append("h1 {font-size:" + uiTitleFontSizeString + "; font-weight:bold}\r\n");
			stringBuilder.Append("</STYLE>\r\n");
			stringBuilder.Append("</HEAD>\r\n");
			// The BODY element is left open here and is closed by GenerateHTMLReportFooter.
			// Callers that skip the footer leave it unclosed.
			stringBuilder.AppendLine("<BODY oncontextmenu='return false;'>");
			stringBuilder.AppendLine("<H1>" + System.Web.HttpUtility.HtmlEncode(title) + "</H1>");

			return stringBuilder.ToString();
		}


		/// <summary>
		///  Method to generate content for html report footer.
		/// </summary>
		/// <returns>Description for html report footer html.</returns>
		private static string GenerateHTMLReportFooter()
		{
			var stringBuilder = new System.Text.StringBuilder();

			// Closes the BODY and HTML tags opened by GenerateHTMLReportHeader.
			stringBuilder.AppendLine($"</BODY>");
			stringBuilder.AppendLine($"</HTML>");

			return stringBuilder.ToString();
		}

		private static string LookUpPath(string filename)
		{
			var fullPath = string.Empty;
			// An empty or null name returns string.Empty without searching.
			if (!string.IsNullOrEmpty(filename))
			{
				var encRoot = Path.Combine(Settings.RootDataFolder, "AVCS", "ENC_ROOT");
				// The name is used as a search pattern in a recursive search, so wildcards match
				// as well. The first hit in enumeration order wins. A missing folder throws
				// DirectoryNotFoundException, and when nothing matches, FirstOrDefault gives null,
				// which is returned as is.
				fullPath = Directory.GetFiles(encRoot, filename, SearchOption.AllDirectories).FirstOrDefault();
				if (fullPath != null && !IsWithinFolder(encRoot, fullPath))
				{
					fullPath = string.Empty;
				}
			}
			return fullPath;
		}

		private static bool IsWithinFolder(string baseFolder, string candidatePath)
		{
			// Both paths are normalised with GetFullPath, which resolves ".." and relative parts
			// against the current directory. An empty base stands for the current directory.
			var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
			// A trailing separator is added so that the folder C:\Cells does not accept
			// C:\CellsX\a.txt as inside it.
			if (!Path.EndsInDirectorySeparator(basePath))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			// The comparison is a case-insensitive prefix test. C:\Cells\..\x.txt normalises to
			// C:\x.txt and fails, and the base folder itself also fails because it lacks the
			// trailing separator.
			return Path.GetFullPath(candidatePath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		private static string RetrieveFullFileName(Feature feature, string fileName)
		{
			var fullPath = string.Empty;
			if (LookUpS57Cell != null)
			{
				// The delegate finds the feature's own cell. Its file's folder becomes the base
				// for the relative file name.
				var cell = LookUpS57Cell(feature);
				if (cell != null)
				{
					var cellFolder = Path.GetDirectoryName(cell.BaseFilePath);
					// Path.Combine returns fileName itself when it is rooted, and the containment
					// check then rejects it if it lies outside the cell folder.
					fullPath = Path.Combine(cellFolder, fileName);
					if (!IsWithinFolder(cellFolder, fullPath))
					{
						fullPath = string.Empty;
					}
				}
				else
				{
					// When the delegate is missing or finds no cell, the name is searched for
					// under the ENC_ROOT tree.
					fullPath = LookUpPath(fileName);
				}
			}
			else
			{
				fullPath = LookUpPath(fileName);
			}
			return fullPath;
		}

		private static string RetrieveTextFileContent(string filename)
		{
			var result = string.Empty;
			try
			{
				if (File.Exists(filename))
				{
					// The file is decoded as ISO 8859-1, so every byte maps to one character and
					// no byte sequence is rejected.
					result = File.ReadAllText(filename, ISO8859);
				}
				else
				{
					// A missing file yields a readable message in place of the contents, while a
					// read error yields an empty string after the handler runs.
					result = $"Unable to find file at: {filename} ";
				}
			}
			catch (Exception ex)
			{
				var handler = new ExceptionHandler(ex, $"Error reading {filename}");
			}

			return result;
		}

		private static string RetrieveFileAsHyperlinkString(string fullFilePath, string filename)
		{
			return string.Format("<a href=\"file://{0}\" onclick=\"window.external.ShowFile('{1}')\">{2}</a>",
								fullFilePath,
								fullFilePath.Replace("\\", "\\\\"),
								filename);
		}

		private static string RetrieveImageFileHTML(string fullFilePath)
		{
			return string.Format("<img source=\"file://{0}\"></img>", fullFilePath);
		}

		private static string GenerateTidalStreamPanelTable(string tidalStreamString)
		{
			var stringResult = string.Empty;

			if (!string.IsNullOrEmpty(tidalStreamString))
			{
				// The comma list is read as item 0 for the station identifier, item 1 for the
				// station name, item 2 for the label of the hour-0 row, and then direction and
				// rate pairs for hours -6 to +6 starting at item 3.
				string[] items = tidalStreamString.Split(',');

				if (items.Count() > 0)
				{
					try
					{
						var stringBuilder = new System.Text.StringBuilder();
						stringBuilder.AppendLine($"<TABLE>");

						stringBuilder.AppendLine($"<tr><td>Tidal Station: {items[1]}</td></tr>");
						stringBuilder.AppendLine($"<tr><td>Tidal Station Identifier: {items[0]}</td></tr>");
						stringBuilder.AppendLine($"</TABLE>");

						stringBuilder.AppendLine($"<TABLE>");

						stringBuilder.AppendLine($"<tr><td>.</td><td>Hours</td><td>Direction of stream (degrees)</td><td>Rates at spring tide (knots)</td></tr>");

						// count points at the next direction value. Each hour reads items[count]
						// and items[++count] and then steps once more, so hour -6 uses items 3 and
						// 4, hour 0 uses 15 and 16, and hour +6 uses 27 and 28. A full panel
						// therefore needs 29 items.
						var count = 3;

						// "Before" and "After" are emitted as separate label rows spanning seven
						// rows. The hour-0 row carries the label from item 2 in place of a number.
						stringBuilder.AppendLine($"<tr><td rowspan='7'>Before</td></tr>");
						for (int i = -6; i <= 6; i++)
						{
							if (i == 0)
							{
								stringBuilder.AppendLine($"<tr><td>{items[2]}</td><td>0</td><td>{items[count]}</td><td>{items[++count]}</td></tr>");
								stringBuilder.AppendLine($"<tr><td rowspan='7'>After</td></tr>");
							}
							else
							{
								stringBuilder.AppendLine($"<tr><td></td><td>{i.ToString()}</td><td>{items[count]}</td><td>{items[++count]}</td></tr>");
							}

							count++;
						}

						stringBuilder.AppendLine($"</TABLE></br>");
						stringResult = stringBuilder.ToString();
					}
					catch
					{
					}
				}
			}

			return stringResult;
		}

		private static string GenerateHarmonicTidalStreamPanelTable(string tidalStreamString)
		{
			var stringResult = string.Empty;

			if (!string.IsNullOrEmpty(tidalStreamString))
			{
				string[] items = tidalStreamString.Split(',');

				if (items.Count() > 0)
				{
					try
					{
						var stringBuilder = new System.Text.StringBuilder();
						stringBuilder.AppendLine($"<TABLE>");

						// The first two items give the column count and row count. A non-numeric
						// value throws FormatException, and the empty catch returns an empty
						// string.
						var dataCount = Convert.ToInt32(items[0]);
						var timeCount = Convert.ToInt32(items[1]);

						// first row
						stringBuilder.AppendLine($"<tr><th>.</th>");
						for (int i = 0; i < dataCount; i++)
						{
							stringBuilder.AppendLine(string.Format("<th>{0}</th>", items[2 + i]));
						}
						stringBuilder.AppendLine($"</tr>");

						// With dataCount 2 and timeCount 3, items 2 and 3 are column headers,
						// items 4 to 6 are row labels, and the data starts at item 7 (slots),
						// filling rows as 7–8, 9–10 and 11–12. The full list therefore holds 2 + d
						// + t + d × t items.
						int slots = 2 + dataCount + timeCount;
						int dates = 2 + dataCount;
						for (int i = 0; i < timeCount; i++)
						{
							stringBuilder.AppendLine($"<tr>");
							stringBuilder.AppendLine(string.Format("<td>{0}</td>", items[dates + i])); // date value

							// Row i's values start dataCount × i positions past the first data
							// item, so values are stored row by row.
							int dataposition = slots + (dataCount * i);
							for (int j = 0; j < dataCount; j++)
							{
								stringBuilder.AppendLine(string.Format("<td>{0}</td>", items[dataposition + j])); // data values
							}
							stringBuilder.AppendLine($"</tr>");
						}

						stringBuilder.AppendLine($"</TABLE></br>");
						stringResult = stringBuilder.ToString();
					}
					catch
					{
					}
				}
			}

			return stringResult;
		}


		/// <summary>
		/// Called by GenerateFeatureDescription for any feature that is not an S-57 Feature, with
		/// the shared builder passed by ref so the handler can append to it or replace it.
		/// </summary>
		public static OnProcessS101Feature ProcessS101Feature = null;

		/// <summary>
		/// Encoding used by RetrieveTextFileContent to decode text description files as ISO 8859-1
		/// single-byte text.
		/// </summary>
		private static readonly System.Text.Encoding ISO8859 = System.Text.Encoding.GetEncoding("ISO8859-1");


	}
}
