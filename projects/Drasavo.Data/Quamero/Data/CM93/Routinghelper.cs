/*
 * Builds a routing graph from one CM93 cell file. LoadRoutingCellGraph decodes the cell using
 * attribute info from a data dictionary, which GetAttributeInfo locates through FindDataDictionary
 * and caches per path, then builds an IHOENCDataModel and hands each curve feature to
 * AddSpatialsToGraph. That method walks the feature's edges and calls AddLeg for each step,
 * recording a one-way leg from a start position to the next position.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.Data.Utils;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Decoders;
using Quamero.Data.CM93.Dictionary;
using Quamero.Data.IHO;

namespace Quamero.Data.CM93
{
    public class RouteGraphLeg : IRouteGraphLeg
    {
        /// <summary>
        /// Every vessel is allowed on every leg.
        /// </summary>
        public bool VesselCanNavigate(IVesselInfo vessel)
        {
            return true;
        }

        public GeogPosition GeogPosition { get; set; }
    }

    public class RoutingHelper
    {
        /// <summary>
        /// Attribute info per dictionary path, kept for the lifetime of this helper so cells
        /// sharing a dictionary decode it once.
        /// </summary>
        private readonly Dictionary<string, AttributeInfo> attributeInfo = new Dictionary<string, AttributeInfo>();

        public ConcurrentDictionary<GeogPosition, HashSet<IRouteGraphLeg>> LoadRoutingCellGraph(string cellPath)
        {
            var graph = new ConcurrentDictionary<GeogPosition, HashSet<IRouteGraphLeg>>();

            var DS01Data = new List<Feature>();

            // A missing file yields an empty graph, not an error.
            if (!File.Exists(cellPath))
            {
                return graph;
            }

            var exchangeSet = new ExchangeSet(cellPath);

            // Called outside the try below, so dictionary errors reach the caller; exceptions
            // while decoding the cell are caught and dropped, and the legs added before them are
            // returned.
            var attr = GetAttributeInfo(exchangeSet.DictionaryPath);

            using (var stream = File.OpenRead(cellPath))
            {
                try
                {
                    var dataSet = new DataSetDecoder(attr);
                    // A failed decode throws with its errors joined by '/', which the catch below
                    // absorbs.
                    if (!dataSet.Decode(stream)) throw new Exception(string.Join("/", dataSet.DecodeErrors));

                    var model = new IHOENCDataModel();
                    model.CreateModel(dataSet.DataSet);

                    foreach (var mf in model.Features)
                    {
                        // Only curve features add legs to the graph.
                        switch (mf.GeometricPrimitive)
                        {
                            case GeometricPrimitive.Point:
                                DS01Data.Add(mf);
                                break;
                            case GeometricPrimitive.Curve:
                                AddSpatialsToGraph(graph, mf);
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return graph;
        }

        private static void AddSpatialsToGraph(ConcurrentDictionary<GeogPosition, HashSet<IRouteGraphLeg>> graph,
            Feature mf)
        {
            foreach (var link in mf.Spatials)
            {
                // Only links whose spatial is an Edge are used.
                var edge = link.spatial as Edge;
                if (edge == null) continue;

                var countCoordinates = link.spatial.CoordinateList2D.Count;

                GeogPosition ptA;
                GeogPosition ptB;
                // Forward example: start node S, vertices v1 and v2, end node E give legs S to v1,
                // v1 to v2, and v2 to E, the last added after the branch. Positions take y first
                // and x second.
                if (link.isForward)
                {
                    ptA = new GeogPosition(edge.StartNode.CoordinateList2D[0].y,
                        edge.StartNode.CoordinateList2D[0].x, normalize: true);
                    foreach (IHOPoint2 point in link.spatial.CoordinateList2D)
                    {
                        ptB = new GeogPosition(point.y, point.x, normalize: true);
                        AddLeg(graph, ptA, ptB);
                        ptA = ptB;
                    }

                    ptB = new GeogPosition(edge.EndNode.CoordinateList2D[0].y,
                        edge.EndNode.CoordinateList2D[0].x, normalize: true);
                }
                else
                {
                    // A reverse link adds a single leg from the end node to the start node,
                    // without the intermediate vertices.
                    ptB = new GeogPosition(edge.StartNode.CoordinateList2D[0].y,
                        edge.StartNode.CoordinateList2D[0].x, normalize: true);
                    ptA = new GeogPosition(edge.EndNode.CoordinateList2D[0].y,
                        edge.EndNode.CoordinateList2D[0].x, normalize: true);
                }

                AddLeg(graph, ptA, ptB);
            }
        }

        private static void AddLeg(ConcurrentDictionary<GeogPosition, HashSet<IRouteGraphLeg>> graph,
            GeogPosition ptA, GeogPosition ptB)
        {
            // Each leg is a new object and RouteGraphLeg does not override equality, so the
            // HashSet keeps repeated legs between the same points as separate entries.
            var nav = new RouteGraphLeg {GeogPosition = ptB};

            // Only ptA gets a key; ptB becomes a key only if some leg starts there.
            if (!graph.TryGetValue(ptA, out var set))
            {
                set = new HashSet<IRouteGraphLeg>();
                graph.TryAdd(ptA, set);
            }

            set.Add(nav);
        }

        private AttributeInfo GetAttributeInfo(string dictionaryPath)
        {
            // On a miss, locate the dictionary, decode it and store its attribute info; a failed
            // decode throws InvalidDataException and caches nothing.
            if (!attributeInfo.TryGetValue(dictionaryPath, out var value))
            {
                var fileName = FindDataDictionary(dictionaryPath);

                // hent attribut
                var dict = new DataDictionaryDecoder();
                using (var stream = FileOpener.Read(fileName))
                {
                    if (!dict.Decode(stream))
                        throw new InvalidDataException("Invalid dictionary file '" + dictionaryPath + ": " +
                                                       string.Join(" / ", dict.DecodeErrors));

                    attributeInfo[dictionaryPath] = value = dict.AttributeInfo;
                }
            }

            return value;
        }

        private static string FindDataDictionary(string dictionaryPath)
        {
            // Example: if root/cells/cellA/x is not a file, the lookup tries
            // root/cells/CM93_3.DCT, the parent of the path's directory.
            if (File.Exists(dictionaryPath)) return dictionaryPath;

            string cm93Cell = dictionaryPath;
            var cm93CellDir = Path.GetDirectoryName(cm93Cell);
            // Each failed step throws InvalidDataException with the same message.
            if (cm93CellDir == null) throw new InvalidDataException("Unable to find data dictionary for cell '" + dictionaryPath + "'");

            // now find .Dct, which is one directory above the cells
            var cellDir = Directory.GetParent(cm93CellDir);
            if (cellDir == null) throw new InvalidDataException("Unable to find data dictionary for cell '" + dictionaryPath + "'");

            var parentDir = cellDir.FullName;
            var dict = Path.Combine(parentDir, "CM93_3.DCT");
            if (!File.Exists(dict)) throw new InvalidDataException("Unable to find data dictionary for cell '" + dictionaryPath + "'");

            return dict;
        }
    }
}
