/*
 * Edits a GeogPosition as latitude and longitude spinners for degrees, minutes and seconds, plus
 * north and east toggles. Control values are pushed into the bound position by explicit
 * UpdateSource calls after each spinner change, toggle change, or close. Minute spinners roll over
 * into the degree spinners. OnClose also hands the position to the Search action as a GPoint. The
 * DataContextChanged handler is attached only at runtime, while the control is loaded.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Serialization;
using Drasavo.Data;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;

namespace Drasavo.UI.Components.PropertiesPanel
{
  /// <summary>
  /// Interaction logic for GeogPointPanel.xaml
  /// </summary>
  public partial class GeogPointPanel : UserControl
  {

    /// <summary>
    /// Registered with a default of true and a change callback.
    /// </summary>
    public static readonly DependencyProperty AutoUpdateBindingValuesProperty = DependencyProperty.Register("AutoUpdateBindingValues", typeof(bool), typeof(GeogPointPanel), new UIPropertyMetadata(true, AutoUpdateBindingValuesPropertyChangedCallback));

    public GeogPointPanel()
    {
      InitializeComponent();
    }
    

    /// <summary>
    /// Returns null whenever the DataContext is anything other than a GeogPosition, which makes the
    /// other methods skip their work.
    /// </summary>
    public GeogPosition GeogPosition
    {
      get
      {
        if (this.DataContext is GeogPosition)
        {
          return (GeogPosition)this.DataContext;
        }
        else
        {
          return null;
        }
      }
      set
      {
        this.DataContext = value;
      }
    }

    private void GeogPointPanel_DataContextChanged(object sender,DependencyPropertyChangedEventArgs e)
    {
      if (GeogPosition != null)
      {
        // The hemisphere toggles are set in code from the position's flags each time a new
        // position is bound.
        uiEast.IsChecked = GeogPosition.IsEast;
        uiNorth.IsChecked = GeogPosition.IsNorth;
      }
    }

    private void FireUpdate()
    {
    }

    private void SearchPosition()
    {

      // Searching needs both a Search action and a bound position. GPoint takes longitude first,
      // then latitude.
      if (Search != null && GeogPosition != null)
      {
        IO.Spatial.GPoint point = new IO.Spatial.GPoint(GeogPosition.Longitude, GeogPosition.Latitude);
        Search(point);
      }
    }

    public SearchAction Search { get; set; }

    private void UpdateSourceValues()
    {
      // Pushes each control's value into the bound position: the latitude parts and north flag,
      // then the longitude parts and east flag. Each control must have a binding on the named
      // property, because GetBindingExpression returns null otherwise and UpdateSource would then
      // throw.
      BindingExpression b = this.uiLatitudeDegSpinner.GetBindingExpression(UI.Controls.SpinnerControl.ValueProperty);
      b.UpdateSource();

      b = this.uiLatitudeMinSpinner.GetBindingExpression(UI.Controls.SpinnerControl.ValueProperty);
      b.UpdateSource();

      b = this.uiLatitudeSecSpinner.GetBindingExpression(UI.Controls.SpinnerControl.ValueProperty);
      b.UpdateSource();

      b = this.uiNorth.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
      b.UpdateSource();

      b = this.uiLongitudeDegSpinner.GetBindingExpression(UI.Controls.SpinnerControl.ValueProperty);
      b.UpdateSource();

      b = this.uiLongitudeMinSpinner.GetBindingExpression(UI.Controls.SpinnerControl.ValueProperty);
      b.UpdateSource();

      b = this.uiLongitudeSecSpinner.GetBindingExpression(UI.Controls.SpinnerControl.ValueProperty);
      b.UpdateSource();

      b = this.uiEast.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
      b.UpdateSource();

      FireUpdate();
    }

    public void OnClose()
    {
      // The source is updated first, so the search uses the values just edited.
      UpdateSourceValues();
      SearchPosition();
    }


    public bool AutoUpdateBindingValues
    {
      get { return (bool)GetValue(AutoUpdateBindingValuesProperty); }
      set { SetValue(AutoUpdateBindingValuesProperty, value); }
    }

    private static void AutoUpdateBindingValuesPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
    {
      GeogPointPanel myUserControl = (GeogPointPanel)property;
      bool valueUInt = (bool)args.NewValue;
    }

    private void uiSpinner_ValueChanged(object sender,RoutedPropertyChangedEventArgs<decimal> e)
    {

      // All spinner handlers are detached so the Value writes below do not re-enter this method.
      // They are attached again afterwards.
      uiLatitudeDegSpinner.ValueChanged -= uiSpinner_ValueChanged ;
      uiLatitudeMinSpinner.ValueChanged -= uiSpinner_ValueChanged;
      uiLatitudeSecSpinner.ValueChanged -= uiSpinner_ValueChanged;
      uiLongitudeDegSpinner.ValueChanged -= uiSpinner_ValueChanged;
      uiLongitudeMinSpinner.ValueChanged -= uiSpinner_ValueChanged;
      uiLongitudeSecSpinner.ValueChanged -= uiSpinner_ValueChanged;

      if (sender == uiLatitudeMinSpinner)
      {
        // The minute wrap borrows from or carries into degrees. Stepping 10° 0′ down to -1 gives
        // 9° 59′, and stepping 10° 59′ up to 60 gives 11° 0′. Seconds do not wrap, and degrees are
        // not limited here.
        if (e.NewValue < 0)
        {
          this.uiLatitudeMinSpinner.Value = 59;
          this.uiLatitudeDegSpinner.Value = this.uiLatitudeDegSpinner.Value - 1;
        }
        if (e.NewValue > 59)
        {
          this.uiLatitudeMinSpinner.Value = 0;
          this.uiLatitudeDegSpinner.Value = this.uiLatitudeDegSpinner.Value + 1;
        }
      }

      if (sender == uiLongitudeMinSpinner)
      {
        if (e.NewValue < 0)
        {
          this.uiLongitudeMinSpinner.Value = 59;
          this.uiLongitudeDegSpinner.Value = this.uiLongitudeDegSpinner.Value - 1;
        }
        if (e.NewValue > 59)
        {
          this.uiLongitudeMinSpinner.Value = 0;
          this.uiLongitudeDegSpinner.Value = this.uiLongitudeDegSpinner.Value + 1;
        }

      }

      uiLatitudeDegSpinner.ValueChanged += uiSpinner_ValueChanged;
      uiLatitudeMinSpinner.ValueChanged += uiSpinner_ValueChanged;
      uiLatitudeSecSpinner.ValueChanged += uiSpinner_ValueChanged;
      uiLongitudeDegSpinner.ValueChanged += uiSpinner_ValueChanged;
      uiLongitudeMinSpinner.ValueChanged += uiSpinner_ValueChanged;
      uiLongitudeSecSpinner.ValueChanged += uiSpinner_ValueChanged;

      // Runs after every spinner change, so the bound position follows the spinners live.
      UpdateSourceValues();
    }

    private void uiCompass_CheckedChanged(object sender, RoutedEventArgs e)
    {
      BindingExpression l = this.uiLatitudeDegSpinner.GetBindingExpression(UI.Controls.SpinnerControl.ValueProperty);
      BindingExpression b = this.uiNorth.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
      // A toggle change pushes only the north and east flags to the source, not the spinner
      // values.
      b.UpdateSource();

      b = this.uiEast.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
      b.UpdateSource();

      FireUpdate();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      // In the designer the handler is never attached, so design-time data does not reach the
      // toggles. Unloaded removes it again.
      if (!DesignerProperties.GetIsInDesignMode(this))
      {
        this.DataContextChanged += GeogPointPanel_DataContextChanged;
      }
    }

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
      this.DataContextChanged -= GeogPointPanel_DataContextChanged;
    }
  }
}
