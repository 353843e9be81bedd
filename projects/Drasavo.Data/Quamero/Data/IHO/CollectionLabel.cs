/*
 * Numbers three collection labels 400 to 402, bounded by META_MIN (399) and META_MAX (403).
 */
namespace Quamero.Data.IHO {
    public enum CollectionLabel {
        META_MIN = 399,
        C_AGGR,
        C_ASSO,
        C_STAC,
        META_MAX // = 403
    }
}
