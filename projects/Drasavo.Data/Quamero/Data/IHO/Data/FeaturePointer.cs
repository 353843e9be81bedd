/*
 * Mutable value type that pairs a ulong long name with a relationship indicator and a free-text
 * comment.
 */
namespace Quamero.Data.IHO.Data
{
	public struct FeaturePointer
	{
		public FeaturePointer(ulong name, Relationship relationship, string comment)
		{
			LongName = name;
			RelationshipIndicator = relationship;
			Comment = comment;
		}

		public ulong LongName { get; set; }
		public Relationship RelationshipIndicator { get; set; }
		public string Comment { get; set; }
	}
}
