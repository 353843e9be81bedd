/*
 * Records one import, and its derived members read IssueDate and FileReference. They give a
 * base-import flag, the issue week via TimeFunctions.GetWeek for the product type, the year, and
 * an up-to-date status from a 28-day rule.
 */
using System;
using System.Linq;
using Drasavo.Data.DB;

namespace Drasavo.Data.ENC.SQLDB
{
    public class ImportHistory : IImportHistory
    {
        public long ID
        {
            get;set;
        }

        public IENCProduct ProductType
        {
            get;set;
        }

        public DateTime? IssueDate
        {
            get;set;
        }
  
        public DateTime LastUpdate
        {
            get;set;
        }

        public string FileReference
        {
            get;set;
        }

        public string Comment
        {
            get;set;
        }

        /// <summary>
        /// The match is case-insensitive, so "avcs_base_01" is upper-cased and matches; a null
        /// FileReference throws.
        /// </summary>
        public bool IsBaseImportRecord
        {
            get
            {
                return this.FileReference.ToUpper().Contains("BASE");
            }
        }

        /// <summary>
        /// Week and Year both give 0 when there is no issue date.
        /// </summary>
        public int Week
        {
            get
            {
                if (this.IssueDate.HasValue)
                    return(TimeFunctions.GetWeek(this.IssueDate.Value, this.ProductType));
                return 0;
            }
        }

        public int Year
        {
            get
            {
                if (this.IssueDate.HasValue)
                    return(IssueDate.Value.Year);
                return 0;
            }
        }

        /// <summary>
        /// A missing issue date throws inside the try and leaves UnKnown. An issue date more than
        /// 28 days before now gives NotUpToDate, and anything more recent gives UpToDate.
        /// </summary>
        public ENCOnBoardStatus UpdateStatus
        {
            get
            {
                var st = ENCOnBoardStatus.UnKnown;
                try
                {
                    var issueDate = this.IssueDate.Value;
                    if (issueDate.AddDays(28) < DateTime.UtcNow)
                        st = ENCOnBoardStatus.NotUpToDate;
                    else
                        st = ENCOnBoardStatus.UpToDate;
                }
                catch
                {
                }
                return st;
            }
        }
    }
}
