/*
 * Identifies firmware platform types, with EFI at 0xef rather than 3.
 */
namespace IMAPI2.Interop;


public enum PlatformId
{
  PlatformX86 = 0,
  PlatformPowerPC = 1,
  PlatformMac = 2,
  PlatformEFI = 0xef
}
