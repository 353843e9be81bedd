// Stand-in for Xceed.Wpf.Toolkit (Extended.Wpf.Toolkit is not served here): the XAML namespace the
// toolkit's users declare maps onto this assembly's types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsPrefix("http://schemas.xceed.com/wpf/xaml/toolkit", "xctk")]
