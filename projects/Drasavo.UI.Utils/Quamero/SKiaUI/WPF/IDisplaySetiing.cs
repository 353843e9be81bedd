/*
 * Declares shared WPF-side contracts: a named display setting with a settable checked flag,
 * delegates that sample readings at a geographic point (optionally at a given time) or try to
 * display an item at a position, and the auto-route mouse states.
 */
using Drasavo.Data;
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Quamero.SKiaUI.WPF
{
    public interface IDisplaySetting
    {
        bool IsChecked { get; set; }
        string Name { get; }
    }
}

namespace Quamero.SkiaUI.WPF
{
    public delegate Quamero.SkiaUI.Utils.S100.S100ReadingsAt PickPoint(
    Drasavo.IO.Spatial.GPoint gPoint, DateTime? dateTime = null);

    public delegate void TryDisplayItem(Drasavo.Data.Navigation.GeogPosition gp);
    #region AutoRoute
    public enum AutoRouteMode
    {
        Idle, MouseDown, MouseUp, WaitMouseUp
    }
    #endregion
}
