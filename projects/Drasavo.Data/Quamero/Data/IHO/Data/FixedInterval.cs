/*
 * Returns the start and end dates held by the base class for any test time, and reports itself as
 * not periodic.
 */
using System;

namespace Quamero.Data.IHO.Data
{
	public class FixedInterval : VisibilityInterval
	{
		public FixedInterval(string datsta, string datend)
			: base(datsta, datend )
		{
			
		}

		public override DateTime StartsAt(DateTime testTime)
		{
			return start;
		}

		public override DateTime EndsAt(DateTime testTime)
		{
			return end;
		}

		public override bool IsPeriodic
		{
			get { return false; }
		}
	}
}
