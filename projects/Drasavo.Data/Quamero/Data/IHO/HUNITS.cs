/*
 * Length units metres and feet. default(HUNITS) is 0, which names no member, not Unset.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
	public enum HUNITS
	{
		[EnumDisplayString(DisplayString = "Unset")]
		Unset = -1,
		[EnumDisplayString(DisplayString = "Metres")]
		Metres = 1,
		[EnumDisplayString(DisplayString = "Feet")]
		Feet= 2
	}
}
