using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using System.Collections.Generic;

namespace Drasavo.Data.S57
{

	/// <summary>
	/// Vector Record minimal implementation
	/// </summary>
	public class S57RecordBase
	{
		#region Properties

		protected Dictionary<int, IHOAttrValue> attributes;

		#endregion

		#region Constructors

		protected S57RecordBase()
		{
			attributes = new Dictionary<int, IHOAttrValue>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Feature Attributes
		/// </summary>
		public IEnumerable<IHOAttrValue> Attributes
		{
			get
			{
				return attributes.Values;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds more attributes to the Attributes collection
		/// </summary>
		public void AddAttributes(IEnumerable<IHOAttrValue> additions)
		{
			foreach (var a in additions)
			{
				// Add throws on a duplicate label, either within the additions or against
				// attributes already held.
				attributes.Add(a.Label, a);
			}
		}

		/// <summary>
		/// Updates existing attributes
		/// </summary>
		public void UpdateAttributes(IEnumerable<IHOAttrValue> updates)
		{
			// Merge is used for updates so existing labels are replaced instead of throwing.
			attributes.Merge(updates);
		}
		#endregion
	}
}
