/*
 * Gives five cartographic labels fixed codes 500 to 504, with no display text attached.
 */
namespace Quamero.Data.IHO {
    public enum CartographicLabel {
        AREAS = 500, LINES = 501, CSYMB = 502, COMPS = 503, TEXTS = 504
    }
}
