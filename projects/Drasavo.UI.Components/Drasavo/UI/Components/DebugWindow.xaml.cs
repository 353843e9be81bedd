/*
 * Shows one topmost debug window that displays text messages from the instrument panel's debug
 * listener. Once loaded, it subscribes to the listener and gives the panel a callback that
 * unsubscribes it. Incoming messages are queued, and a one-second timer moves them onto the
 * screen. Closing the window stops the timer, unsubscribes and clears the shared instance.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Drasavo.Data;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.Instruments;

namespace Drasavo.UI.Components
{
	/// <summary>
	/// Interaction logic for DebugWindow.xaml
	/// </summary>
    public partial class DebugWindow : Window
    {
        private DispatcherTimer actionTimer;
        /// <summary>
        /// Shared instance. While it is null, ShowDebug can open a new window and UpdateDebugPanel
        /// drops messages.
        /// </summary>
        private static DebugWindow theDebugWindow;
        /// <summary>
        /// Buffer between the listener callback and the timer; the concurrent queue needs no lock
        /// for enqueue and dequeue.
        /// </summary>
        private ConcurrentQueue<string> messages = new ConcurrentQueue<string>();
        public DebugWindow()
		{
			this.InitializeComponent();
            actionTimer = new DispatcherTimer();
            actionTimer.Interval = TimeSpan.FromMilliseconds(1000);
            actionTimer.Tick += OnActionTimeout;
            actionTimer.Start();
        }
		#region SHOW DEBUG

        public static DebugWindow TheDebugWindow
        {
            set { theDebugWindow = value; }
            get { return theDebugWindow; }
        }
        /// <summary>
        /// Does nothing if a window already exists, so repeated calls keep a single window.
        /// </summary>
        public static void ShowDebug()
        {
            if(TheDebugWindow == null)
            {
                TheDebugWindow = new DebugWindow();
                TheDebugWindow.Topmost = true;
                TheDebugWindow.uiTitleBarControl.TitleBarWindow = TheDebugWindow;
                TheDebugWindow.Show();
            }
        }

        private void OnActionTimeout(object sender, EventArgs e)
        {
            // Drains the whole queue on each tick, and each message replaces the text, so only the
            // last stays visible: if "a", "b" and "c" are queued, the window shows "c".
            while(messages.Count > 0)
            {
                string str;
                if(messages.TryDequeue(out str))
                {
                    this.uiDebug.Text = str;
                }
            }
        }
        #endregion

        private void UpdateDebugPanel(string strData)
        {
            // Blank or whitespace messages are dropped.
            if (!string.IsNullOrWhiteSpace(strData) && TheDebugWindow != null)
            {
                messages.Enqueue(strData);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Skipped in the designer or when no instrument panel exists; StartUpDebug runs before
            // DebugListener is read.
            if (!DesignerProperties.GetIsInDesignMode(this) && InstrumentPanel.TheInstrumentPanel != null)
            {
                InstrumentPanel.TheInstrumentPanel.StartUpDebug();
                DebugReceiver debug = InstrumentPanel.TheInstrumentPanel.DebugListener;
                debug.OnProcessMessages += UpdateDebugPanel; 
                InstrumentPanel.TheInstrumentPanel.DisconnectDebugListner = DoDebugDisconnect;
              
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        void DoDebugDisconnect()
        {
            if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.DebugListener != null)
            {
                DebugReceiver debug = InstrumentPanel.TheInstrumentPanel.DebugListener;
                debug.OnProcessMessages -= UpdateDebugPanel; 

            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The shared instance is cleared last, so ShowDebug can open a fresh window afterward.
            actionTimer.Stop();
            actionTimer.Tick -= OnActionTimeout;
            DoDebugDisconnect();
            TheDebugWindow = null;
        }


    }
}
