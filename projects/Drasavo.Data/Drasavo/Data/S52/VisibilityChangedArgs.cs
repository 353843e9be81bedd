/*
 * Event data carrying the VisibilityControl that changed, fixed at construction by the private
 * setter.
 */
using System;

namespace Drasavo.Data.S52
{
    public class VisibilityChangedArgs : EventArgs
    {
        public VisibilityChangedArgs(VisibilityControl changed)
        {
            ChangedControl = changed;
        }
        public VisibilityControl ChangedControl { get; private set; }
    }
}
