/*
 * Draws ocean current readings from a HYCOM ASCII data set on the globe and answers
 * nearest-reading queries from the same data. Setting FileName loads the main set. It also loads a
 * sibling "B" file when one exists. Readings for the selected time index from both sets are cached
 * in allreadings. The Allreadings getter refills that list lazily whenever it is empty. Changing
 * the time index, hiding the adorner or reloading the file clears the cache, so the next render or
 * query rebuilds it. TheAdorner holds the most recently constructed instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SkiaSharp;
using System.IO;
using Quamero.GFS.SkiaUI;
using Quamero.SkiaUI.GlobeViewer;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Drasavo.Hycom;
using Drasavo.GFS;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;

namespace Quamero.GFS.SkiaUI
{
    public class CurrentAdorner : AdornerBase, IQueryWeatherReadings
    {
		public static CurrentAdorner TheAdorner { get; private set; }
		bool isShowing;

		string fileName;
		public string FileName
		{
			get { return fileName; }
			set
			{
				fileName = value;
				// Reloading happens on every assignment, even when the same name is set again.
				Initialise();
			}
		}
		string fileNameB;
		public string FileNameB
		{
			get { return fileNameB; }
			set
			{
				fileNameB = value;
			}
		}
		
		HycomDataSet hds;
		HycomDataSet hdsb;

		int timeIndex = -1;
		public int SelectedTimeIndex { 
			get
			{
				return timeIndex;
			}
			set
			{
				// Only a real change clears the cache and requests a redraw, so setting the same
				// index repeatedly costs nothing.
				if(timeIndex != value)
				{
					timeIndex = value;
					allreadings.Clear();
					InvalidateVisual();
				}
			}
		}

		List<HycomReading> allreadings = new List<HycomReading>();
		public List<HycomReading> Allreadings
		{
			get
			{
				// An empty list means the cache needs filling. If the data set yields no readings,
				// it is rebuilt on every access.
				if(allreadings != null && allreadings.Count == 0 && hds != null)
				{
					// A negative index falls back to step 0 for both the main set and the B set
					// below.
					var list = hds.GetReadings(SelectedTimeIndex >= 0 ? SelectedTimeIndex : 0);
					allreadings.AddRange(list);
					if(hdsb != null)
					{
						var listb = hdsb.GetReadings(SelectedTimeIndex >= 0 ? SelectedTimeIndex : 0);
						allreadings.AddRange(listb);
					}
				}
				return allreadings;
			}
		}
		
		/// <summary>
		/// Reads only the main set for the given index, bypassing the cache and the B set.
		/// </summary>
		public List<HycomReading> GetReadings(int timeIndex)
		{
			return hds.GetReadings(timeIndex);
		}
		
		public CurrentAdorner(GlobePresenter presenter): base(presenter) 
		{
			TheAdorner = this;
		}
		
		public bool IsShowing
	    {
	    	get { return isShowing; }
	    	set
	    	{
	    		isShowing = value;
	    		if(!isShowing)
				{
					// Clearing on hide means showing again rebuilds the readings for the current
					// time index.
					if(allreadings != null)
						allreadings.Clear();
				}
			}
	    }

		public override void Render(SKCanvas canvas)
		{
			if(IsShowing && hds != null)
			{
				var count = 0;
				foreach(var reading in Allreadings)
				{
					PlotReading(canvas, reading);
					count++;

				}
			}
		}

		void Initialise()
		{
			allreadings.Clear();
			if(File.Exists(FileName))
			{
				hds = new HycomDataSet();
				hds.LoadFromAsciiFile(FileName);
				// The B name keeps the folder, appends "B" to the base name and forces the
				// ".ascii" extension, e.g. "dir/cur.txt" becomes "dir/curB.ascii".
				var path = Path.GetDirectoryName(fileName);
				FileNameB = Path.GetFileNameWithoutExtension(fileName) + "B";
				FileNameB = Path.ChangeExtension(FileNameB, ".ascii");
				FileNameB = Path.Combine(path, FileNameB);
				hdsb = null;
				if(File.Exists(FileNameB))
				{
					hdsb = new HycomDataSet();
					hdsb.LoadFromAsciiFile(FileNameB);
				}
			}
			else
			{
				FileNameB = string.Empty;
				hds = null;
				hdsb = null;
			}
        }

        private void PlotReading(SKCanvas canvas, HycomReading reading)
        {
			try{
				var originalDirection = reading.Direction;
				// Readings are drawn only at view scales up to 40,000,000. A reading whose
				// direction or speed is exactly zero is skipped.
				if(GISView.ViewScale <= 40000000 && reading.Direction != 0 && reading.Speed != 0)
				{
					var position = reading.GeogPosition;
					var point = new TextPoint(position.Latitude, position.Longitude);
					var direction = originalDirection;
					var presenter = AdornerHelper.GetWayPointRotationPresenter("CURENT01", direction) as Quamero.SkiaUI.S57ENCProvider.SimpleSymbolPresenter; 
					if(presenter != null)
						presenter.RenderToScreen(canvas, point);
					// Labels appear only below scale 15,000,000, with one decimal, e.g. speed 1.26
					// gives "1.3 kn".
					if(GISView.ViewScale < 15000000)
					{
						point.Text = string.Format("{0:0.0} {1}", reading.Speed, "kn");
						var text = AdornerHelper.GetFormattedText(point.Text, 8, "Arial");
						if(text != null)
						{
							var pixelPoint = GISView.GetPixelPoint(position.Point);
							var pixelPointAdapter = PointAdapter.Convert(pixelPoint);
							AdornerHelper.PlotPointText(canvas, text, pixelPointAdapter, 8, 8);
						}
					}
				}
			}
            catch
			{
			}
        }
		/// <summary>
		/// A negative index keeps the current selection. A non-negative one goes through
		/// SelectedTimeIndex, which clears the cache when it differs.
		/// </summary>
		public IEnumerable<IWeatherReading> GetWeatherReadingsAtTimeIndex(GeogPosition atPosition, int timeIndex = -1)
		{
			if(timeIndex >= 0)
				SelectedTimeIndex = timeIndex;
            return GetWeatherReadings(atPosition);
		}
		
		/// <summary>
		/// Finds the nearest reading position and returns every cached reading at it, so both sets
		/// can contribute. The Where is deferred and reads the list when enumerated.
		/// </summary>
		public IEnumerable<IWeatherReading> GetWeatherReadings(GeogPosition atPosition)
		{
			var positions = Allreadings.Select(reading => reading.GeogPosition).AsEnumerable();
			var nearest = atPosition.NearestNeighbour(positions);
			return Allreadings.Where(t => t.GeogPosition == nearest);
		}
	
	}
	
}
