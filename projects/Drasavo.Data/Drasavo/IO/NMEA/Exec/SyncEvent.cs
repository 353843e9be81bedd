using Drasavo.Data.API;
using Drasavo.Data.General;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Drasavo.IO.NMEA.Exec
{
	/// <summary>
	/// Start and end sync event
	/// </summary>
	public class SyncEvent : AbstractXMLSerialisable
	{
		/// <summary>
		/// Relative path
		/// </summary>
		public string RelativePath { get; set; }

		/// <summary>
		/// Sync type
		/// </summary>
		public SyncType SyncType { get; set; }

		/// <summary>
		/// Read Xml properties from a Stream
		/// </summary>
		/// <param name="stream"><see cref="System.IO.Stream"/></param>
		public override void ReadFromStream(Stream stream)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(SyncEvent));
				// DTDs are ignored and no resolver is set, so the document cannot pull in external
				// entities.
				XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
				using (XmlReader reader = XmlReader.Create(stream, settings))
				{
					var syncEvent = (SyncEvent)serializer.Deserialize(reader);
					// RelativePath and SyncType are copied back.
					RelativePath = syncEvent.RelativePath;
					SyncType = syncEvent.SyncType;
				}
			}
			catch (Exception e)
			{
				// Read failures are reported here and not rethrown, leaving the properties
				// unchanged.
				new ExceptionHandler(e);
			}
		}
	}
}
