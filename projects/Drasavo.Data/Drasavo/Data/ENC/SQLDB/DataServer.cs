/*
 * Holds shared constants and a small record: file and folder names used when reading exchange sets
 * and building cell paths, a fixed cell name, two week counts, and a plain id and description
 * pair.
 */
namespace Drasavo.Data.ENC.SQLDB
{
	public class DataServer
	{
		public const string GB="GB";
	}

	public class Constants
	{
		public const string PermitFileName="PERMIT.TXT";
		public const string ProductsFileName="PRODUCTS.TXT";
		public const string CatalogFileName="CATALOG.031";
		public const string CDInfo="CD_INFO.TXT";
		public const string SerialENC="SERIAL.ENC";
		public const string SerialAIO="SERIAL.AIO";
		public const string PrimarCRT="PRIMAR.CRT";
		public const string ReadMeFileName="README.TXT";
		public const string ChartCat="CHART.CAT";
		public const string DVDInfo="MEDIA.TXT";
		public const string IHOCRT="IHO.CRT";
		public const string IHOPUB="IHO.PUB";
		public const string RouteExport="RouteExport";
		public const string RouteExchangeFileName="IEC61174RouteExchange.rtz";

		public const string AVCSRoot="AVCS";
		public const string CataloguesRoot="Catalogues";
		/// <summary>
		/// ENC.AddFileReferences places every cell's files under this folder inside the S-57
		/// folder.
		/// </summary>
		public const string ENCRoot="ENC_ROOT";

		public const string Info="INFO";
		public const string csENP="ENP";
		public const string csADLL="ADLL";
		public const string csADRS="ADRS";
		public const string csADTT="ADTT";
		public const string csAIOCellName="GB800001";

        public const int NumberOfWeeksInYear = 53;
        public const int LookBackWeeks = 4;



    }

	/// <summary>
	/// A plain id and description pair with no behaviour of its own.
	/// </summary>
	public class ActiveStatusRecord
	{
		public long ID
		{ get; set; }

		public string Description
		{ get; set; }
	}
}
