/*
 * Draws values from a GRIB file as text labels on a globe view. Setting GribFile opens the file,
 * reads its edition through a separate stream, scans it with the matching GRIB 1 or GRIB 2 reader,
 * selects the first forecast time and calls DisplayGrib. DisplayGrib keeps only the GRIB 2 records
 * at the selected forecast time with parameter number 196, and walks the grid of the first one.
 * PlotReading writes each scaled value at its screen point. Drawing needs a canvas stored by
 * OnRender, so before the first render every point is skipped.
 */
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Drasavo.Data.General;
using Tortedex.GribCS.Grib1;
using Tortedex.GribCS.Grib2;
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using System.Numerics;
using Drasavo.Data.Navigation;
using System.IO;
using SkiaSharp;

namespace Drasavo.GFS
{

    public class GribAdorner : AdornerBase
    {
        private string gribFile;
        /// <summary>
        /// Holds a record from ForecastTimes, which GetRecords casts to Grib2Record to read its
        /// forecast time.
        /// </summary>
        private object selectedForecast;

        /// <summary>
        /// Canvas from the latest OnRender call; it stays set between renders and is null until the
        /// first one.
        /// </summary>
        private SKCanvas drawingContext;

        private Grib1Input grib1Input;
        private Grib1Data grib1Data;

        private Grib2Input grib2Input;
        private Grib2Data grib2Data;

        public GribAdorner(GlobePresenter presenter) : base(presenter)
        {

        }

