/*
 * Accepts a model visitor, which is the entry point of a visitor pattern.
 */
namespace Quamero.Data.IHO.Model
{
    public interface IHOElement
    {
        void Accept(IHOModelVisitor visitor);
    }
}
