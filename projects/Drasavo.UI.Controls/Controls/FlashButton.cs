/*
 * Starts or removes an opacity animation each time Flash changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Drasavo.UI.Controls
{
    /// <summary>
    /// A button that blinks while Flash is set (an unacknowledged alert).
    /// </summary>
    public class FlashButton : Button
    {
        public static readonly DependencyProperty FlashProperty = DependencyProperty.Register(nameof(Flash), typeof(bool), typeof(FlashButton),
            new PropertyMetadata(false, (d, e) => ((FlashButton)d).UpdateFlash((bool)e.NewValue)));

        public bool Flash
        {
            get { return (bool)GetValue(FlashProperty); }
            set { SetValue(FlashProperty, value); }
        }

        private void UpdateFlash(bool flash)
        {
            // Opacity fades from 1.0 to 0.2 in 500 ms and then back again, repeating forever, so
            // one full blink lasts one second.
            var blink = new DoubleAnimation(1.0, 0.2, TimeSpan.FromMilliseconds(500)) { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever };
            // Passing null removes the animation, and the button returns to its base opacity.
            BeginAnimation(OpacityProperty, flash ? blink : null);
        }
    }
}
