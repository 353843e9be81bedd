/*
 * Names processing states; Idle is zero, so it is the default.
 */
namespace Drasavo.OEM.DataModel
{
  public enum ProcessingStatus
  {
    Idle = 0,
    ProcessingDailyCollection = 1,
    ProcessingEmail = 2
  }
}
