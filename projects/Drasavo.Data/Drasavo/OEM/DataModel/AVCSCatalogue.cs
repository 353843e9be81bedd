/*
 * Finds which ENC cells in the AVCS catalogue lie under a single position or along a route. The
 * cell list is built lazily on the first read of ENCs. The XML reader feeds parsed shapes to
 * WriteShapesToDb, which turns each shape into an EncCatalogueInfo, appends it to avcsCatalogue
 * and stores its polygon in ShapesDic under that same instance. A point is matched against each
 * cell's bounding box only. A route segment must pass a bounding-box test and then a polygon test
 * against the stored shape. Results are de-duplicated by reference, since EncCatalogueInfo does
 * not override equality.
 */
using System;
using System.Collections.Generic;
using Drasavo.Data.General;
using Drasavo.IO;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using Drasavo.Data;
using System.Linq;
using Drasavo.Data.Query;

namespace Drasavo.OEM.DataModel
{
    public class AVCSCatalogue : IAVCSCatalogue
    {
        /// <summary>
        /// Holds the cell polygon for each catalogue entry, keyed by the EncCatalogueInfo instance
        /// itself. Only instances created by WriteShapesToDb are keys, so an equal-looking entry
        /// built elsewhere finds nothing here.
        /// </summary>
        private Dictionary<EncCatalogueInfo, Shape> ShapesDic = new Dictionary<EncCatalogueInfo, Shape>();
        /// <summary>
        /// Backing list for ENCs; it is null until the first read, then filled by WriteShapesToDb
        /// while the catalogue loads.
        /// </summary>
        private List<EncCatalogueInfo> avcsCatalogue;
        private string workingFolder;

        public AVCSCatalogue(string workingFolder)
        {
            this.workingFolder = workingFolder;
        }

        /// <summary>
        /// Treats the points as a polyline and queries each consecutive pair as one segment. With
        /// exactly one point it does a point lookup instead, and with no points it returns an empty
        /// list. The sequence is enumerated more than once, so it must yield the same points each
        /// time. Example: points A, B and C give the segments A-B and B-C.
        /// </summary>
        public List<EncCatalogueInfo> CellsIntersecting(IEnumerable<GPoint> points)
        {
            List<EncCatalogueInfo> iList = new List<EncCatalogueInfo>();

            GPoint pt = new GPoint();
            GPoint lineStart;

            int count = 0;
            int nCount = points.Count();

            foreach (GPoint lineEnd in points)
            {
                // Shifts the previous point into lineStart. On the first pass lineStart is a
                // default GPoint, but it is never used because count is still zero.
                lineStart = pt;
                pt = lineEnd;

                if (count > 0)
                {
                    List<EncCatalogueInfo> iList1 = FindCellByLine(pt, lineStart);

                    iList.AddRange(iList1);
                }
                else if (points.Count() == 1)
                {
                    // Only a lone point reaches this branch; in a longer input the first point
                    // just seeds the first segment.
                    List<EncCatalogueInfo> iList1 = FindCellByPoint(pt);
                    iList.AddRange(iList1);
                }
                count++;
            }

            // A cell crossed by several segments is added once per segment, so the repeats are
            // removed here by reference.
            return iList.Distinct().ToList();
        }

		public List<EncCatalogueInfo> FindCellByPoint(GPoint pt)
		{
			List<EncCatalogueInfo> iList = new List<EncCatalogueInfo>();

			// Brings the longitude back into -180..180 with a single 360 shift before the
			// containment test. For example, 190 becomes -170 and -200 becomes 160.
			if (pt.x > 180)
			{
				pt.x -= 360;
			}
			else if (pt.x < -180)
			{
				pt.x += 360;
			}

			// Reading ENCs may trigger the catalogue load. Only the rectangular bounds are tested
			// here, not the cell polygon.
			foreach (EncCatalogueInfo enc in ENCs)
			{
				if (enc.Bounds.Contains(pt))
				{
					try
					{
						iList.Add(enc);
					}
					catch (System.Exception e)
					{
						ExceptionHandler inst = new ExceptionHandler(e);
					}

				}
			}

			return iList.Distinct().ToList();
		}

