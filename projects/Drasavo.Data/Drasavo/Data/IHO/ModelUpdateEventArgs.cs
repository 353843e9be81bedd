/*
 * Event data carrying one settable Feature for model update handlers.
 */
namespace Drasavo.Data.IHO {
    public class ModelUpdateEventArgs : System.EventArgs {
        public Feature Feature { get; set; }
    }
}
