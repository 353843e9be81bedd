/*
 * Draws a swell animation over the globe with a fading trail of recent frames, and builds that
 * animation from a pair of swell GRIB records. The constructor registers the instance as the
 * static TheAdorner and wires the presenter's pan and zoom events: starting to move stops the
 * animation and clears the trail, and finishing restarts it through a debouncer. Render records
 * the canvas bounds on its first call. While the animation runs, Render advances it, pushes the
 * new frame into a six-slot circular buffer and draws every buffered frame with increasing
 * opacity. LoadData converts the u and v records and replaces Animation. StartAnimation needs
 * canvas bounds, which exist only after a render or after a LoadData made once Bounds is known.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Drasavo.Data.Utils;
using Drasavo.GFS;
using Drasavo.IO.Spatial;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Weather.Animations.Common;
using Quamero.SkiaUI.Weather.Animations.SwellAnimation;
using Tortedex.GribCS.Grib2;
using SkiaSharp;

namespace Quamero.GFS.SkiaUI
{
    public class SwellAnimationAdorner : AdornerBase, IAnimatedAdorner
    {
	    #region Public Properties

	    /// <summary>
	    /// Set by each constructor call, so all wired event handlers act on the most recently built
	    /// instance.
	    /// </summary>
	    public static SwellAnimationAdorner TheAdorner { get; private set; }
	    public GlobePresenter Presenter { get; private set; }
	    public SwellAnimation Animation { get; private set; }

	    public override bool IsEnabled
	    {
		    // Requires both the flag and a view scale of at least WeatherAdorner.MinDisplayScale,
		    // so zooming below that scale disables the adorner even when the flag is set.
		    get { return isEnabled && GISView.ViewScale >= WeatherAdorner.MinDisplayScale; }
		    set { isEnabled = value; }
	    }

	    public SKRectI Bounds { get; set; } = SKRectI.Empty;

	    #endregion

	    #region Internal

	    /// <summary>
	    /// Frame count for the trail; StopAnimation recreates the buffer with this size.
	    /// </summary>
	    private static int trailEffectSnapshotsCount = 6;
	    private CircularBuffer<SKImage> trailEffectSnapshotsBuffer = new(trailEffectSnapshotsCount);
	    /// <summary>
	    /// Static, so every instance shares this one debouncer with its 500 ms window.
	    /// </summary>
	    private static readonly Debouncer _debouncer = new(TimeSpan.FromMilliseconds(500));
	    private CanvasBounds canvasBounds;
	    private bool isEnabled;

	    #endregion

	    public SwellAnimationAdorner(GlobePresenter presenter) : base(presenter)
	    {
		    TheAdorner = this;
		    Presenter = presenter;
		    presenter.OnStartPan += () => { TheAdorner.StopAnimation(); };
		    // Pan end and zoom end both go through the debouncer rather than calling
		    // StartAnimation directly.
		    presenter.OnEndPan += async () => { await _debouncer.DebounceAsync(TheAdorner.StartAnimation); };
		    presenter.OnBeginZoom += _ => { TheAdorner.StopAnimation(); };
		    presenter.OnEndZoom += async () => { await _debouncer.DebounceAsync(TheAdorner.StartAnimation); };
	    }

	    public override void Render(SKCanvas canvas)
	    {
		    if (Bounds.IsEmpty)
		    {
			    // Captured once from the first canvas's device clip and not refreshed afterwards;
			    // Width and Height take Right and Bottom, which equal the size when the clip
			    // starts at the origin.
			    Bounds = canvas.DeviceClipBounds;
			    canvasBounds = new CanvasBounds()
			    {
				    X = Bounds.Left,
				    Y = Bounds.Top,
				    XMax = Bounds.Right,
				    YMax = Bounds.Bottom,
				    Width = Bounds.Right,
				    Height = Bounds.Bottom
			    };
		    }

		    if (!IsEnabled)
			    return;

		    if (Animation != null && Animation.IsRunning)
		    {
			    Animation.Evolve();

			    SKImage snapshot = Animation.Draw();
			    // The frame pushed out of the full buffer is no longer drawn, so it is disposed.
			    trailEffectSnapshotsBuffer.Push(snapshot)?.Dispose();

			    // Item i is drawn at opacity i / count / 1.5, so with six items the values are 0,
			    // 0.11, 0.22, 0.33, 0.44 and 0.56; later items are more opaque and none is fully
			    // opaque.
			    for (int i = 0; i < trailEffectSnapshotsBuffer.GetItems().Length; i++)
			    {
				    SKImage image = trailEffectSnapshotsBuffer.GetItems()[i];
				    float opacity = (float)i / trailEffectSnapshotsBuffer.GetItems().Length / 1.5f;
				    DrawSnapshot(canvas, image, opacity);
			    }
		    }
	    }

	    public async Task StartAnimation()
	    {
		    if (!IsEnabled)
			    return;

		    if (Animation == null)
			    return;
		    if (Animation.IsRunning)
			    return;

		    // Bounds from the first render are used only if the animation has none; before any
		    // render this stays null and the start is skipped.
		    Animation.CanvasBounds??= canvasBounds;

		    if (Animation.CanvasBounds == null)
			    return;

		    // Passes the visible geographic extent from GetExtent together with the current zoom
		    // level.
		    await Animation.Start(GetExtent(), Presenter.ZoomLevel);
	    }

	    public void StopAnimation()
	    {
		    // When disabled it returns before stopping the animation or clearing the trail.
		    if (!IsEnabled)
			    return;

		    Animation?.Stop();

		    // Disposes every buffered frame and replaces the buffer, so no frame from before a pan
		    // or zoom reappears in the trail.
		    foreach (SKImage image in trailEffectSnapshotsBuffer.GetItems())
		    {
			    image?.Dispose();
		    }

		    trailEffectSnapshotsBuffer = new CircularBuffer<SKImage>(trailEffectSnapshotsCount);
	    }

	    private void DrawSnapshot(SKCanvas canvas, SKImage image, float opacity)
	    {
		    using SKPaint paint = new SKPaint();
		    // Maps opacity 0..1 to alpha 0..255; the white paint's alpha scales the drawn image.
		    paint.Color = SKColors.White.WithAlpha((byte)(opacity * 255));
		    canvas.DrawImage(image, 0, 0, paint);
	    }

	    // Load data
	    public void LoadData(int? timestamp = null)
	    {
		    // Returns without touching Animation when the store has no timestamps or either swell
		    // record is missing.
		    var data = GetAnimationData(timestamp);
		    if (data == null)
			    return;

		    // Replaces any existing animation without stopping it. The bounds come from the
		    // current Bounds and stay unset until the first render.
		    Animation = new SwellAnimation(data)
		    {
			    CanvasBounds = Bounds.IsEmpty ? null : new CanvasBounds()
			    {
				    X = Bounds.Left,
				    Y = Bounds.Top,
				    XMax = Bounds.Right,
				    YMax = Bounds.Bottom,
				    Width = Bounds.Right,
				    Height = Bounds.Bottom
			    }
		    };
	    }

	    private double[][] GetExtent()
	    {
		    // The far corner is the viewer size scaled by the media view factors; the result is
		    // [[left x, bottom y], [right x, top y]].
		    GPoint topLeft = Presenter.GetGeographicPoint(0, 0);
		    GPoint bottomRight =
			    Presenter.GetGeographicPoint(
				    Presenter.GlobeViewer.Width * MediaConverter.ViewFactorWidth,
				    Presenter.GlobeViewer.Height * MediaConverter.ViewFactorHeight);
		    return new[] { new[] { topLeft.x, bottomRight.y }, new[] { bottomRight.x, topLeft.y } };
	    }

	    public AnimationData[] GetAnimationData(int? timestamp = null)
	    {
		    if (WorldWeather.Singleton.Store.Timestamps.Count == 0)
			    return null;
		    // Without a timestamp, falls back to the value of the first stored timestamp.
		    timestamp ??= WorldWeather.Singleton.Store.Timestamps.First().Value;
		    (Grib2Record, Grib2Record) t = WorldWeather.Singleton.GetWorldSwellDataRecords(timestamp.Value);
		    var u = t.Item1;
		    var v = t.Item2;
		    if (u == null || v == null)
			    return null;
		    // The u record's data comes first and the v record's second.
		    return new[] { ConvertDataRecord(u), ConvertDataRecord(v) };
	    }

	    private AnimationData ConvertDataRecord(Grib2Record record)
	    {
		    var data = new AnimationData();
		    int cols = WorldWeather.DATA_COLS_QUARTER_DEGREE;
		    int rows = WorldWeather.DATA_ROWS_QUARTER_DEGREE;
		    // Grid spacing and size are copied from the record, but the origin is fixed at
		    // longitude 0, latitude 85; the quarter-degree dimensions above drive the reshaping
		    // below.
		    var header = new DataHeader
		    {
			    ParameterCategory = record.PDS.ParameterCategory,
			    ParameterNumber = record.PDS.ParameterNumber,
			    ForecastTime = record.PDS.ForecastTime,
			    RefTime = record.ID.ReferenceTime,
			    Dx = record.GDS.Dx,
			    Dy = record.GDS.Dy,
			    Nx = record.GDS.Nx,
			    Ny = record.GDS.Ny,
			    Lo1 = 0,
			    La1 = 85
		    };
		    data.Header = header;

		    var values = WorldWeather.Singleton.SwellStore.Grib2Data.getData(record.getGdsOffset(),
			    record.getPdsOffset());
		    // Hands ShiftDataColumns the first cols/2 column indices with a shift of cols/2, then
		    // reverses the row order of the result.
		    values = WorldWeather.ShiftDataColumns(values, cols,
			    Enumerable.Range(0, cols / 2).ToArray(), cols / 2);
		    values = WorldWeather.ReverseDataRows(values, rows, cols);

		    data.Items = values.ToList();

		    return data;
	    }
    }
}
