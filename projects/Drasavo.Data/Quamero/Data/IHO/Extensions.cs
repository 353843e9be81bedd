using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.Data.IHO
{
	public static class Extensions
	{
		/// <summary>
		/// Merges given updates in to the existing attribute dictionary.
		/// Existing attribtues are replaced or added as necessary.
		/// If an update is flagged to be a deletion (with the special value IHOObject.cDeleteChar)
		/// it will be deleted in lieu of being taken on by the dictionary.
		/// </summary>
		/// <param name="existing"></param>
		/// <param name="updates"></param>
		public static void Merge(this Dictionary<int, IHOAttrValue> existing, IEnumerable<IHOAttrValue> updates)
		{
			// A null update set leaves the dictionary unchanged.
			if (updates == null) return;
			foreach (var entry in updates)
			{
				var label = entry.Label;
				if (existing.ContainsKey(label))
				{
					// The delete marker only counts for a label that already exists; a new label
					// with the marker is stored as a value. An entry whose Value is null throws
					// here.
					if (entry.Value.Length > 0 && entry.Value[0] == IHOObject.cDeleteChar)
					{
						existing.Remove(label);
					}
					else
					{
						existing[label] = entry;
					}
				}
				else
				{
					// New labels are added whatever their value, including the delete marker.
					existing[label] = entry;
				}
			}
		}

		/// <summary>
		/// Performs a transformation of the existing list of pointer records.
		/// </summary>
		/// <param name="updates"></param>
		public static void UpdatePointers<EType>(this List<EType> existing, IPointerRecordControl recordControl, IEnumerable<EType> updates)
		{
			// A null control appends all updates, whatever they are.
			if (recordControl == null)
			{ // no control means we are simply adding to the end of the list.
				existing.AddRange(updates);
				return;
			}

			// The control index is one-based; index 1 maps to list position 0. Out-of-range index
			// or count throws ArgumentOutOfRangeException from the List calls.
			int index = recordControl.Index - 1;
			switch (recordControl.UpdateInstruction)
			{
				case UpdateInstruction.Delete:
					// Delete ignores the updates; it removes Count items starting at the index.
					existing.RemoveRange(index, recordControl.Count);
					break;
				case UpdateInstruction.Insert:
					existing.InsertRange(index, updates);
					break;
				case UpdateInstruction.Modify:
					// Modify replaces Count items in place: removing 2 items at index 3 and
					// inserting 2 updates keeps the list length.
					existing.RemoveRange(index, recordControl.Count);
					existing.InsertRange(index, updates);
					break;
				default:
					break;
			}
		}
	}
}
