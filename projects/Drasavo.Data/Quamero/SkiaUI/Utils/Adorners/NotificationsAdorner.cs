/*
 * Draws the current notifications as a centered column of rows over the globe view and caches the
 * drawing as an image. Render takes the service's _lock and sizes a panel at most 450 × density
 * wide, centered horizontally and spanning the full view height. It repaints into an offscreen
 * surface only when the service's ChangeCount or the panel size has changed; otherwise it redraws
 * the cached snapshot. Notifications with a null or empty message are dropped before
 * CreateNotificationsElements turns them into rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.UI;
using Quamero.SkiaUI.Utils.UI.Components;
using Quamero.SkiaUI.Utils.UI.Components.Generic;
using Quamero.SkiaUI.Utils.UI.UIHelpers;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.Adorners
{
	/// <summary>
	/// Adorner that renders the current notifications over the globe view
	/// </summary>
	public class NotificationsAdorner : AdornerBase
	{
		NotificationsService source;

		GlobePresenter presenter;

		public Container ContainerElement { get; set; }

		public QuameroIcons ICONS { get; set; }

		public QuameroPaints TEXT_PAINTS { get; set; }

		public QuameroPaints FILL_PAINTS { get; set; }

		public SKRect AdornerBounds { get; set; }

		/// <summary>
		/// Scales the panel width and row heights; the constructor also copies it into
		/// UIElement.Density.
		/// </summary>
		public double density = 1;

		/// <summary>
		/// ChangeCount of the service as of the last snapshot taken.
		/// </summary>
		int changeCount = -1;

		/// <summary>
		/// Last rendered panel image, drawn at the panel's top-left corner.
		/// </summary>
		SKImage frameSnapshot;

		public NotificationsAdorner(GlobePresenter presenter, NotificationsService source, double density = 1) : base(presenter)
		{
			if (presenter == null)
				throw new ArgumentNullException(nameof(presenter));
			if (source == null)
				throw new ArgumentNullException(nameof(source));

			this.presenter = presenter;
			this.source = source;
			this.density = density;
			// UIElement.Density is set through the type rather than an instance, so the most
			// recently constructed adorner decides the density used by those elements.
			UIElement.Density=density;
			this.ICONS = new QuameroIcons();
			TEXT_PAINTS = new QuameroPaints( new SKPaint() { IsAntialias = true });
			FILL_PAINTS = new QuameroPaints (new SKPaint(){ IsAntialias=true});
		
		}

		public override void Render(SKCanvas canvas)
		{
			if (!IsEnabled) return;

			// ChangeCount and Notifications are both read inside this one locked section on the
			// service's lock object.
			lock (source._lock)
			{
			

				// With ViewWidth 1200 and density 2, w = min(1200, 900) = 900 and the panel starts
				// at x = 600 − 450 = 150. With ViewWidth 300, w = 300 and the panel starts at 0.
				var w = (float)Math.Min(ViewWidth, 450 * density);
				AdornerBounds = SKRect.Create((ViewWidth / 2) - w / 2, 0, w, ViewHeight);
				// The container is rebuilt on every call, so its size follows the current view.
				ContainerElement = new Container(AdornerBounds);

				var x = ContainerElement.X;
				var y = ContainerElement.Y;
				var width = ContainerElement.Width;
				var height = ContainerElement.Height;

				// The snapshot is reused only while the service's change count matches the last
				// rendered one and its size matches the panel; the starting value of -1 forces a
				// render on the first call.
				if (source.ChangeCount == changeCount && frameSnapshot != null
					&& frameSnapshot.Width == (int)width && frameSnapshot.Height == (int)height)
				{

					if (frameSnapshot != null)
						canvas.DrawImage(frameSnapshot, x, y);
				
					return;
				}

				// Width and height are truncated to int. If Create returns null, nothing is drawn
				// on this call. changeCount is still updated afterwards, but the size check still
				// forces a repaint on the next call.
				using (var surface = SKSurface.Create(new SKImageInfo((int)width, (int)height)))
				{
					if (surface != null)
					{
						var newCanvas = surface.Canvas;

						// A transparent background lets the globe show through wherever no row is
						// painted.
						newCanvas.Clear(SKColors.Transparent);
						// Remove any notification that does not have a message
						var goodNotifications = source.Notifications.Where(n => !String.IsNullOrEmpty(n.Message)).ToList();
				
						var notificationsElements = CreateNotificationsElements(goodNotifications);

						ContainerElement.Clear();
						ContainerElement.Add(notificationsElements);
						ContainerElement.Render(newCanvas);

						frameSnapshot = surface.Snapshot();

						canvas.DrawImage(frameSnapshot, x, y);
					}
				}

				// Records the count that the new snapshot reflects.
				changeCount = source.ChangeCount;
			}
		}

		/// <summary>
		/// Builds a 35-pixel-high tab bar across the container width. "process" counts spinner and
		/// progress notifications; the info, warning and error counts include only
		/// InformationNotification items. It reads ContainerElement.Width, so ContainerElement must
		/// already be set by Render.
		/// </summary>
		Tabs CreateNotificationsBarElement(List<INotification> data)
		{

			var goodNotifications = data.Where(n => !String.IsNullOrEmpty(n.Message)).ToList();

			var proccessing = goodNotifications.Where(n => n is SpinnerNotfication || n is ProgressNotification).Count();
			var info = goodNotifications.Where(n => n is InformationNotification).ToList();
			var infoCount = info.Where(n => n.Category == Category.INFO).Count();
			var warningCount = info.Where(n => n.Category == Category.WARNING).Count();
			var errors = info.Where(n => n.Category == Category.ERROR).Count();

			var notificationsBar = new Tabs("notificationsBar")
			{
				TabItems = new List<Tab>
				{

	
					new Tab("show_all") { 
						Icon = new Icon(ICONS.Eye,ICONS.PAINTS.Light) 
						
					},
					new Tab("hide_all") {
						Icon = new Icon(ICONS.EyeThrough,ICONS.PAINTS.Light)
					},
					new Tab("process") {
						Icon = new Icon( ICONS.Process,ICONS.PAINTS.Light),
						Label=new Label(proccessing.ToString(),fontSize:16,paint:TEXT_PAINTS.Light)
					},
					new Tab("information") {
						Icon = new Icon(ICONS.Info, ICONS.PAINTS.Info),
						Label=new Label(infoCount.ToString(),fontSize:16,paint:TEXT_PAINTS.Info)

					},
					new Tab("warnings") {
						Icon = new Icon(ICONS.Info, ICONS.PAINTS.Warning),
						Label=new Label(warningCount.ToString(),fontSize:16,paint:TEXT_PAINTS.Warning)
					},
					new Tab("errors") {
						Icon = new Icon(ICONS.Info, ICONS.PAINTS.Error),
						Label=new Label(errors.ToString(),fontSize:16,paint:TEXT_PAINTS.Error)
					},

					new Tab("debug") {
						Icon = new Icon(ICONS.Bug,ICONS.PAINTS.Debug)
					},

				},
				Bounds = SKRect.Create(0, 0, ContainerElement.Width, 35),
				Background = new SKPaint() { Color = SKColor.Parse("#343434") }
			};

			return notificationsBar;
		}

		/// <summary>
		/// Each row is placed at the origin with the container's full width and a height of 50 ×
		/// density, so density 2 gives 100. Progress is copied only for ProgressNotification.
		/// </summary>
		List<Notification> CreateNotificationsElements(List<INotification> notifications)
		{
			var elements = new List<Notification>();
			var h = (float)(50 * density);
			foreach (var notification in notifications)
			{
				var element = new Notification()
				{

					Icon = ICONS.GetCategoryIcon(notification.Category),
					Label = new Label(notification.Message, fontSize: 14, paint: TEXT_PAINTS.Light),
					Bounds = SKRect.Create(0, 0, ContainerElement.Width, h),
					Margin = 2,

				};
				if (notification is ProgressNotification progressData)
				{
					element.Progress = progressData.Progress;
				}
				
				elements.Add(element);
			}
			return elements;
		}
		/// <summary>
		/// Visible width truncated to int, or 0 when there is no presenter.
		/// </summary>
		int ViewWidth
		{
			get
			{
				if (presenter == null)
					return 0;

				return (int)presenter.GlobeViewer.VisibleWidth;
			}
		}
		int ViewHeight
		{
			get
			{
				if (presenter == null)
					return 0;
				return (int)presenter.GlobeViewer.VisibleHeight;
			}
		}
	}
}
