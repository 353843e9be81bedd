/*
 * Callback types for a changed display option selection, a changed enabled state, and a refresh.
 */
namespace Quamero.Data.S100.S101
{
    public delegate void OnDisplayOptionChanged(DisplayOptionSelected displayOptionSelected);

    public delegate void OnDisplayOptionEnabledChanged(DisplayOptionEnabled displayOptionEnabled);

    public delegate void OnRefresh();
}
