using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// State of a product on the voyage-plan checklist: whether it is held on board and current.
    /// The first three values are those of ENCOnBoardStatus, so a cell's status converts by cast;
    /// Ok is the up-to-date state under its checklist name.
    /// </summary>
    public enum OnBoardStatus
    {
        [EnumDisplayString(DisplayString = "Unknown")]
        UnKnown = 0,
        [EnumDisplayString(DisplayString = "Up To Date")]
        UpToDate = 1,
        [EnumDisplayString(DisplayString = "Not Up To Date")]
        NotUpToDate = 2,
        [EnumDisplayString(DisplayString = "Ok")]
        Ok = UpToDate,
        [EnumDisplayString(DisplayString = "On Board")]
        OnBoard = 3,
        [EnumDisplayString(DisplayString = "Not On Board")]
        NotOnBoard = 4,
        [EnumDisplayString(DisplayString = "Out Of Date")]
        OutOfDate = 5,
        [EnumDisplayString(DisplayString = "Old")]
        Old = 6,
        [EnumDisplayString(DisplayString = "Expired")]
        Expired = 7,
        [EnumDisplayString(DisplayString = "Exchange Order")]
        ExchangeOrder = 8,
        [EnumDisplayString(DisplayString = "Ignore")]
        Ignore = 9
    }
}
