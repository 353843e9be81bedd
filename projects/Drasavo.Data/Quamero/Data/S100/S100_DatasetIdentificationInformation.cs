/*
 * Plain holder for a dataset's identification values (product and file identifiers, title,
 * reference date, purpose and update number), with no behaviour.
 */
using System;

namespace Quamero.Data.S100
{
    public class S100_DatasetIdentificationInformation
    {

        public string ProductIdentifier { get; set; }
        public string DatasetFileIdentifier { get; set; }
        public string DatasetTitle { get; set; }
        public DateTime DatasetReferenceDate { get; set; }
        public string DatasetPurpose { get; set; }
        public int UpdateNumber { get; set; }

    }
}
