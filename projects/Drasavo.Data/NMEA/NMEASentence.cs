/*
 * Base sentence holding parsed fields, and the standard form keyed by talker and sentence
 * identifiers.
 */
#region Using directives


namespace NMEA
{
	abstract public class NMEASentence
	{
		public object[] parameters;
	}

	sealed public class NMEAStandardSentence : NMEASentence
	{
		public TalkerIdentifiers TalkerID { get; set; }
		public SentenceIdentifiers SentenceID { get; set; }

	}
}
#endregion
