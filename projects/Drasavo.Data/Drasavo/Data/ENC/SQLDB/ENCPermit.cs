/*
 * Adapts a core permit to IENCPermit for ENC records, and ENC.PermitString creates one when the
 * ENC has none. Permit text reads and writes through to the wrapped permit. The expiry checks
 * compare the wrapped expiry date with the current UTC time.
 */
using System;
using Drasavo.Data.DB;
using Drasavo.Data.ENC;

namespace Drasavo.Data.ENC.SQLDB
{
    /// <summary>
    /// Wraps a Drasavo.Data.ENC.ENCPermit. Cell name and expiry come from it, and their setters
    /// discard the value.
    /// </summary>
    public class ENCPermit : ChangeTrackingRecord, IENCPermit
    {
        /// <summary>
        /// Never checked for null; every member except DataServer, LastUpdate and ENC reads it.
        /// </summary>
        Drasavo.Data.ENC.ENCPermit permit;
        /// <summary>
        /// Stored here rather than in the wrapped permit.
        /// </summary>
        DateTime? lastUpdate;

        public ENCPermit(Drasavo.Data.ENC.ENCPermit permit)
        {
            this.permit = permit;
        }

        public string CellName
        {
            get
            {
                return this.permit.Cell;
            }

            set
            {
            }
        }

        public string DataServer
        {
            get;set;
        }

        public DateTime? ExpiryDate
        {
            get
            {
                return this.permit.ExpiryDate;
            }

            set
            {
            }

        }

        public DateTime? LastUpdate
        {
            get
            {
                return this.lastUpdate;
            }

            set
            {
                this.lastUpdate = value;
            }

        }

        public string PermitString
        {
            get
            {
                return this.permit.PermitEntry;
            }

            set
            {
                this.permit.PermitEntry = value;
            }

        }

        /// <summary>
        /// True only with a non-empty permit string and an expiry strictly after now but no more
        /// than 30 days ahead. An expiry 10 days away gives true; one 31 days away, one already
        /// past, or a null expiry gives false.
        /// </summary>
        public bool IsExpiringWithin30Days
        {
            get
            {
                var status = false;

                if (string.IsNullOrEmpty(this.PermitString))
                {
                    return status;
                }
                var c = DateTime.UtcNow;
                var c1 = c.AddDays(30);
                status = c1 >= this.ExpiryDate && c < this.ExpiryDate;
                return status;
            }

        }

        /// <summary>
        /// True only when the permit string is non-empty, an expiry date exists and the current
        /// time is strictly later than it.
        /// </summary>
        public bool IsExpired
        {
            get
            {
                if (!string.IsNullOrEmpty(this.PermitString))
                {
                    var t = DateTime.UtcNow;
                    var e = this.ExpiryDate;
                    if (e == null) return false;
                    return t > e;
                }

                return false;
            }
        }

        public IS57ENC ENC
        {
            get;set;
        }

    }
}
