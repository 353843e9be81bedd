/*
 * Draws a cursor crosshair and a text readout at the adorner's current geographic position, and
 * keeps a set of depth and under-keel-clearance strings refreshed in the background. The
 * constructor starts a polling loop on the thread pool. Every 500 ms, while DynamicUKCEnabled is
 * true and OnCalcUKC is set, the loop passes GeogPosition to that callback and formats the result
 * into three string fields. Render reads those fields on each draw, so the two run independently
 * and share only those strings.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;
using System;
using System.Threading.Tasks;
using static Quamero.SkiaUI.S101ENCProvider.S101SkiaExtension;

namespace Quamero.SkiaUI.Utils.Adorners
{
	public class CursorAdorner : MouseAdornerBase
	{			
		/// <summary>
		/// All three start empty, so Render shows no depth lines until a lookup has returned a
		/// non-null result and filled strUKC.
		/// </summary>
		private string strChartedDepth = "";
		private string strUKC = "";
		private string strRecommendedSafetyDepth = "";

		public OnCalcUKC OnCalcUKC { get;set;}
		/// <summary>
		/// Both the background loop and Render read this flag on every pass, so it can be set after
		/// construction and takes effect within one polling interval.
		/// </summary>
		public bool DynamicUKCEnabled { get; set; }

		public CursorAdorner(IGISView gISView) : base(gISView)
		{
			// The loop starts before any property is set, so its first passes do nothing until
			// OnCalcUKC and DynamicUKCEnabled are assigned.
			LookUpDepthAsync();
		}

		public override void Render(SKCanvas sKCanvas)
		{
			{
				if (IsEnabled)
				{
					GeogPosition position = GeogPosition;

					if (position != null)
					{
						// Each arm reaches cursorSize + 5 pixels from the centre, so each line is
						// 150 px long and is centred on the cursor pixel.
						float cursorSize = 70;

						using (SKPaint greenLine = new SKPaint())
						{
							// A colour-token callback, if supplied, overrides the theme's CURSR
							// brush.
							greenLine.Color = OnGetColourFromToken != null ? OnGetColourFromToken.Invoke("CURSR") : ENCTheme.Brush(Drasavo.Data.S52.S52Brush.CURSR, 0).Invoke().Color;
							greenLine.StrokeWidth = 4.0f;
							greenLine.StrokeCap = SKStrokeCap.Round;

							var pix = GISView.GetPixelPoint(new GPoint(position.Longitude, position.Latitude));

							sKCanvas.DrawLine(new SKPoint(pix.X - (cursorSize + 5), pix.Y), new SKPoint(pix.X + (cursorSize + 5), pix.Y), greenLine);
							sKCanvas.DrawLine(new SKPoint(pix.X, pix.Y - (cursorSize + 5)), new SKPoint(pix.X, pix.Y + (cursorSize + 5)), greenLine);

						}

						// Text is stroked twice at the same spot: first a 4 px stroke in the
						// cursor colour, then a 2 px CHBLK stroke on top, which gives outlined
						// lettering.
						using (SKPaint greenLine = new SKPaint())
						{
							greenLine.Color = greenLine.Color = OnGetColourFromToken != null ? OnGetColourFromToken.Invoke("CURSR") : ENCTheme.Brush(Drasavo.Data.S52.S52Brush.CURSR, 0).Invoke().Color;
							greenLine.IsStroke = true;
							greenLine.StrokeWidth = 4.0f;


							using (SKPaint blackOutLine = new SKPaint())
							{
								blackOutLine.Color = OnGetColourFromToken != null ? OnGetColourFromToken.Invoke("CHBLK") : ENCTheme.Brush(Drasavo.Data.S52.S52Brush.CHBLK, 0).Invoke().Color;
								blackOutLine.IsStroke = true;
								blackOutLine.StrokeWidth = 2.0f;

								// The readout is anchored at the cursor pixel itself, so the text
								// starts at the crosshair centre.
								SKPoint skPosition = PointAdapter.Convert(GISView.GetPixelPoint(position.Point));

								using (SKTextBlob sKText = AdornerHelper.GetFormattedText(string.Format("{0}   {1} Map Scale 1:{2}", position.LatitudeAsString, position.LongitudeAsString, GISView.ViewScale), 22, "Arial"))
								{
									sKCanvas.DrawText(sKText, skPosition.X, skPosition.Y, greenLine);
									sKCanvas.DrawText(sKText, skPosition.X, skPosition.Y, blackOutLine);
								}

								// The three depth lines are stacked 30, 60 and 90 px below the
								// position line, and they appear only when the feature is on and a
								// UKC string exists.
								if (DynamicUKCEnabled && !string.IsNullOrEmpty(strUKC))
								{
									using (SKTextBlob sKChartedDepth = AdornerHelper.GetFormattedText(strChartedDepth, 22, "Arial"))
									{
										sKCanvas.DrawText(sKChartedDepth, skPosition.X, skPosition.Y + 30, greenLine);
										sKCanvas.DrawText(sKChartedDepth, skPosition.X, skPosition.Y + 30, blackOutLine);
									}

									using (SKTextBlob sKUKC = AdornerHelper.GetFormattedText(strUKC, 22, "Arial"))
									{
										sKCanvas.DrawText(sKUKC, skPosition.X, skPosition.Y + 60, greenLine);
										sKCanvas.DrawText(sKUKC, skPosition.X, skPosition.Y + 60, blackOutLine);
									}

									using (SKTextBlob sKRecommendedSafetyDepth = AdornerHelper.GetFormattedText(strRecommendedSafetyDepth, 22, "Arial"))
									{
										sKCanvas.DrawText(sKRecommendedSafetyDepth, skPosition.X, skPosition.Y + 90, greenLine);
										sKCanvas.DrawText(sKRecommendedSafetyDepth, skPosition.X, skPosition.Y + 90, blackOutLine);
									}
								}
							}
						}
					}
				}
			}
		}

		private void LookUpDepthAsync()
		{
			// Each pass runs on a pool thread. The finally block waits 500 ms and then calls this
			// method again, which queues the next pass even if the callback throws.
			Task.Run(() =>
			{
				try
				{
				if (DynamicUKCEnabled && OnCalcUKC != null)
				{
					IUkcResults ukcResults = OnCalcUKC.Invoke(GeogPosition);

					// A null result leaves the strings from the previous lookup in place.
					if(ukcResults != null)
					{

						// For example, a ChartedDepth of 12.3456 is formatted as "Charted Depth
						// 12.346 m (" followed by the source and ")".
						strChartedDepth = string.Format("Charted Depth {0:0.000} {1} ({2})", ukcResults.ChartedDepth, "m", ukcResults.Source);

						strUKC = string.Format("UKC {0:0.000} {1} ", ukcResults.UKC, "m");

						strRecommendedSafetyDepth = string.Format("Recommended Safety Depth {0:0.000} {1} ", ukcResults.RecommendedSafetyDepth, "m");

					}
				}

				}
				finally
				{
				Task.Delay(500).Wait();
				LookUpDepthAsync();
				}
			});
		}
	}
}
