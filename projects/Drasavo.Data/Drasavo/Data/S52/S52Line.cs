using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Drasavo.Data.S52
{
	public class S52Line
	{
		static string[] lineStyles = new string[0];
		/// <summary>
		/// Lazily gathers every public string constant of this class by reflection, so any new
		/// const string added here becomes a line style name.
		/// </summary>
		public static IEnumerable<string> Names
		{
			get
			{
				// The empty array marks not yet loaded; concurrent first calls may each build the
				// list, with the same result.
				if (lineStyles.Length == 0)
				{
					lineStyles = typeof(S52Line).GetFields(BindingFlags.Public | BindingFlags.Static)
						   .Where(f => f.IsLiteral && !f.IsInitOnly).Select(f => f.GetValue(null) as string)
						   .ToArray();
				}

				return lineStyles;
			}
		}

		//
		// Line names with LC()
		//

		// solid
		public const string SOLD1 = "SOLD-1";  // SOLD-1	Simple line style - sold line, 1 px.
		/// <summary>
		/// The number after the dash is the line width in pixels, from 1 to 8.
		/// </summary>
		public const string SOLD2 = "SOLD-2";// 	solid-2	Simple line style - sold line, 2 px.
		public const string SOLD3 = "SOLD-3"; // 	solid-3	Simple line style - sold line, 3 px.
		public const string SOLD4 = "SOLD-4"; // 	solid-4	Simple line style - sold line, 4 px.
		public const string SOLD5 = "SOLD-5"; // 	solid-5	Simple line style - sold line, 5 px.
		public const string SOLD6 = "SOLD-6"; // 	solid-6	Simple line style - sold line, 6 px.
		public const string SOLD7 = "SOLD-7"; // 	solid-7	Simple line style - sold line, 7 px.
		public const string SOLD8 = "SOLD-8"; // 	solid-8	Simple line style - sold line, 8 px.

		/// <summary>
		/// 	Simple line style - dashed line, 1 px.
		/// </summary>
		public const string DASH1 = "DASH-1";

		/// <summary>
		/// 	Simple line style - dashed line, 2 px.
		/// </summary>
		public const string DASH2 = "DASH-2";

		/// <summary>
		/// 	Simple line style - dashed line, 3 px.
		/// </summary>
		public const string DASH3 = "DASH-3";

		/// <summary>
		/// 	Simple line style - dashed line, 4 px.
		/// </summary>
		public const string DASH4 = "DASH-4";

		/// <summary>
		/// 	Simple line style - dashed line, 5 px.
		/// </summary>
		public const string DASH5 = "DASH-5";

		/// <summary>
		/// 	Simple line style - dashed line, 6 px.
		/// </summary>
		public const string DASH6 = "DASH-6";

		/// <summary>
		/// 	Simple line style - dashed line, 7 px.
		/// </summary>
		public const string DASH7 = "DASH-7";

		/// <summary>
		/// 	Simple line style - dashed line, 8 px.
		/// </summary>
		public const string DASH8 = "DASH-8";

		/// <summary>
		/// Dotted styles follow the same 1 to 8 pixel naming as the solid and dashed ones.
		/// </summary>
		public const string DOTT1 = "DOTT-1"; // 	c_dott1	Simple line style - dotted line, dots 1 px.
		public const string DOTT2 = "DOTT-2"; // 	c_dott2	Simple line style - dotted line, dots 2 px.
		public const string DOTT3 = "DOTT-3"; // 	c_dott3	Simple line style - dotted line, dots 3 px.
		public const string DOTT4 = "DOTT-4"; // 	c_dott4	Simple line style - dotted line, dots 4 px.
		public const string DOTT5 = "DOTT-5"; // 	c_dott5	Simple line style - dotted line, dots 5 px.
		public const string DOTT6 = "DOTT-6"; // 	c_dott6	Simple line style - dotted line, dots 6 px.
		public const string DOTT7 = "DOTT-7"; // 	c_dott7	Simple line style - dotted line, dots 7 px.
		public const string DOTT8 = "DOTT-8"; // 	c_dott8	Simple line style - dotted line, dots 8 px.

		// Normal Scale Boundary Symbology for color palette. 

		public const string ACHARE51 = "ACHARE51";
		public const string ACHRES51 = "ACHRES51";
		public const string ADMARE01 = "ADMARE01";
		public const string ARCSLN01 = "ARCSLN01";
		public const string CBLARE51 = "CBLARE51";
		public const string CBLSUB06 = "CBLSUB06";
		public const string CHCRDEL1 = "CHCRDEL1";
		public const string CHCRID01 = "CHCRID01";
		public const string CHRVDEL2 = "CHRVDEL2";
		public const string CHRVID02 = "CHRVID02";
		public const string CTNARE51 = "CTNARE51";
		public const string CTYARE51 = "CTYARE51";
		public const string DWLDEF01 = "DWLDEF01";
		public const string DWRTCL05 = "DWRTCL05";
		public const string DWRTCL06 = "DWRTCL06";
		public const string DWRTCL07 = "DWRTCL07";
		public const string DWRTCL08 = "DWRTCL08";
		public const string DWRUTE51 = "DWRUTE51";
		public const string ENTRES51 = "ENTRES51";
		public const string ERBLNA01 = "ERBLNA01";
		public const string ESSARE01 = "ESSARE01";
		public const string FERYRT01 = "FERYRT01";
		public const string FERYRT02 = "FERYRT02";
		public const string FSHFAC02 = "FSHFAC02";
		public const string FSHRES51 = "FSHRES51";
		public const string INDHLT02 = "INDHLT02";
		public const string LOWACC01 = "LOWACC01";
		public const string LOWACC11 = "LOWACC11";
		public const string LOWACC21 = "LOWACC21";
		public const string LOWACC31 = "LOWACC31";
		public const string LOWACC41 = "LOWACC41";
		public const string MARSYS51 = "MARSYS51";
		public const string NAVARE51 = "NAVARE51";
		public const string NEWOBJ01 = "NEWOBJ01";
		public const string NONHODAT = "NONHODAT";
		public const string PIPARE51 = "PIPARE51";
		public const string PIPARE61 = "PIPARE61";
		public const string PIPSOL05 = "PIPSOL05";
		public const string PIPSOL06 = "PIPSOL06";
		public const string PLNRTE03 = "PLNRTE03";
		public const string PLNRTE04 = "PLNRTE04";
		public const string PRCARE51 = "PRCARE51";
		public const string QUESMRK1 = "QUESMRK1";
		public const string RCRDEF11 = "RCRDEF11";
		public const string RCRTCL11 = "RCRTCL11";
		public const string RCRTCL12 = "RCRTCL12";
		public const string RCRTCL13 = "RCRTCL13";
		public const string RCRTCL14 = "RCRTCL14";
		public const string RECDEF02 = "RECDEF02";
		public const string RECTRC09 = "RECTRC09";
		public const string RECTRC10 = "RECTRC10";
		public const string RECTRC11 = "RECTRC11";
		public const string RECTRC12 = "RECTRC12";
		public const string RESARE51 = "RESARE51";
		public const string SCLBDY51 = "SCLBDY51";
		public const string TIDINF51 = "TIDINF51";
	}
}
