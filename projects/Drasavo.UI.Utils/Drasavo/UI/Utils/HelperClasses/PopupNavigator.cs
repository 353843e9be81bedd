/*
 * Cycles through a fixed list of buttons, invoking the next visible one each time Next is called.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace Drasavo.UI.Utils.HelperClasses
{
    public class PopupNavigator
    {
        private readonly List<ButtonBase> _controls;
        /// <summary>
        /// A value of -1 makes the first Next select index 0; IndexOf also returns -1 for an
        /// initial control missing from the list.
        /// </summary>
        private int _selected = -1;

        public PopupNavigator(IEnumerable<ButtonBase> controls, ButtonBase initialControl = null)
        {
            _controls = new List<ButtonBase>(controls);
            if (initialControl != null)
            {
                _selected = _controls.IndexOf(initialControl);
            }
        }

        public void Next()
        {
            // Without any visible control, the loop below would never end.
            if (!_controls.Any(c => c.IsVisible))
            {
                return;
            }
            do
            {
                // Wraps around: with three controls and index 2 this gives 0; hidden controls are
                // skipped.
                _selected = (_selected + 1) % _controls.Count;
            }
            while (!_controls[_selected].IsVisible);
            Trigger(_controls[_selected]);
        }

        private void Trigger(ButtonBase target)
        {
            var invoker = new ButtonInvoker(target);
            invoker.Invoke();
        }
    }
}
