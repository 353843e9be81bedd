/*
 * Scroll viewer for drag scrolling. A press is held back from the content and pointer movement
 * scrolls it. If the press ends without moving more than the threshold, it is replayed as a
 * synthetic left click so the child still receives the tap. The fields isScroll, startPosition and
 * deferredEventArgs carry this state from press to release, and presses on a scroll bar pass
 * straight through. Scroll changes also show or hide the template's top and bottom fading
 * overlays.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Drasavo.UI.Utils.Themes.Generic
{
    public class QuameroScrollViewer : ScrollViewer
    {

        private Point? startPosition;
        /// <summary>
        /// True means the next press is swallowed and deferred. Starting true makes the very first
        /// press deferred.
        /// </summary>
        private bool isScroll = true;
        private bool isScrollBar;
        /// <summary>
        /// Largest pointer travel, in device-independent pixels, for a press to still count as a
        /// tap.
        /// </summary>
        private const int movementThreshold = 5;
        private MouseButtonEventArgs deferredEventArgs;

        [DllImport("user32.dll")]
        private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint cButtons, uint dwExtraInfo);

        const int MOUSEEVENTF_LEFTDOWN = 0x02;
        const int MOUSEEVENTF_LEFTUP = 0x04;

        static QuameroScrollViewer()
        {
            // Makes the control use its own default style, so the template that supplies the
            // overlay rectangles applies.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuameroScrollViewer), new FrameworkPropertyMetadata(typeof(QuameroScrollViewer)));
        }

        public QuameroScrollViewer()
        {
            this.ScrollChanged += OnScrollChanged;
            this.PreviewMouseDown += OnPreviewMouseDown;
            this.PreviewMouseMove += OnPreviewMouseMove;
            this.PreviewMouseUp += OnPreviewMouseUp;

        }

        private async void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsScrollBarBelow(this, e.GetPosition(this)))
            {
                e.Handled = false;
                isScrollBar = true;

                return;
            }

            // Recorded for every press that is not on a scroll bar, so a drag scrolls even after a
            // press that was passed through.
            startPosition = e.GetPosition(this);

            // Pass the event to the child element        
            if (!isScroll)
            {
                e.Handled = false;

                deferredEventArgs = null;
            }
            else
            {
                e.Handled = true;

                deferredEventArgs = e;
            }

            // Cleared after every press. The synthetic press from SimulateMouseClick therefore
            // finds it false and goes through to the child.
            isScroll = false;
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var currentPosition = e.GetPosition(this);

            if (isScrollBar)
            {
                e.Handled = false;

                return;
            }

            if (startPosition.HasValue)
            {
                var result = currentPosition - startPosition.Value;

                // Each move subtracts 0.075 times the total displacement since the press, not the
                // step since the last move. Dragging up 40 pixels raises the offset by 3 on every
                // move event.
                ScrollToVerticalOffset(VerticalOffset - (result.Y * 0.075));

                // Calculate the distance moved
                double distance = Math.Sqrt(
                    Math.Pow(currentPosition.X - startPosition.Value.X, 2) +
                    Math.Pow(currentPosition.Y - startPosition.Value.Y, 2));
                // Uses straight-line distance: a move of (3, 4) is exactly 5 and still a tap,
                // while (6, 8) gives 10 and marks a scroll.
                if (distance > movementThreshold)
                {
                    isScroll = true;
                }
            }
        }


        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            startPosition = null;
            isScrollBar = false;

            // A tap replays the deferred press. After a drag nothing is replayed and isScroll
            // stays true, so the next press is deferred again.
            if (!isScroll && deferredEventArgs != null)
            {
                SimulateMouseClick(deferredEventArgs);
            }
            else if (deferredEventArgs == null)
            {
                // The press that went through has ended; hold back the next press again.
                isScroll = true;
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateFadingOverlayVisibility();
        }

        // Methods
        private void UpdateFadingOverlayVisibility()
        {
            // Expects the template root to be a Grid holding Rectangles named bottomFadingOverlay
            // and topFadingOverlay. With any other root the overlays are left untouched.
            var scrollViewer = VisualTreeHelper.GetChild(this, 0) as Grid;

            if (scrollViewer != null)
            {

                foreach (var child in scrollViewer.Children)
                {
                    var element = child as Rectangle;
                    if (element != null && element.Name == "bottomFadingOverlay")
                    {
                        // The bottom overlay shows while more content lies below. With
                        // ScrollableHeight 200, any offset under 200 shows it and 200 hides it.
                        element.Visibility = this.VerticalOffset < this.ScrollableHeight ? Visibility.Visible : Visibility.Hidden;
                    }

                    var element2 = child as Rectangle;
                    if (element2 != null && element2.Name == "topFadingOverlay")
                    {
                        element2.Visibility = this.VerticalOffset == 0 ? Visibility.Hidden : Visibility.Visible;
                    }

                }

            }
        }

        /// <summary>
        /// Hit-tests the point relative to the element and walks up the visual parents. It returns
        /// true if the hit or any ancestor is a ScrollBar, which covers the thumb and arrows inside
        /// it.
        /// </summary>
        private static bool IsScrollBarBelow(UIElement element, Point screenPoint)
        {
            // Get the visual element at the specified point
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(element, screenPoint);

            if (hitTestResult != null)
            {
                // Traverse the visual tree upwards to check if the hit element or its ancestors are ScrollBars
                var currentElement = hitTestResult.VisualHit;

                while (currentElement != null)
                {
                    if (currentElement is System.Windows.Controls.Primitives.ScrollBar)
                    {
                        return true; // Found a ScrollBar below the specified point
                    }

                    currentElement = VisualTreeHelper.GetParent(currentElement);
                }
            }

            return false; // No ScrollBar found below the specified point
        }

        private void SimulateMouseClick(MouseButtonEventArgs e)
        {
            // Calculate the normalised coordinates of the click position
            var position = e.GetPosition(this);
            // Scales the position into the 0 to 65535 range used for mouse_event coordinates. X of
            // 960 on a 1920-wide primary screen gives 32767.
            uint x = (uint)(position.X * 65535 / SystemParameters.PrimaryScreenWidth);
            uint y = (uint)(position.Y * 65535 / SystemParameters.PrimaryScreenHeight);

            // Simulate a left mouse click at the calculated position
            mouse_event(MOUSEEVENTF_LEFTDOWN, x, y, 0, 0);
            mouse_event(MOUSEEVENTF_LEFTUP, x, y, 0, 0);
        }
    }


}