		public List<EncCatalogueInfo> ENCs
        {
            get
            {
                // Loads on first use. An empty list also counts as not loaded, so if the catalogue
                // file is missing the load is tried again on every read.
                if (avcsCatalogue == null || avcsCatalogue.Count() == 0)
                {
                    avcsCatalogue = new List<EncCatalogueInfo>();
                    string catPath = System.IO.Path.Combine(workingFolder,"Catalogues", "avcs_catalogue.xml");

                    if (System.IO.File.Exists(catPath))
                    {
                        XMLtoSHP.AVCSXMLReaderSlim inst = new XMLtoSHP.AVCSXMLReaderSlim(catPath);
	                    
	                    // The reader calls WriteShapesToDb with progress details carrying parsed
	                    // shapes, and the entries are appended to avcsCatalogue. That is why the
	                    // list is created before this call.
	                    inst.EnumerateENCShapes(
		                    catPath,
		                    WriteShapesToDb,
		                    100);
                    }
                }

                return avcsCatalogue;
            }
        }

        /// <summary>
        /// Returns the cells whose bounds meet the segment and whose stored polygon the segment
        /// actually crosses.
        /// </summary>
        private List<EncCatalogueInfo> FindCellByLine(GPoint lineStart, GPoint lineEnd)
        {
            List<EncCatalogueInfo> iList = new List<EncCatalogueInfo>();
            GPoint[] line = new GPoint[] { lineStart, lineEnd };


            foreach (EncCatalogueInfo enc in ENCs)
            {
                try
                {
                    // The cheap bounding-box test runs first, so a polygon tester is only built
                    // for candidate cells.
                    if (enc.Bounds.Intersects(lineStart, lineEnd))
                    {
                        if (VerifyLineQuery(enc, line))
                        {
                            iList.Add(enc);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // A failure on one cell is passed to ExceptionHandler, and the scan moves on
                    // to the next cell.
                    ExceptionHandler inst = new ExceptionHandler(e);
                }
            }

            return iList;
        }

        private bool VerifyLineQuery(EncCatalogueInfo enc, IEnumerable<GPoint> line)
        {
            return TestCellShape(enc, line);
        }

        private bool TestCellShape(EncCatalogueInfo enc, IEnumerable<GPoint> line)
        {
            // Returns false when the cell has no stored shape or its shape is null, so such a cell
            // never matches a line.
            if (ShapesDic.ContainsKey(enc))
            {
                Shape shape = ShapesDic[enc];

                if (shape != null)
                {
                    // A new tester is built from all polygon parts and the shape bounds on every
                    // call; nothing is cached between queries.
                    var tester = new PolygonTester(shape.AllParts(), shape.Bounds, true, 0.0000001);

                    if (tester.LineIntersects(line))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Callback for the reader: turns each parsed shape into a catalogue entry and registers it
        /// in both ShapesDic and avcsCatalogue.
        /// </summary>
        private void WriteShapesToDb(XMLtoSHP.AVCSXMLReaderSlim.EnumerationProgress progressDetails)
        {
            int count = 0;

            foreach (Shape shape in progressDetails.Shapes)
            {
                try
                {
                    count++;

                    // Tag must hold the reader's ShapeMeta. Otherwise the cast throws, the
                    // exception goes to ExceptionHandler and that shape is skipped.
                    XMLtoSHP.AVCSXMLReaderSlim.ShapeMeta meta = (XMLtoSHP.AVCSXMLReaderSlim.ShapeMeta)(shape.Tag);


                    EncCatalogueInfo enc = new EncCatalogueInfo();

                    enc.Title = meta.Title;
                    enc.ShortName = meta.Name;
                    // The bounds are narrowed to float before being stored in the double
                    // properties, so they lose precision.
                    enc.NLat = (float)meta.Bounds.top;
                    enc.SLat = (float)meta.Bounds.bottom;
                    enc.WLong = (float)meta.Bounds.left;
                    enc.ELong = (float)meta.Bounds.right;
                    enc.Perimeter = shape.Points;

                    // Each entry is a new instance, so its dictionary key is unique. The
                    // dictionary is filled first, so any cell that reaches the list also has a
                    // shape.
                    ShapesDic.Add(enc, shape);
                    avcsCatalogue.Add(enc);

                }
                catch (System.Exception e)
                {
                    ExceptionHandler inst = new ExceptionHandler(e);
                }
            }
        }
    }
}
