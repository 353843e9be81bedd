/*
 * Event data for a pre-render step: the frame's RenderingContext and an EncLayerIndex, both fixed
 * at construction.
 */
using System;

namespace Quamero.GlobeViewer.GlobeView
{
    public class PreRenderEventArgs : EventArgs
    {
        public PreRenderEventArgs(RenderingContext context, int encLayerIndex)
        {
            FrameContext = context;
            EncLayerIndex = encLayerIndex;
        }

        public RenderingContext FrameContext { get; private set; }
        public int EncLayerIndex { get; private set; }
    }

}
