using System;

namespace Quamero.GlobeViewer.GlobeView
{
    /// <summary>
    /// Event handlers to allow a view to update an interested layer presenter . . .
    /// </summary>
    public interface ILayerQueryHost
    {
        /// <summary>
        /// Raised before each render, so a presenter can update its layer contents ahead of
        /// drawing.
        /// </summary>
        event EventHandler<PreRenderEventArgs> PreRender;
        /// <summary>
        /// The starting and ending events come as a pair around a dynamic action.
        /// </summary>
        event EventHandler<DynamicActionEventArgs> DynamicActionStarting;
        event EventHandler<DynamicActionEventArgs> DynamicActionEnding;
    }
}
