/*
 * Holds one product specification's name, version, date, identifier and number, and stores them as
 * a binary record. Each nullable string is preceded by an int flag, 1 when present and 0 when
 * absent, and the date is written as invariant-culture text. Read must consume the fields in
 * exactly the order Write produces them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace Quamero.Data.S100
{
	public class S100_ProductSpecification : IDBItem
	{
		public string Name;
		public string Version;
		public DateTime Date;
		public string ProductIdentifier;
		public int ProductNumber;
		public void Read(BinaryReader r)
		{
			// A zero flag leaves the field at its current value instead of setting it to null.
			if (r.ReadInt32() != 0)
				Name = r.ReadString();
			if (r.ReadInt32() != 0)
				Version = r.ReadString();
			Date = DateTime.Parse(r.ReadString(), CultureInfo.InvariantCulture);
			if (r.ReadInt32() != 0)
				ProductIdentifier = r.ReadString();
			ProductNumber = r.ReadInt32();
		}

		public void Write(BinaryWriter w)
		{
			if (Name != null)
			{
				w.Write(1);
				w.Write(this.Name);
			}
			else w.Write(0);
			if (Version != null)
			{
				w.Write(1);
				w.Write(this.Version);
			}
			else w.Write(0);
			w.Write(this.Date.ToString(CultureInfo.InvariantCulture));
			if (ProductIdentifier != null)
			{
				w.Write(1);
				w.Write(this.ProductIdentifier);
			}
			else w.Write(0);
			w.Write(this.ProductNumber);
		}

		public Action OnUpdate { get; set; }

		public void DoUpdate()
		{
			OnUpdate?.Invoke();
		}
	}
}
