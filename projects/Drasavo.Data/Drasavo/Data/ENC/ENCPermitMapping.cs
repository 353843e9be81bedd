using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;

namespace Drasavo.Data.ENC
{
    /// <summary>
    /// Wrapper to help pair the S-57 ENC with regard to associated ENC permit to use and ENC permit to view
    /// </summary>
    public class ENCPermitMapping
    {
        /// <summary>
        /// Default construtor
        /// </summary>
        /// <param name="e">An IS57ENC representing both the use and viewing of an waterborne asset.</param>
        /// <param name="p">A permit to use and view the S-57 ENC</param>
        public ENCPermitMapping(IS57ENC e, IENCPermit p)
        {
            this.ENC = e;
            this.Permit = p;
        }
        
        /// <summary>
        /// S-57 ENC representing chart data that the user has a license to use and view subject to the provisions of the permit.
        /// </summary>
        public IS57ENC ENC { get; set; }

        /// <summary>
        /// Permit to view the chart. If null, then the device cannot be authorised to view the data.
        /// </summary>
        public IENCPermit Permit { get; set; }
    }
}
