/*
 * Navigation annotation: a geographic position carrying display text, a description, a chart
 * symbol, a hazard type and links to a chart cell and feature. Equals compares the coordinates and
 * a per-instance Guid. When the point is attached to an Annotations collection, Number comes from
 * its place in that collection and DoUpdate calls the collection's OnUpdate callback.
 */
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Drasavo.Data.Navigation
{
	[Serializable]
	public class AnnotationPoint : GeogPosition, INotifyPropertyChanged
	{
		/// <summary>
		/// Private, so XmlSerializer does not write it; a point read back from XML gets a new Guid
		/// and will not equal the instance it was saved from.
		/// </summary>
		private Guid id = Guid.NewGuid();

		/// <summary>
		/// The owning collection is left out of binary serialization, so it is null after
		/// deserialization until reassigned, and Number then falls back to the stored value.
		/// </summary>
		[NonSerialized]
		private Annotations annotations;

		private bool isVisible = true;

		private string displayText;

		private string description;

		private int number;

		private ulong featureID;

		private bool isAutomatic;

		private string s57Symbol = "WAYPNT01";

		public double Value;

		/// <summary>
		/// Starts at -1 until a value is assigned through CellID.
		/// </summary>
		private long cellID = -1L;

		public string FeatureType = "";

		public string CellName = "";

		public string GMLID = "";

		[System.Xml.Serialization.XmlIgnore]
		public Annotations Annotations
		{
			get => this.annotations;
			set => this.annotations = value;
		}

		[System.Xml.Serialization.XmlIgnore]
		public List<AnnotationPoint> Group { get; set; }

		[System.Xml.Serialization.XmlIgnore]
		public ICellFeature LinkedFeature { get; set; }

		public int SortingIndex { get; set; }

		public string DisplayText
		{
			get => this.displayText;
			set
			{
				this.displayText = value;
				NotifyPropertyChanged("DisplayText");
			}
		}

		public bool IsVisible
		{
			get => this.isVisible;
			set
			{
				this.isVisible = value;
				NotifyPropertyChanged("IsVisible");
			}
		}

		public string Description
		{
			get => this.description;
			set
			{
				this.description = value;
				NotifyPropertyChanged("Description");
			}
		}

		public string S57Symbol
		{
			get => this.s57Symbol;
			set => this.s57Symbol = value;
		}

		public HazardType WarningType { get; set; }

		public int Number
		{
			get
			{
				// Position in the owning collection is one-based, so the third entry yields 3; the
				// result is kept in number, so a later read without a collection still returns it.
				if (this.Annotations != null)
				{
					this.number = this.Annotations.IndexOf(this) + 1;
				}
				return this.number;
			}
			set => this.number = value;
		}

		public ulong FeatureID
		{
			get => this.featureID;
			set
			{
				featureID = value;
				NotifyPropertyChanged("FeatureID");
			}
		}

		public bool IsAutomatic
		{
			get => this.isAutomatic;
			set => this.isAutomatic = value;
		}

		public long CellID
		{
			get => this.cellID;
			set
			{
				this.cellID = value;
				NotifyPropertyChanged("CellID");
			}
		}
        
		public AnnotationPoint()
		{
			this.IsAutomatic = false;
		}

		public AnnotationPoint(GPoint point) : base(point)
		{
			this.IsAutomatic = false;
		}

		public AnnotationPoint(double latitude, double longitude) : base(latitude, longitude, normalize: true)
		{
			this.IsAutomatic = false;
		}

		/// <summary>
		/// Only this constructor attaches the point to a collection and sets WarningType to Manual;
		/// the others leave both at their defaults.
		/// </summary>
		public AnnotationPoint(double latitude, double longitude, Annotations annotations) : base(latitude, longitude, normalize: true)
		{
			this.annotations = annotations;
			this.IsAutomatic = false;
			this.WarningType = HazardType.Manual;
		}

		public bool Equals(AnnotationPoint p)
		{
			if (ReferenceEquals(p, null))
			{
				return false;
			}
			if (ReferenceEquals(this, p))
			{
				return true;
			}
			if (ReferenceEquals(this, null))
			{
				return false;
			}
			// The non-short-circuit & evaluates all three tests; coordinates must match exactly as
			// doubles, and the ids must be the same.
			return (base.Latitude == p.Latitude) & (base.Longitude == p.Longitude) & (this.id == p.id);
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as AnnotationPoint);
		}

		public override void DoUpdate()
		{
			// Does nothing for a point outside a collection or when the collection has no
			// callback.
			if (this.Annotations != null && this.Annotations.OnUpdate != null)
			{
				this.Annotations.OnUpdate();
			}
		}
	}
}
