/*
 * Pairs an access-log record with the ENC it refers to; the constructor sets both, and both stay
 * settable afterwards.
 */
using Drasavo.Data.ENC;

namespace Drasavo.Data.ENC.SQLDB
{
    public class AccesLogMapping
    {
        public AccesLogMapping(IENCAccessLog record, IS57ENC enc)
        {
            this.Record = record;
            this.ENC = enc;
        }

 
        public IENCAccessLog Record
        {
            get;set;
        }

        public IS57ENC ENC
        {
            get;set;
        }
    }
}