        public string GribFile
        {
            get => gribFile;
            set
            {
                // The path is stored before the try, so it is kept even when opening or scanning
                // fails.
                gribFile = value;
                try
                {
                    if (System.IO.File.Exists(gribFile))
                    {
                        System.IO.FileStream FileReader = new System.IO.FileStream(gribFile, System.IO.FileMode.Open,
                            System.IO.FileAccess.Read, System.IO.FileShare.Read);


                        // The edition is read on its own stream, so FileReader is still at the
                        // start of the file when a reader is built on it.
                        int e = DetermineGribEdition();

                        switch (e)
                        {
                            case 1:
                                grib1Input = new Grib1Input(FileReader);
                                grib1Input.scan(false, false);  //Read the whole file and create the inventory.

                                byte[] bytes = new byte[100];
                                FileReader.Seek(129400, System.IO.SeekOrigin.Begin);
                                FileReader.Read(bytes, 0, 100);
                                grib1Data = new Grib1Data(FileReader);

                                // Only the input field for the detected edition stays set, because
                                // ForecastTimes and DisplayGrib choose the edition by which field
                                // is non-null.
                                grib2Input = null;
                                break;
                            case 2:
                                grib2Input = new Grib2Input(FileReader);
                                grib2Input.scan(false, false);

                                grib2Data = new Grib2Data(FileReader);

                                grib1Input = null;
                                break;
                        }

                        // The SelectedForecast setter also invalidates the view, so the first
                        // forecast time is drawn on the next render.
                        SelectedForecast = ForecastTimes.FirstOrDefault();

                        DisplayGrib();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while opening or scanning is handed to ExceptionHandler instead
                    // of leaving the setter.
                    new ExceptionHandler(ex);
                }
            }
        }

        public object SelectedForecast
        {
            get => selectedForecast;
            set 
            {
                selectedForecast = value;
                base.InvalidateVisual();
            }
        }

        protected void OnRender(SKCanvas drawingContext)
        {
           this.drawingContext = drawingContext;

            DisplayGrib();
        }

        /// <summary>
        /// Gets records by date
        /// </summary>
        public List<Tortedex.GribCS.Grib2.Grib2Record> GetRecords()
        {
            // Each record's forecast time is compared with that of the selected forecast, so
            // selectedForecast must hold a Grib2Record and grib2Input must be set.
            return grib2Input.Records.Cast<Grib2Record>().
                Where(record => record.PDS.ForecastTime == ((Grib2Record)selectedForecast).PDS.ForecastTime).
                ToList();
        }

        public void DisplayGrib()
        {
            if (grib2Input != null)
            {
                // Of the records at the selected time, only those with parameter number 196 are
                // kept, and only the first of them is plotted.
                var records = GetRecords().Cast<Grib2Record>().
                    Where(record => record.PDS.ParameterNumber == 196);
                var c = records.Count();

                Grib2Record record = records.FirstOrDefault();
                if (record != null)
                {
                    // Each value is multiplied by 100000 before it is labelled.
                    DisplayRecord(record, 100000);
                }
            }
        }

        private void DisplayRecord(Grib2Record record, double scale = 0)
        {
            try
            {
                // Only grid definition template 0, the regular latitude/longitude grid of GRIB2,
                // is plotted; other grids draw nothing.
                if (record.GDS.Gdtn == 0)
                {
                    //Plot a 1x1 degree square around each node.
                    double[] x = new double[record.GDS.Nx];
                    double[] y = new double[record.GDS.Ny];
                    double[,] d = new double[record.GDS.Nx, record.GDS.Ny];

                    double lat = record.GDS.La1;
                    double lng = record.GDS.Lo1;

                    // The section offsets let Grib2Data read this record's values from the shared
                    // file stream.
                    long gds_offset = record.getGdsOffset();
                    long pds_offset = record.getPdsOffset();

                    float[] data = grib2Data.getData(gds_offset, pds_offset);

                    if (data.Count() > 0)
                    {
                        //Read the data into the array.
                        double lat0 = lat;
                        double lon0 = lng;
                        for (int j = 0; j < record.GDS.Ny; j++)
                        {
                            // An exception in one row is swallowed, and the loop goes on with the
                            // next row.
                            try
                            {
                                // Latitude steps by Dy per row, for example La1 10, Dy 0.5, j 2
                                // gives 11.
                                lat0 = lat + record.GDS.Dy * j;
                                y[j] = lat0;
                                for (int i = 0; i < record.GDS.Nx; i++)
                                {
                                    lon0 = lng + record.GDS.Dx * i;
                                    x[i] = lon0;
                                    // Values are stored row by row, for example Nx 360, i 5, j 2
                                    // gives k = 5 + 720 = 725.
                                    int k = i + j * record.GDS.Nx;
                                    // Grid points past the end of the data array are skipped
                                    // instead of read.
                                    if (k < data.Count())
                                    {
                                        double val = data[k] * scale;
                                        d[i, j] = val;
                                        PlotReading(lat0, lon0, val);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }


        private void PlotReading(double lat, double lng, double value)
        {
            if (drawingContext != null)
            {
                GeogPosition p = new GeogPosition(lat, lng, true);
                TextPoint text_point = new TextPoint(p.Latitude, p.Longitude);

                string s = value.ToString("0.00");
                // GPoint takes longitude first, then latitude, and GISView maps it to a pixel
                // position.
                GPoint g = new GPoint((double)text_point.Longitude, (double)text_point.Latitude);
                Vector2 v = GISView.GetPixelPoint(g);
                // Each label is a text blob built with size 10 and font Arial, and it is disposed
                // right after drawing.
                using (SKTextBlob textBlob = AdornerHelper.GetFormattedText(s, 10, "Arial"))
                {
                    drawingContext.DrawText(textBlob, v.X, v.Y, AdornerHelper.TextBrush);
                }
            }
        }

        public IEnumerable<object> ForecastTimes
        {
            get
            {
                IEnumerable<object> records = null;
                if (grib1Input != null)
                {
                    // Keeps the records whose parameter number matches the first record's, giving
                    // one entry per forecast time of that parameter.
                    records = grib1Input.Records.Cast<Grib1Record>().Where(record =>
                        record.PDS.ParameterNumber == ((Grib1Record)grib1Input.Records[0]).PDS.ParameterNumber);
                }
                else if (grib2Input != null)
                {
                    records = grib2Input.Records.Cast<Grib2Record>().Where(record =>
                        record.PDS.ParameterNumber == ((Grib2Record)grib2Input.Records[0]).PDS.ParameterNumber);
                }
                // Null when neither input is set, for example before any file has been loaded.
                return records;
            }
        }

        /// <summary>
        /// Determine the edition number of grib file, 1, 2 or none of these
        /// </summary>
        private int DetermineGribEdition()
        {
            using FileStream fs = new FileStream(gribFile, FileMode.Open, FileAccess.Read);
            // Grib1Input is used here only to read the edition number, and the using declaration
            // closes the stream when the method returns.
            Grib1Input i = new Grib1Input(fs);
            return i.Edition;
        }
    }
}
