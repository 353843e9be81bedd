/*
 * Declares an internal contract exposing a FrameworkElement viewer, load/unload calls and refresh
 * by symbol string.
 */
using System;
using System.Windows;

namespace Drasavo.UI.Components.S57
{
	internal interface ISymbolViewerFactory
	{
		FrameworkElement Viewer { get; }
		void Load();
		void Unload();
		void RefreshSymbol(String symbol);
	}
}
