using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Utils.Themes.Generic
{
    public partial class PageControlStyles : ResourceDictionary
    {
    }
}
