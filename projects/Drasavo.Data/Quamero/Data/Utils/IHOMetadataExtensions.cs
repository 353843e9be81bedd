/*
 * Attribute that holds a display string, set only through the DisplayString property and null
 * until it is assigned.
 */
using System;

namespace Quamero.Data.Utils
{
    public class EnumDisplayStringAttribute : Attribute
    {
        private string _displayString;

        public string DisplayString
        {
            get => _displayString;
            set => _displayString = value;
        }
    }
}
