/*
 * Tests whether an object label belongs to a fixed set of seven GeoObjectLabel values. Both
 * overloads look up the label's integer form in the same HashSet, so the int and enum forms always
 * give the same answer.
 */
using System.Collections.Generic;
using Quamero.Data.IHO.Data;

namespace Quamero.Data.IHO.Tools
{
	public class FeatureMeta
	{
		public static bool IsGroup1(int objectLabel)
		{
			return group1FeatureTypes.Contains(objectLabel);
		}

		public static bool IsGroup1(GeoObjectLabel objectLabel)
		{
			return group1FeatureTypes.Contains((int)objectLabel);
		}

		static readonly HashSet<int> group1FeatureTypes = new HashSet<int>
		{
			(int)GeoObjectLabel.DEPARE,
			(int)GeoObjectLabel.DRGARE,
			(int)GeoObjectLabel.FLODOC,
			(int)GeoObjectLabel.HULKES,
			(int)GeoObjectLabel.LNDARE,
			(int)GeoObjectLabel.PONTON,
			(int)GeoObjectLabel.UNSARE,
		};
	}
}
