/*
 * A storable item that also exposes a dataset name, an edition number and an issue date.
 */
using System;
using Quamero.Data.S100;
using Quamero.Data.S100.Common;

namespace Quamero.Data.S100.S128
{
    public interface IS100Product : IDBItem
    {
        string DatasetName { get; }
        int EditionNumber { get; }
        DateTime IssueDate { get; }
    }

}
