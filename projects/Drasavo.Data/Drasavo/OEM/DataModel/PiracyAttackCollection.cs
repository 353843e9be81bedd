/*
 * Keeps piracy attack records in a list and moves them to and from XML through files, streams or
 * strings, always in the form of a List<PiracyAttack>. A successful read replaces the whole list.
 * Read and write failures are swallowed, so a caller sees a failure only as unchanged contents or
 * missing output.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Drasavo.OEM.DataModel
{
	[Serializable]	
    public class PiracyAttackCollection : IEnumerable<PiracyAttack>
	{
		private List<PiracyAttack> attacks = new List<PiracyAttack>();

		public int IndexOf(PiracyAttack attack)
		{
			return attacks.IndexOf(attack);
		}

		public void Add(PiracyAttack attack)
		{
			attacks.Add(attack);
		}

		/// <summary>
		/// Takes any object but adds it only when it is a PiracyAttack; anything else is silently
		/// dropped.
		/// </summary>
		public void Add(object obj)
		{
			if (obj is IPiracyattack)
			{
				IPiracyattack attack = obj as IPiracyattack;
				PiracyAttack piracyAttack = attack as PiracyAttack;
				if (piracyAttack != null)
				{
					Add(piracyAttack);
				}
			}
		}
		
		public void LoadFromFile(string fileName)
		{
			// A missing file leaves the current list as it is.
			if (File.Exists(fileName))
			{
				try
				{
					FileStream fs = new FileStream(fileName, FileMode.Open);

					ReadFromStream(fs);

					fs.Close();
				}
				catch (UnauthorizedAccessException e)
				{
				}
			}
		}

		public void ReadFromStream(Stream stream)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(List<PiracyAttack>));

				// The list is assigned only after a successful deserialise; on any failure the
				// previous list stays in place.
				attacks = (List<PiracyAttack>)serializer.Deserialize(stream);
			}
			catch
			{
			}
		}

		public void WriteToStream(Stream fs)
		{
            try
            {
                XmlSerializer serialiser = new XmlSerializer(typeof(List<PiracyAttack>));

                serialiser.Serialize(fs , attacks);
            }
            catch (Exception e)
            {
            }

        }

		public void SaveToFile(string fileName)
		{
			try
			{
				// Serialise into memory first, so a failure leaves any existing file untouched.
				MemoryStream ms = new MemoryStream();
				XmlSerializer serialiser = new XmlSerializer(typeof(List<PiracyAttack>));
				serialiser.Serialize(ms, attacks);

				FileStream fs = new FileStream(fileName, FileMode.Create);	

				ms.WriteTo(fs);

				fs.Close();
			}
			catch (UnauthorizedAccessException e)
			{
			}
		}

		/// <summary>
		/// The buffer is rewound after writing so the reader starts at the beginning. A failed
		/// write yields an empty string.
		/// </summary>
		public string GetXML()
		{
			MemoryStream ms = new MemoryStream();

			WriteToStream(ms);

            ms.Position = 0;

			return new StreamReader(ms).ReadToEnd();
		}

		public void LoadFromString(string xml)
		{
			MemoryStream ms = new MemoryStream();

			using (ms)
			{
				StreamWriter sw = new StreamWriter(ms);

				sw.Write(xml);

				sw.Flush();

				// Rewinds after flushing so the serializer reads the text just written.
				ms.Position = 0;

				ReadFromStream(ms);
			}
		}

		public IEnumerator<PiracyAttack> GetEnumerator()
		{
			return attacks.GetEnumerator();
		}

		#region IEnumerable Members
		IEnumerator IEnumerable.GetEnumerator()
		{
			return attacks.GetEnumerator();
		}
		#endregion
	}
}
