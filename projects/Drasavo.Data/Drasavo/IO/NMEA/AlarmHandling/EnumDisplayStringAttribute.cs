/*
 * Attribute that stores a display string for annotating enum members.
 */
using System;

namespace Drasavo.IO.NMEA.AlarmHandling
{
    public class EnumDisplayStringAttribute : Attribute
    {
        private string _displayString;

        public string DisplayString
        {
            get { return this._displayString; }
            set { this._displayString = value; }
        }
    }
}
