/*
 * Maps a key plus exact modifier state to an action, kept in separate tables for key-down and
 * key-up, and runs the matching action when an attached window raises the event. Registration and
 * window attachment can happen in either order, since the lookup runs on each event; Global
 * exposes one shared instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Drasavo.UI.Utils.HelperClasses
{
    public class HotKeys
    {
        private readonly Dictionary<KeyCombo, Action<KeyEventArgs>> keyDownHandlers =
            new Dictionary<KeyCombo, Action<KeyEventArgs>>();
        private readonly Dictionary<KeyCombo, Action<KeyEventArgs>> keyUpHandlers =
            new Dictionary<KeyCombo, Action<KeyEventArgs>>();

        static HotKeys()
        {
            Global = new HotKeys();
        }

        public static HotKeys Global { get; private set; }

        public void RegisterKeyDown(Action<KeyEventArgs> action, Key key, ModifierKeys modifiers = ModifierKeys.None)
        {
            var combo = new KeyCombo { Key = key, Modifiers = modifiers };
            // Assigning through the indexer replaces an earlier action for the same combination
            // instead of throwing.
            keyDownHandlers[combo] = action;
        }

        public void RegisterKeyUp(Action<KeyEventArgs> action, Key key, ModifierKeys modifiers = ModifierKeys.None)
        {
            var combo = new KeyCombo { Key = key, Modifiers = modifiers };
            keyUpHandlers[combo] = action;
        }

        public void RegisterKeyHandler(Window window)
        {
            window.KeyDown += KeyDownHandler;
            window.KeyUp += KeyUpHandler;
            // Detaches this instance's handlers when the window closes, so the shared instance
            // stops reacting to that window.
            window.Closing += (s, e) =>
                                  {
                                      window.KeyDown -= KeyDownHandler;
                                      window.KeyUp -= KeyUpHandler;
                                  };
        }

        private void KeyDownHandler(object sender, KeyEventArgs e)
        {
            // Modifiers must match exactly: an action registered for S with Control does not run
            // while Shift is also held.
            var combo = new KeyCombo { Key = e.Key, Modifiers = e.KeyboardDevice.Modifiers };
            Action<KeyEventArgs> handler;
            if (keyDownHandlers.TryGetValue(combo, out handler))
            {
                handler(e);
            }
        }

        private void KeyUpHandler(object sender, KeyEventArgs e)
        {
            var combo = new KeyCombo { Key = e.Key, Modifiers = e.KeyboardDevice.Modifiers };
            Action<KeyEventArgs> handler;
            if (keyUpHandlers.TryGetValue(combo, out handler))
            {
                handler(e);
            }
        }

        /// <summary>
        /// Serves as the dictionary key; as a struct with default value equality, two combos with
        /// the same key and modifiers compare equal.
        /// </summary>
        private struct KeyCombo
        {
            public Key Key { get; set; }

            public ModifierKeys Modifiers { get; set; }
        }
    }
}
