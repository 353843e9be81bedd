/*
 * Holds the result of a depth query: sounding text, depth, IHO attribute codes and underlying
 * features, with HasVALSOU true only for non-blank valsou.
 */
using Drasavo.Data.IHO;
using Quamero.Data.IHO;
using System.Collections.Generic;

namespace Drasavo.Data.S52
{
	public class DepthQueryResult
	{
		public bool HasVALSOU
		{
			get
			{
				return !string.IsNullOrWhiteSpace(valsou);
			}
		}

		public string valsou;
		public double depth_value = -10000.0;
		public WATLEV watlev = (WATLEV)(-1);
		public CATOBS catobs = (CATOBS)(-1);
		public CATWRK catwrk = (CATWRK)(-1);
		public IEnumerable<Feature> underlying;
	}
}
