namespace Quamero.Data.S100
{
    /// <summary>
    /// Marks a geometry that is drawn as a shape of its own (a circle by centre point) rather than
    /// through its control points. Nothing is called through it.
    /// </summary>
    public interface IShape
    {
    }
}
