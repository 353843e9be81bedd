/*
 * A popup of key rows that edits whichever text box holds keyboard focus. The constructor builds
 * one single-row grid per key row. Each button's click passes its current caption to the virtual
 * OnKey, which applies Backspace, Enter or text to the focused text box, using Type for text.
 * Subclasses override OnKey for extra keys, and they can relabel buttons through ForEachKey,
 * because the caption at click time is what gets typed.
 */
namespace Drasavo.WPFComponents.OSKeyboard.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Base of the on-screen keyboard and keypad: a popup of key rows whose keys never take the
    /// focus and type into the focused text box.
    /// </summary>
    public abstract class OnScreenKeyPopup : Popup
    {
        // ---------------------------------------------------------------------------------------
        protected const string Backspace = "⌫";
        protected const string Enter = "↵";
        protected const string Space = "Space";

        /// <summary>
        /// One grid per key row, kept so that ForEachKey can reach every button after construction.
        /// </summary>
        private readonly UniformGrid[] rows;

        protected OnScreenKeyPopup(string[][] keyRows)
        {
            this.StaysOpen = true;
            this.AllowsTransparency = true;
            this.Placement = PlacementMode.Bottom;

            var panel = new StackPanel { Background = Brushes.DimGray };
            this.rows = new UniformGrid[keyRows.Length];
            for (int r = 0; r < keyRows.Length; r++)
            {
                this.rows[r] = new UniformGrid { Rows = 1 };
                foreach (string key in keyRows[r])
                {
                    // Focusable is false, so clicking a key leaves focus in the text box. If the
                    // button took focus, Keyboard.FocusedElement would be the button and OnKey
                    // would find no text box.
                    var button = new Button { Content = key, Focusable = false, Margin = new Thickness(2), MinHeight = 40 };
                    // The caption is read when the click happens, not when the button is built, so
                    // a relabelled key types its new text.
                    button.Click += (s, e) => this.OnKey((string)((Button)s).Content);
                    this.rows[r].Children.Add(button);
                }

                panel.Children.Add(this.rows[r]);
            }

            this.Child = panel;
        }

        /// <summary>
        /// When false the keys stay fully opaque; the popups here never fade.
        /// </summary>
        public bool IsAllowedToFade { get; set; }

        // ---------------------------------------------------------------------------------------
        protected virtual void OnKey(string key)
        {
            // When no text box has keyboard focus, every key does nothing.
            var textBox = Keyboard.FocusedElement as TextBox;
            if (textBox == null)
            {
                return;
            }

            switch (key)
            {
                case Backspace:
                    // A selection is deleted as a whole. Otherwise the character before the caret
                    // goes: for "abc" with the caret at 2, the text becomes "ac" with the caret at
                    // 1. With the caret at 0, nothing changes.
                    if (textBox.SelectionLength > 0)
                    {
                        textBox.SelectedText = string.Empty;
                    }
                    else if (textBox.CaretIndex > 0)
                    {
                        int caret = textBox.CaretIndex;
                        textBox.Text = textBox.Text.Remove(caret - 1, 1);
                        // The caret is set back explicitly, one place left of where it was before
                        // Text was replaced.
                        textBox.CaretIndex = caret - 1;
                    }

                    break;
                case Enter:
                    // Enter moves focus to the next control rather than inserting a line.
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    break;
                default:
                    this.Type(textBox, key == Space ? " " : key);
                    break;
            }
        }

        protected void Type(TextBox textBox, string text)
        {
            textBox.SelectedText = text;
            // The inserted text replaces the selection and ends up selected. Moving the caret to
            // its end and clearing the selection makes the next key type after it instead of over
            // it.
            textBox.CaretIndex = textBox.SelectionStart + textBox.SelectionLength;
            textBox.SelectionLength = 0;
        }

        protected void ForEachKey(System.Action<Button> action)
        {
            foreach (var row in this.rows)
            {
                foreach (Button button in row.Children)
                {
                    action(button);
                }
            }
        }
    }
}
