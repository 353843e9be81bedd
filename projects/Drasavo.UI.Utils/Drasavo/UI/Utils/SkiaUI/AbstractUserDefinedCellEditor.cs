using System;
using System.Linq;
using System.Numerics;
using System.Windows;
using Drasavo.IO.Spatial;
using Drasavo.Navigation;
using Quamero.Data.S100;
using Quamero.GlobeViewer.GlobeView;
using GlobeView = Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.Adorners;
using Quamero.SkiaUI.WPF;
using SkiaSharp;

namespace Drasavo.UI.Utils.SkiaUI
{
	/// <summary>
	/// Same select, insert and drag logic as AbstractLineEditor but for a user-defined cell feature
	/// stored as a GM_Curve or the first exterior curve of a GM_Surface.
	/// </summary>
	public class AbstractUserDefinedCellEditor : AbstractMultiTouchHelper
	{
		/// <summary>
		/// Kept between calls; if the feature is neither curve nor surface the curve from an
		/// earlier call stays selected.
		/// </summary>
		protected GM_Curve selectedCurve;
		protected GM_Point selectedPoint;
		/// <summary>
		/// -1 means no segment was hit and the next insert appends at the end.
		/// </summary>
		protected int insertIndex = -1;

		public AbstractUserDefinedCellEditor(GlobePresenter presenter, UserDefinedCellAdorner userDefinedCellAdorner)
            : base(presenter)
		{
			UserDefinedCellAdorner = userDefinedCellAdorner;
		}

		public UserDefinedCellAdorner UserDefinedCellAdorner { get; private set; }

		//Returns true if we want to stop the event
		protected bool TrySelectedPoint(Point currentPoint)
		{
			bool returnValue = false;
			#region check if it is edit mode
			if (GlobeViewer.MouseToolMode != GlobeView.MouseToolMode.LineEdit)
			{
				//if not edit mode -> do not need to stop event
				return returnValue;
			}
			#endregion

			double prevDistance = 999999999d;

			#region Find GM_Curve that will be affected
			// SelectedFeature must be set; a null feature throws here.
			GM_Curve part = UserDefinedCellAdorner.SelectedFeature.Spatial as GM_Curve;

			if (part != null)
			{
				selectedCurve = part;
			}
			else
			{
				GM_Surface surface = UserDefinedCellAdorner.SelectedFeature.Spatial as GM_Surface;
				if (surface != null)
				{
					selectedCurve = surface.Exterior.Curves.FirstOrDefault();
				}
			}
			#endregion

			#region Try to find the closest selectedPoint to the location of the finger on the screen (currentPoint)
			if (selectedCurve != null)
			{
				// Defaults to the first boundary point even when nothing is near the tap, so
				// SelectedPoint is never null after a non-empty curve.
				selectedPoint = selectedCurve.Boundary.FirstOrDefault();
				foreach (var linePoint in selectedCurve.Boundary)
				{
					var newPoint = GISView.GetPixelPoint(linePoint.AsGeogPosition.Point);
					SKPoint pixelPoint = new SKPoint(newPoint.X, newPoint.Y);
					var currentDistance = AdornerHelper.DistanceBetween(new SKPoint((float)currentPoint.X, (float)currentPoint.Y), pixelPoint);
					if (currentDistance < AdornerHelper.Proximity)
					{
						if (currentDistance < prevDistance)
						{
							prevDistance = currentDistance;
							selectedPoint = linePoint;
							MouseDownOperation = MouseDownOperation.SelectPoint;

							//If we selected the point -> need to stop event (even if we do not insert the point)
							return true;
						}
					}
				}
			}
			#endregion
			return returnValue;
		}

        /// <summary>
        /// Try to find the segment of the selected curve where we want to insert the point
        /// Only insertIndex will be set, real point will be inserted during "move" event.
        /// All checks are done in TestProximity
        /// Look also at the GlobeCanvas_MouseMove and GlobeCanvas_MouseLeftButtonDown methods
        /// </summary>
        protected void TryInsertLinePoint(Point point)
		{
			// Reset on every call so a stale index never survives a miss.
			insertIndex = -1;
			#region check if it is edit mode
			if (GlobeViewer.MouseToolMode != GlobeView.MouseToolMode.LineEdit) { return; }
			#endregion

			#region To reset MouseDown operation in case of one-touch
			if (MouseDownOperation == MouseDownOperation.InsertLinePoint)
			{
				MouseDownOperation = MouseDownOperation.None;
			}
			#endregion


			if (MouseDownOperation == MouseDownOperation.None && selectedCurve != null)
			{
				//Loop to find between which line point to insert
				for (int index = 0; index < selectedCurve.Boundary.Count - 1; index++)
				{
					GM_Point start = selectedCurve.Boundary[index];
					GM_Point end = selectedCurve.Boundary[index + 1];

					//check if we can insert into start-end segment (look at multiple world versions by using offset)
					if (TestProximity(point, start, end, 0) || TestProximity(point, start, end, -360) || TestProximity(point, start, end, 360))
					{
                        //select InsertLinePoint tool and save index
                        MouseDownOperation = MouseDownOperation.InsertLinePoint;
						// The loop keeps going, so the last matching segment decides; IndexOf
						// returns the first equal point, which differs from index + 1 if the
						// boundary repeats a point.
						insertIndex = selectedCurve.Boundary.IndexOf(end);
					}
				}
			}
		}

