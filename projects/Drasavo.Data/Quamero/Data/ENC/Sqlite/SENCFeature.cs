/*
 * Bit flags where Undefined is 0 and CoverageDefined is 1.
 */
using System;

namespace Quamero.Data.ENC.Sqlite
{
	[Flags]
	public enum SENCFeature
	{
		Undefined,
		CoverageDefined
	}
}
