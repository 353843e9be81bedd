/*
 * Event data that carries one DynamicPresenterAction; it is set at construction and handlers can
 * only read it.
 */
using System;

namespace Quamero.GlobeViewer.GlobeView
{
    public class DynamicActionEventArgs : EventArgs
    {
        public DynamicActionEventArgs(DynamicPresenterAction action)
        {
           PresenterAction = action;
        }

        public DynamicPresenterAction PresenterAction { get; private set; }
    }
}
