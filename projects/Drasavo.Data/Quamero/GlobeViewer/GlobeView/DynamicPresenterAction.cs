/*
 * Lists three view actions with fixed values: Pan 0, Rotation 1, Zoom 2.
 */
namespace Quamero.GlobeViewer.GlobeView
{
    public enum DynamicPresenterAction
    {
        Pan = 0,
        Rotation = 1,
        Zoom = 2
    }
}
