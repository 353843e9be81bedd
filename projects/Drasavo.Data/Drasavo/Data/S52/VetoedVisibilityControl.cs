/*
 * A VisibilityControl that reports itself visible only when its own flag and a required veto
 * control are both visible. Hiding the veto hides this control.
 */
using System;

namespace Drasavo.Data.S52
{
    public class VetoedVisibilityControl : VisibilityControl
    {
        private VisibilityControl veto;

        public VetoedVisibilityControl(string name, string description, bool isVisible, VisibilityControl veto, bool canChangeVisibility = true, bool canChangeDescription = false, VisibilityControl parent = null)
        : base(name, description, isVisible, canChangeVisibility, canChangeDescription, parent)
        {
            if (veto == null)
            {
                throw new ArgumentNullException("veto");
            }

            this.veto = veto;
        }

        public override bool IsVisible
        {
            get
            {
                // Only the getter is changed, so the stored flag stays as it was set.
                return base.IsVisible && veto.IsVisible;
            }
        }
    }
}
