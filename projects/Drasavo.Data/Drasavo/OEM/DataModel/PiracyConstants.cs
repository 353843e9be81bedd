/*
 * Shared names for the piracy folder and its XML data file.
 */
namespace Drasavo.OEM.DataModel
{
    public class PiracyConstants
	{
		public static string csPiracyFolderName	= "Piracy";
		public static string csPiracyFileName	= "Piracy.xml";
	}
}
