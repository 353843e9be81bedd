
namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// The auto-centre box the user drew on the chart, kept as left, top, width, height.
    /// </summary>
    public partial class RouterConfig
    {
        public double[] AutoCentreBox { get; set; }

        public Drasavo.Data.Rect? GetAutoCentreBox()
        {
            if (AutoCentreBox == null || AutoCentreBox.Length != 4)
            {
                return null;
            }
            return new Drasavo.Data.Rect(AutoCentreBox[0], AutoCentreBox[1], AutoCentreBox[2], AutoCentreBox[3]);
        }

        /// <summary>
        /// Null clears the box.
        /// </summary>
        public void UpdateAutoCentreBox(Drasavo.Data.Rect? box)
        {
            AutoCentreBox = box.HasValue ? new[] { box.Value.Left, box.Value.Top, box.Value.Width, box.Value.Height } : null;
        }
    }
}
