/*
 * Feeds a wind animation with U and V wind data from the world weather store. LoadData builds a
 * WindAnimation from GetWindAnimationData and places it on a canvas taken from the adorner's
 * bounds. GetWindAnimationData picks a timestamp, with the first stored one as the default,
 * fetches the wind records for it and converts each one. ConvertDataRecord gives each record a
 * fixed global-grid header and reorders the raw values. GetExtent maps the viewer's corners to
 * geographic coordinates.
 */
using System;
using System.Linq;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.SkiaUI.Utils.Adorners;
using Quamero.SkiaUI.Weather;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Weather.Animations.Common;
using Quamero.SkiaUI.Weather.Animations.Wind;
using Tortedex.GribCS.Grib2.Common;
using SkiaSharp;
using Tortedex.GribCS.Grib2;

namespace Quamero.GFS.SkiaUI
{
    public class WindAnimationAdornerGFS : WindAnimationAdorner
    {
        /// <summary>
        /// Casts the base class's shared instance, so it throws if that instance is not a
        /// WindAnimationAdornerGFS.
        /// </summary>
        new public static WindAnimationAdornerGFS TheAdorner => (WindAnimationAdornerGFS)WindAnimationAdorner.TheAdorner;

        public WindAnimationAdornerGFS(GlobePresenter presenter)
            : base(presenter)
        {
        }

        public void LoadData(int? timestamp = null)
        {
            // Width and Height take Bounds.Right and Bounds.Bottom, which match the real size only
            // when Left and Top are zero.
            Animation = new WindAnimation(GetWindAnimationData(timestamp))
            {
                CanvasBounds = new CanvasBounds
                {
                    X = (double)Bounds.Left,
                    Y = (double)Bounds.Top,
                    XMax = (double)Bounds.Right,
                    YMax = (double)Bounds.Bottom,
                    Width = Bounds.Right,
                    Height = Bounds.Bottom
                }
            };
        }

        /// <summary>
        /// Converts pixel (0,0) and the scaled far corner of the viewer to geographic points, and
        /// returns the pairs {t.x, v.y} and {v.x, t.y}.
        /// </summary>
        double[][] GetExtent()
        {
            var t = Presenter.GetGeographicPoint(0, 0);
            var v = Presenter.GetGeographicPoint(
                Presenter.GlobeViewer.Width * MediaConverter.ViewFactorWidth,
                Presenter.GlobeViewer.Height * MediaConverter.ViewFactorHeight);
            return new double[][]
            {
                new double[]{ t.x, v.y},
                new double[]{ v.x, t.y}
            };

        }

        public AnimationData[] GetWindAnimationData(int? timestamp = null)
        {
            // With no stored timestamps there is nothing to animate, so an empty array is returned
            // before any record lookup.
            if (WorldWeather.Singleton.Store.Timestamps.Count == 0)
                return Array.Empty<AnimationData>();
            if (timestamp == null)
            {
                timestamp = WorldWeather.Singleton.Store.Timestamps.First().Value;
            }
            (Grib2Record windURecord, Grib2Record windVRecord) =
                WorldWeather.Singleton.GetWorldWindDataRecords(timestamp.Value);

            var windURecordData = ConvertDataRecord(windURecord);
            var windVRecordData = ConvertDataRecord(windVRecord);

            // U comes first and V second; the pair is built in this order.
            return new[] { windURecordData, windVRecordData };

        }

        private AnimationData ConvertDataRecord(Grib2Record record)
        {
            var result = new AnimationData();
            // The grid shape is fixed rather than read from the record: 360 columns from longitude
            // 0 to 359, and 171 rows from latitude 85 down to -85 (85 − (−85) + 1 = 171 at one row
            // per degree). Dx and Dy come from the record.
            var header = new DataHeader()
            {
                ParameterCategory = record.PDS.ParameterCategory,
                ParameterNumber = record.PDS.ParameterNumber,
                ForecastTime = record.PDS.ForecastTime,
                RefTime = record.ID.ReferenceTime,
                Dx = record.GDS.Dx,
                Dy = record.GDS.Dy,
                Nx = 360,
                Ny = 171,
                Lo1 = 0,
                La1 = 85,
                Lo2 =359,
                La2 = -85

            };
            result.Header = header;
            var items = WorldWeather.Singleton.Store.Grib2Data.getData(
                record.getGdsOffset(),
                record.getPdsOffset());
            // The source data is weird and needs some shifting around
            items = WorldWeather.ReverseDataRows(items, header.Ny, header.Nx);
            // Columns 0 through DATA_COLS/2 − 1 are shifted by DATA_COLS/2, which is half the row
            // width, after the rows have been reversed.
            items = WorldWeather.ShiftDataColumns(items, header.Nx, Enumerable.Range(0, WorldWeather.DATA_COLS / 2).ToArray(), WorldWeather.DATA_COLS / 2);
            result.Items = items.ToList();

            return result;
        }

    }
}
