/*
 * Event data naming the ILayer that was updated, fixed at construction.
 */
using System;

namespace Quamero.GlobeViewer.GlobeView
{
    public class LayerUpdateArgs : EventArgs
    {
        public LayerUpdateArgs(ILayer layer)
        {
            Layer = layer;
        }

        public ILayer Layer { get; private set; }
    }
}
