using System.Windows.Navigation;

namespace Drasavo.UI.Components
{
  /// <summary>
  /// Provides basic page function functionality
  /// </summary>
  public class BasePageFunction : PageFunction<object>
  {
  }
}
