namespace Quamero.SkiaUI.WPF
{
	using System;
	using System.Windows;
	using System.Windows.Input;

	/// <summary>
	/// One touch reported by <see cref="JTouch"/>: its id, how many touches are down, and its
	/// position relative to any element.
	/// </summary>
	public class TouchEventArgs : EventArgs
	{
		// ---------------------------------------------------------------------------------------
		private readonly TouchDevice device;

		public TouchEventArgs(TouchDevice device, int count)
		{
			this.device = device;
			this.Count = count;
		}

		/// <summary>
		/// The id of the touch device (stays the same from down to up).
		/// </summary>
		public int Id
		{
			get { return this.device.Id; }
		}

		/// <summary>
		/// How many touches are down, this one included on down and excluded on up.
		/// </summary>
		public int Count { get; private set; }

		public Point GetTouchPoint(IInputElement relativeTo)
		{
			return this.device.GetTouchPoint(relativeTo).Position;
		}
	}
}
