/*
 * Wraps an alert-priority combo box, exposing its selection as an index and as an AlertPriority.
 */
using Quamero.Data.IHO;
using System.Windows.Controls;
using System.Windows.Data;

namespace Drasavo.UI.Components.Instrumentation.Controls
{
    /// <summary>
    /// Interaction logic for AlarmPriorityCombo.xaml
    /// </summary>
    public partial class AlarmPriorityCombo : UserControl
    {
        public AlarmPriorityCombo()
        {
            InitializeComponent();
        }

        public int SelectedIndex
        {
            get
            {
                return uiAlertPriority.SelectedIndex;
            }
            set
            {
                uiAlertPriority.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Reading unboxes the selected item, so items must be AlertPriority values; with none
        /// selected it returns the enum's zero value. Writing uses the enum's number as the index,
        /// so it assumes items are listed in enum order.
        /// </summary>
        public AlertPriority AlertPriority
        {
            get
            {
                if (uiAlertPriority.SelectedItem != null)
                    return (AlertPriority)uiAlertPriority.SelectedItem;
                
                return default(AlertPriority);
            }
            set 
            {
                uiAlertPriority.SelectedIndex = (int)value;
            }
        }

        /// <summary>
        /// The bound value drives SelectedIndex, an item position.
        /// </summary>
        public void Binding(Binding b)
        {
            this.uiAlertPriority.SetBinding(ComboBox.SelectedIndexProperty, b);
        }
    }
}
