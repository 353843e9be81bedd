namespace Quamero.SkiaUI.WPF
{
	using System;
	using System.Collections.Generic;
	using System.Windows;

	/// <summary>
	/// The application's touch source: listens to the touches of the main window and hands them
	/// on, with the number of touches down, to the chart's touch helpers.
	/// </summary>
	public class JTouch
	{
		// ---------------------------------------------------------------------------------------
		private readonly HashSet<int> touchesDown = new HashSet<int>();

		public event EventHandler<TouchEventArgs> PreviewTouchDown;
		public event EventHandler<TouchEventArgs> PreviewTouchMove;
		public event EventHandler<TouchEventArgs> PreviewTouchUp;
		public event EventHandler<TouchEventArgs> TouchDown;
		public event EventHandler<TouchEventArgs> TouchMove;
		public event EventHandler<TouchEventArgs> TouchUp;

		/// <summary>
		/// Null until <see cref="Initialise"/> has run: the helpers then attach no touch handlers.
		/// </summary>
		public static JTouch Instance { get; private set; }

		// ---------------------------------------------------------------------------------------
		public static void Initialise(UIElement window)
		{
			if (Instance == null)
			{
				Instance = new JTouch(window);
			}
		}

		private JTouch(UIElement window)
		{
			window.PreviewTouchDown += (s, e) =>
			{
				this.touchesDown.Add(e.TouchDevice.Id);
				this.PreviewTouchDown?.Invoke(this, new TouchEventArgs(e.TouchDevice, this.touchesDown.Count));
			};
			window.PreviewTouchMove += (s, e) => this.PreviewTouchMove?.Invoke(this, new TouchEventArgs(e.TouchDevice, this.touchesDown.Count));
			window.PreviewTouchUp += (s, e) =>
			{
				this.touchesDown.Remove(e.TouchDevice.Id);
				this.PreviewTouchUp?.Invoke(this, new TouchEventArgs(e.TouchDevice, this.touchesDown.Count));
			};
			window.TouchDown += (s, e) => this.TouchDown?.Invoke(this, new TouchEventArgs(e.TouchDevice, this.touchesDown.Count));
			window.TouchMove += (s, e) => this.TouchMove?.Invoke(this, new TouchEventArgs(e.TouchDevice, this.touchesDown.Count));
			window.TouchUp += (s, e) => this.TouchUp?.Invoke(this, new TouchEventArgs(e.TouchDevice, this.touchesDown.Count));
		}
	}
}
