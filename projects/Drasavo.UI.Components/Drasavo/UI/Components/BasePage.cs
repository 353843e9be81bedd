using System.Windows;
using System.Windows.Controls;

using Drasavo.Data.VoyagePlan.DB;
using Drasavo.UI.Utils;

namespace Drasavo.UI.Components
{
  /// <summary>
  /// Provides basic page functionality used by pages
  /// </summary>
  public class BasePage : Page
  {
    #region Data Fields

    /// <summary>
    /// Application configuration
    /// </summary>
    protected AppConfig AppConfig { get { return AppConfig.Current; } }

    /// <summary>
    /// Passage plan manager object
    /// </summary>
    protected DBManager PassagePlanManager { get { return DBManager.Manager; } }

    #endregion  // #region Data Fields

    #region Dependency Properties

    /// <summary>
    /// Routed event to enable/disable navigation
    /// </summary>
    public static readonly RoutedEvent NavigationIsEnabledChangedEvent =
      EventManager.RegisterRoutedEvent( "NavigationIsEnabledChangedEvent", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( BasePage ) );

    /// <summary>
    /// Event to enable/disable navigation
    /// </summary>
    public event RoutedEventHandler NavigationIsEnabledChanged
    {
      // Stores handlers in the element's routed-event store rather than a delegate field, so
      // handlers on ancestor elements also receive the bubbled event.
      add { AddHandler( NavigationIsEnabledChangedEvent, value ); }
      remove { RemoveHandler( NavigationIsEnabledChangedEvent, value ); }
    }

    /// <summary>
    /// Enables/disables navigation
    /// </summary>
    public bool NavigationIsEnabled
    {
      get
      {
        return this.navigationIsEnabled;
      }
      set
      {
        // The event is raised on every assignment, even when the value does not change, and only
        // after the field is updated, so handlers that read NavigationIsEnabled see the new value.
        this.navigationIsEnabled = value;
        RaiseEvent( new RoutedEventArgs( NavigationIsEnabledChangedEvent ) );
      }
    }

    /// <summary>
    /// Navigation starts enabled until a page turns it off.
    /// </summary>
    private bool navigationIsEnabled = true;

    #endregion  // #region Dependency Properties
  }
}
