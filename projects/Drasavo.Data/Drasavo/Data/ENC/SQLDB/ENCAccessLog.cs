/*
 * A plain access-log record holding ids, the linked ENC, the access count and type, and two
 * timestamps, with no logic of its own.
 */
using System;
using Drasavo.Data.DB;
using Drasavo.Data.ENC;

namespace Drasavo.Data.ENC.SQLDB
{
    public class ENCAccessLog : IENCAccessLog
    {

        public long ID { get; set; }

        public int ENCID { get; set; }

        public IS57ENC ENC { get; set; }

        public int AccessCount { get; set; }

        public int AccessType { get; set; }

        public DateTime AccessDate { get; set; }

        public DateTime LastUpdate { get; set; }
    }
}