        /// <summary>
        /// Main method for check if insert is enabled for a given segment.
        /// Calculaes distance between segment points and mouse click point
        /// </summary>
        /// <param name="point">Current point/mouse position</param>
        /// <param name="A">start point of segment</param>
        /// <param name="B">end point of segment</param>
        /// <param name="offset">for looping - check segment if it between 0, -360 and 360</param>
        /// <returns></returns>
		protected bool TestProximity(Point point, GM_Point A, GM_Point B, int offset)
		{
			bool returnValue = false;
			Point startPointReal, endPointReal;

			GPoint BPoint = new GPoint(point.X, point.Y);

			startPointReal = GlobeViewer.GetPixelPoint(A.AsGeogPosition.Point.Clone(offset, 0));

			GPoint startPoint = new GPoint(startPointReal.X, startPointReal.Y);
			
			// Denormalised against the start so a date-line crossing segment is tested on its
			// short span.
			GPoint denormalizedPoint = AdornerHelper.DenormaliseForDisplay(A.AsGeogPosition.Point, B.AsGeogPosition.Point, 0);

			endPointReal = GlobeViewer.GetPixelPoint(new GPoint(denormalizedPoint.x, denormalizedPoint.y).Clone(offset, 0));

			GPoint endPoint = new GPoint(endPointReal.X, endPointReal.Y);



			double topY = Math.Max(startPointReal.Y, endPointReal.Y);
			double BottomY = Math.Min(startPointReal.Y, endPointReal.Y);
			double rightX = Math.Max(startPointReal.X, endPointReal.X);
			double leftX = Math.Min(startPointReal.X, endPointReal.X);

			// A horizontal or vertical segment has no height or width, so its distance is the offset on the other axis
			if (topY == BottomY || rightX == leftX)
			{
				if (topY == BottomY && point.X > leftX && point.X < rightX)
				{
					returnValue = Math.Abs(point.Y - topY) < AdornerHelper.Proximity;
				}
				else if (rightX == leftX && point.Y > BottomY && point.Y < topY)
				{
					returnValue = Math.Abs(point.X - leftX) < AdornerHelper.Proximity;
				}
			}
			/// Check whether the point is between the line segment
			else if (point.X > leftX && point.X < rightX && point.Y < topY && point.Y > BottomY)
			{
				// Calculate end point gradient
				double endGradient = EquationOfLine.GetGradient(startPoint, endPoint);

				// Find the gradient of perpendicular line between mid-line segment and mouse position
				double perpendicularGradient = EquationOfLine.GetPerpendicularGradient(startPoint, endPoint);



				// Find the c (indepent term)
				double cOfPerpendicularLine = EquationOfLine.GetC(startPoint, endGradient);
				double cOfRedGPii = EquationOfLine.GetC(BPoint, perpendicularGradient);

				// Get the Intersection of both Line
				GPoint pointAlongLine =
					EquationOfLine.GetInterSection(endGradient, cOfPerpendicularLine, perpendicularGradient, cOfRedGPii);

				if (EquationOfLine.DistanceBetween(BPoint, pointAlongLine) < AdornerHelper.Proximity)
				{
					returnValue = true;
				}

            }
            return returnValue;
		}

        /// <summary>
        /// Insert in line based on insert index calculated before during "move" event
        /// Look also at the GlobeCanvas_MouseMove and GlobeCanvas_MouseLeftButtonDown methods
        /// </summary>
        /// <param name="currentPoint">Coordinates of the current point (mouse)</param>
		protected void InsertLinePoint(Point currentPoint)
		{
			#region check if it is edit mode
			if (GlobeViewer.MouseToolMode != GlobeView.MouseToolMode.LineEdit) { return; }
			#endregion

			var point = GlobeViewer.GetGeographicPoint(currentPoint);
			// Coordinates are narrowed to float for GM_Point.
			selectedPoint = new GM_Point((float)point.x, (float)point.y);
			//mid line insert point
			if (insertIndex > -1 && insertIndex < selectedCurve.Boundary.Count)
			{
				selectedCurve.Boundary.Insert(insertIndex, selectedPoint);
			}
			else //Add new point at the end of the list (click outside the line)
			{
				selectedCurve.Boundary.Add(selectedPoint);
				insertIndex = -1;
			}
		}

		public GM_Point SelectedPoint
		{
			get
			{
				return selectedPoint;
			}
		}

		public GM_Curve SelectedCurve
		{
			get
			{
				return selectedCurve;
			}
		}

	}
}
