using System;
using Drasavo.Data.Navigation;

namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// A clearing (danger) line from a position towards a second position: the ship must keep the
    /// mark on a bearing not less than (NLT) or not more than (NMT) the line's bearing.
    /// </summary>
    [Serializable]
    public class DangerLine
    {
        public DangerLine()
        {
        }

        public DangerLine(GeogPosition position, GeogPosition toPosition, DangerLineType lineType)
        {
            Position = position;
            ToPosition = toPosition;
            LineType = lineType;
        }

        public GeogPosition Position { get; set; }

        public GeogPosition ToPosition { get; set; }

        public DangerLineType LineType { get; set; }

        /// <summary>
        /// Rhumb-line bearing from Position to ToPosition, in degrees true.
        /// </summary>
        public double Bearing
        {
            get
            {
                if (Position == null || ToPosition == null)
                    return 0;
                return Position.RLCourseTo(ToPosition);
            }
        }

        /// <summary>
        /// Bearing of the mark as seen from the ship, the opposite of Bearing.
        /// </summary>
        public double ReverseBearing => GeogPosition.NormalizeAngle360(Bearing + 180);
    }
}
