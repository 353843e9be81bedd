/*
 * Picks the row template for a manual chart update by its update type: Add items get AddTemplate
 * and Delete items get DeleteTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components
{
    public class ENCManualUpdateTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DeleteTemplate
        {
            set;
            get;
        }

        public DataTemplate AddTemplate
        {
            get;
            set;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                switch ((item as ENCManualUpdate).UpdateType)
                {
                    case ENCManualUpdateType.Add: return AddTemplate; 
                    case ENCManualUpdateType.Delete: return DeleteTemplate; 
                }
            }
            // A null item, or any other update type, falls back to the base selector's choice.
            return base.SelectTemplate(item, container);
        }
    }
}
