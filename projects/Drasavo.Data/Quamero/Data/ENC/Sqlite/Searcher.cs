/*
 * Finds permitted cells whose permit cell name matches any given regular expression, then either
 * passes each latest matching cell to a callback or decodes it with its permit and builds a data
 * model that keeps only the accepted features. The constructor turns the name lists into label
 * sets. An empty feature or attribute set becomes null, meaning no filtering, and an empty cell
 * list becomes a match-all pattern. FeatureFilter is attached as the model's pre-create hook, so
 * it reads the sets built by the constructor.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.S57;
using Drasavo.Data.IHO;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Quamero.Data.ENC.Sqlite
{
	public class Searcher
	{
		public delegate void CellFoundCallback(S57Cell cell);
		public delegate void ModelLoadedCallback(S57Cell cell, IHOENCDataModel model);

		private HashSet<int> featureAccept;
		private HashSet<int> attrAccept;
		private List<Regex> cellSearches;

		public Searcher(IEnumerable<string> features, IEnumerable<string> cells, IEnumerable<string> attributes = null)
		{

			if (attributes == null)
			{
				attributes = new List<string>();
			}
			featureAccept = new HashSet<int>();
			cellSearches = new List<Regex>();
			attrAccept = new HashSet<int>();
			foreach (var feature in features)
			{
				// Names that are not GeoObjectLabel members are dropped silently, so a list
				// holding only unknown names ends up accepting every feature.
				if (Enum.TryParse(feature, out GeoObjectLabel res))
				{
					featureAccept.Add((int)res);
				}
			}
			foreach (var cell in cells)
			{
				// Patterns are unanchored, so "AB" matches any cell name that contains AB.
				cellSearches.Add(new Regex(cell));
			}
			foreach (var attr in attributes)
			{
				if(Enum.TryParse(attr, out IHOAttribute attrib))
				{
					attrAccept.Add((int)attrib);
				}
			}
			if (featureAccept.Count == 0)
			{
				featureAccept = null;
			}
			if (cellSearches.Count == 0) {
				cellSearches.Add(new Regex(".*"));
			}
			if (attrAccept.Count == 0) {
				attrAccept = null;
			}
		}

		public void Search(IFolderLookup folderLookup, CellFoundCallback callback)
		{
			Search(folderLookup, callback, null);
		}
		public void Search(IFolderLookup folderLookup, ModelLoadedCallback callback)
		{
			Search(folderLookup, null, callback);
		}
		/// <summary>
		/// When onCell is set it takes precedence and no decoding happens. Decode or model errors
		/// for one cell are swallowed, so the loop moves on to the next permit.
		/// </summary>
		private void Search(IFolderLookup folderLookup, CellFoundCallback onCell, ModelLoadedCallback onModel)
		{
			List<IENCPermit> permitAccept = new List<IENCPermit>();
			var manager = new S57DBManager(folderLookup);

			foreach (var p in manager.Permits)
			{
				foreach (var search in cellSearches)
				{
					if (search.Match(p.CellName).Success)	//only accept permits that match cell
					{
						permitAccept.Add(p);
						break;
					}
				}
			}

			var dec = new S57File(new Drasavo.Data.ENC.S63Value(Drasavo.Data.ENC.OEMProcesses.S63ProtectionScheme.HWID), null, null);

			int i = 0;
			foreach (var p in permitAccept)
			{
				i++;
				var cell = manager.FindLatest(p.ENC.ID);
				if (cell != null)
				{
					if (onCell != null)
					{
						onCell(cell);
					}
					else
					{
						try
						{
							var creator = new S57Decoder();
							creator.Decode(dec.OpenDecode(cell.BaseFilePath, p.ENC));
							var model = new IHOENCDataModel();
							model.PreCreate = FeatureFilter;
							model.CreateModel(creator.S57DataSet);
							onModel(cell, model);
						}
						catch
						{
						}
					}
				}
			}
		}

		private bool FeatureFilter(IFeatureRecord record)
		{
			// A record passes when its object label is accepted and, if attributes are filtered,
			// at least one regular or national attribute label is in the set; with attributes {X},
			// a record carrying only Y is rejected.
			if (featureAccept != null && !featureAccept.Contains(record.RecordId.ObjectLabel))
			{
				return false;
			}
			if (attrAccept != null)
			{
				foreach (var item in record.Attributes)
				{
					if (attrAccept.Contains(item.Label))
					{
						return true;
					}
				}
				foreach (var item in record.NationalAttributes)
				{
					if (attrAccept.Contains(item.Label))
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}
	}
}
