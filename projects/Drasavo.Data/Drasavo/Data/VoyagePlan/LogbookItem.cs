/*
 * Logbook entry recording time, position, course and speed over ground, wind, sea state, fix
 * details and a note. Setting Note, CoG or SoG raises PropertyChanged and then calls OnUpdate, so
 * both bound views and an owner learn of the change.
 */
using Drasavo.Data.Navigation;
using System;
using System.ComponentModel;
namespace Drasavo.Data.VoyagePlan
{
	[Serializable]
	public class LogbookItem : ILogbookItem, INotifyPropertyChanged
	{
		/// <summary>
		/// Handlers are excluded from binary serialization.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		private string note;

		private double cog;

		private double sog;

		[System.Xml.Serialization.XmlIgnore]
		public Action OnUpdate;

		public DateTime DateTime { get; set; }

		public GeogPosition Position
		{
			get;
			set;
		}

		public WindDirection WindDirection { get; set; }

		public SeaState SeaState { get; set; }

		public FixType FixType { get; set; }

		public FixQuality FixQuality { get; set; }

		public string Note
		{
			get => this.note;
			set
			{
				this.note = value;
				NotifyPropertyChanged("Note");
			}
		}

		public double CoG
		{
			get => this.cog;
			set
			{
				this.cog = value;
				NotifyPropertyChanged("CoG");
			}
		}

		public double SoG
		{
			get => this.sog;
			set
			{
				this.sog = value;
				NotifyPropertyChanged("SoG");
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public string LatitudeAsString => this.Position.LatitudeAsString;

		[System.Xml.Serialization.XmlIgnore]
		public string LongitudeAsString => this.Position.LongitudeAsString;

		[System.Xml.Serialization.XmlIgnore]
		public string WindDirectionAsString => this.WindDirection.ToString();

		[System.Xml.Serialization.XmlIgnore]
		public string StateAsString => this.SeaState.ToString();

		public LogbookItem()
		{
			// Timestamp is in UTC; XmlSerializer calls this constructor and then overwrites the
			// value with the stored one.
			this.DateTime = DateTime.UtcNow;
		}

		public LogbookItem(string note)
		{
			this.DateTime = DateTime.UtcNow;
			// Goes through the setter, but no handler or callback is attached yet, so nothing is
			// notified.
			this.Note = note;
		}

		public void NotifyPropertyChanged(string info)
		{
			// PropertyChanged subscribers run before OnUpdate, and each is skipped when null.
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
			if (this.OnUpdate != null)
			{
				this.OnUpdate();
			}
		}
	}
}
