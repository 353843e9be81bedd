/*
 * Visits IHO objects and exposes the file version it works with.
 */
using Quamero.Data.IHO.Data;

namespace Quamero.Data.IHO.Model
{
    public interface IHOModelVisitor
    {
        int FileVersion { get; }
        void Visit(IHOObject o);
    }
}
