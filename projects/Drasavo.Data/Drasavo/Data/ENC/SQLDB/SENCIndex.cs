/*
 * A plain record pairing a cell name with an ID for the SENC index.
 */
namespace Drasavo.Data.ENC.SQLDB
{
	public class SENCIndex:ISENCIndex
	{
    	public long ID
        {
    	    get;set;
        }

    	public string CellName
        {
    	    get;set;
        }

    }
}
