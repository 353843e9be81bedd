/*
 * Two status enums: a report's run or sent state, and a reporter's lifecycle stages.
 */
namespace Drasavo.Quamero.WebApi
{
    public enum ReporterStatus
    {
        Run,
        Sent
    }

    public enum StatusReporterStatus
    {
        Intialise,
        WaitRunReport,
        SendReports,
        Complete,
        Idle
    }
}
