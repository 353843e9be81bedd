/*
 * Holds a routing graph of sea positions, each vertex keyed to a set of one-way legs, and finds
 * routes between arbitrary positions over it with an A* search. The graph comes either from an
 * encrypted file in a working folder, refreshed from a packaged copy next to the assembly, or from
 * an encrypted embedded resource. It is saved as a plain binary file that DeployDataFile then
 * encrypts. FindPath joins off-graph start points by adding rays of temporary points toward the
 * network, searches, removes them again, and post-processes the path with RouteHelper. Added
 * routes, linked areas and named routing options are merged in and persisted, and the cached
 * vertex set and link count are dropped when the graph is replaced or re-shaped.
 */
using Newtonsoft.Json;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.General;

using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Drasavo.Quamero;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Drasavo.RoutingDB
{
	/// <summary>
	/// FindPath and the update methods all change Graph in place, and FindGraphIntersection reads
	/// the RouteQuery that FindPath last stored, so a search sees whatever state the instance holds
	/// at that moment.
	/// </summary>
	public class RouteLookup : IRoutingLookup
	{
		/// <summary>
		/// With deploy set, the packaged encrypted file is copied into workingFolder when missing
		/// or older and then decrypted from there; otherwise the graph comes from the embedded
		/// resource. RouteHelper is assigned only after loading, which is possible because none of
		/// the loading steps above use it.
		/// </summary>
		public RouteLookup(string workingFolder, RouteHelper helper, bool deploy = true)
		{
			this.workingFolder = workingFolder;
			TheRouteingOptions = new RouteingOptions();
			if (deploy)
			{
				DeployDataFile();
				ReadfromDisk(false);
			}
			else
			{
				LoadFromResources();
			}
			RouteHelper = helper;
			RouteHelper.LoadInfo();
		}

		/// <summary>
		/// Always loads from the embedded resource and leaves workingFolder unset. SecurityByPass
		/// becomes true only when securityNumber equals ciSecurityNumber, and that makes
		/// IsA2BEnabled true without consulting the S63 option.
		/// </summary>
		public RouteLookup(int securityNumber, RouteHelper routeHelper)
		{
			this.SecurityByPass = securityNumber == ciSecurityNumber;
			TheRouteingOptions = new RouteingOptions();
			LoadFromResources();
			this.RouteHelper = routeHelper;
			this.RouteHelper.LoadInfo();
		}

		/// <summary>
		/// Updates the routing graph  by either deleting or adding new legs 
		/// </summary>
		public void ReadRtzFromUpdateFolder()
		{
			// Copying each delegate to a local before the null check means a handler cleared
			// between the check and the call cannot be invoked as null.
			var addEvent = OnUpdateRoutingDB;
			if (addEvent != null)
			{
				HashSet<List<GeogPosition>> additions = addEvent();
				// With isFan false, each added point is still snapped onto an existing vertex
				// within isSameDist, but a new vertex gets no extra two-way link to its nearest
				// neighbour; consecutive points only become one-way legs.
				this.AddToGraph(additions, false);
			}

			var deleteEvent = OnDeleteRoutingDB;
			if (deleteEvent != null)
			{
				HashSet<List<GeogPosition>> delete = deleteEvent();
				// Deletions run after additions, so they also see legs that were added just above
				// in the same pass.
				this.DeleteFromGraph(delete);
			}
		}
		public UpdateRoutingDB OnUpdateRoutingDB { get; set; }

		public DeleteRoutingDB OnDeleteRoutingDB { get; set; }
		public RouteHelper RouteHelper { get; set; }

		public RouteQuery RouteQuery { get; set; }

		public bool SecurityByPass { get; private set; }
		/// <summary>
		/// When this is false, AStar skips its search entirely and returns an empty list.
		/// </summary>
		public bool IsA2BEnabled
		{
			get
			{
				return SecurityByPass || S63ProtectionScheme.GetOptionIsEnabled(Option.IsA2BEnabled);
			}
		}

		/// <param name="checkResources">
		/// If true then any pending eca zone updates are consumed before routing
		/// </param>
		public List<GeogPosition> FindPath(GeogPosition ptA, GeogPosition ptB, RouteQuery query, bool checkResources = false)
		{
			// Blocks the calling thread until the ECA zone update task has finished.
			if (checkResources)
			{
				this.RouteHelper.ConsumeEcaZoneUpdates().Wait();
			}

			// Stored before any fan is built because FindGraphIntersection reads
			// DistToNearestPoint and Leglength from this property rather than from a parameter.
			this.RouteQuery = query;

			// Only Graph keys are candidates, so a position that exists only as a leg endpoint is
			// never chosen as the nearest vertex.
			GeogPosition nearestB = ptB.NearestNeighbour(this.Graph.Keys);

			double esetimateDistFromTarget = ptB.RLDistTo(nearestB);

			HashSet<List<GeogPosition>> tempGraph = new HashSet<List<GeogPosition>>();

			GeogPosition nearestA = ptA.NearestNeighbour(this.Graph.Keys);

			double distToNearestPoint = ptA.RLDistTo(nearestA);

			// Closed water is tested at A only; B is always snapped straight to nearestB.
			bool isAPointInClosedWater = this.RouteHelper.PointInClosedWater(ptA.Point);

			// A fan is built only when A lies farther from the graph than
			// query.DistToNearestPoint. Fan mode always builds it, Auto builds it only outside
			// closed water, and other options search from nearestA directly. Example: with
			// DistToNearestPoint 2 and A at 5 under Fan, rays are aimed around the A-to-B course
			// and the search then starts at A itself.
			if (distToNearestPoint > query.DistToNearestPoint)
			{
				if (query.ProcessingOption == RouteQueryProcessingOption.Fan
					|| (query.ProcessingOption == RouteQueryProcessingOption.Auto && !isAPointInClosedWater))
				{
					double bearing = ptA.RLCourseTo(ptB);

					tempGraph = this.GetTempGraph(ptA, bearing);
					nearestA = ptA;
				}
			}

			// Under Auto, when A is off the graph and in closed water, no fan is built. Instead,
			// searches are run from the ten nearest vertices and the shortest result is kept, with
			// its start vertex in place of the nearest.
			bool isAutoAndApointIsOnLand = distToNearestPoint > isSameDist && query.ProcessingOption == RouteQueryProcessingOption.Auto &
				isAPointInClosedWater;


			// AStar returns its path from the target back toward the start and leaves the start
			// vertex out, so until the Reverse below, index 0 is the B end and the last entry is
			// the vertex next to A.
			List<GeogPosition> path;

			if (isAutoAndApointIsOnLand)
			{
				// The start returned here replaces nearestA, so the append further down joins the
				// path to the vertex the kept search actually began from.
				path = this.FindShortestFromOptions(ptA, nearestB, query, out nearestA, 10);
			}
			else
			{
				if (tempGraph.Count > 0)
				{
					// Fan points join the graph with two-way links to their nearest existing
					// vertex wherever no land lies between them, giving the search a way from A
					// onto the network.
					this.AddToGraph(tempGraph);
				}

				path = this.AStar(nearestA, nearestB, query);
			}

			// The wide fan is always removed. When the first path has more than two points, a
			// narrow fan of 24 degrees either side is aimed along the path's first leg away from A
			// and the search is run again, so the start heads close to the route already found.
			if (tempGraph.Count > 0)
			{
				this.RemoveFromGraph(tempGraph);

				if (path.Count > 2)
				{
					// path[Count-1] is the first vertex after A and path[Count-2] the one after
					// it, so this is the course of the route's first leg leaving A.
					double bearing = path[path.Count - 1].RLCourseTo(path[path.Count - 2]);

					tempGraph = this.GetTempGraph(ptA, bearing, 24);// narrow beam
					if (tempGraph.Count > 0)
					{
						this.AddToGraph(tempGraph);
						path = this.AStar(nearestA, nearestB, query);
						// Drops fan points from the rerun path wherever a straight line from ptA
						// to the point before them is clear of land.
						TrimExcessTempGraphPoints(tempGraph, path, this.RouteHelper, ptA);
						this.RemoveFromGraph(tempGraph);
					}
				}
			}

			// With ECA optimisation nearestA is not appended; the gap to A is closed only by the
			// ptA append below, and only when that line misses land.
			if (!query.OptimiseForECA)
			{
				path.Add(nearestA);
			}

			MercatorProjection mercator = new MercatorProjection();
			// Example without ECA and without a fan: AStar gives [nB, v2, v1], appending nearestA
			// gives [nB, v2, v1, nA], and a clear line from nA to ptA gives [nB, v2, v1, nA, ptA];
			// after the Reverse this runs from ptA to nB.
			if (path.LastOrDefault() != ptA)
			{
				GeogPosition pt = path.LastOrDefault();
				if (pt != null)
				{
					if (!this.RouteHelper.TestLineIntersectsLand(mercator.Project(pt.Point), mercator.Project(ptA.Point)))
					{
						path.Add(ptA);
					}
				}
			}

			if (path != null && path.Count > 0)
			{
				if (path[0] != ptB)
				{
					// Only paths longer than three points get ptB added; shorter ones end at the
					// nearest graph vertex. Under ECA optimisation the end vertex is replaced by
					// ptB rather than extended with it.
					if (path.Count > 3)
					{
						GeogPosition pt = path[0];
						// Test is to see if the line actually goes over land
						if (!this.RouteHelper.TestLineIntersectsLand(mercator.Project(pt.Point), mercator.Project(ptB.Point)))
						{
							if (query.OptimiseForECA)
							{
								path[0] = ptB;
							}
							else
							{
								path.Insert(0, ptB);
							}
						}
					}
				}
			}

			if (path != null)
			{
				// From here on the path runs from the A end to the B end.
				path.Reverse();
				bool doTrim = query.ProcessingOption == RouteQueryProcessingOption.Trim;
				// Trim mode repeats TrimAroundLand until a pass removes no point. Each further
				// pass needs a strictly shorter list, so the loop runs at most as many times as
				// the path has points.
				if (doTrim)
				{
					doTrim = false;
					do
					{
						int currentPathCount = path.Count();
						path = RouteHelper.TrimAroundLand(path);
						doTrim = path.Count() < currentPathCount;
					} while (doTrim);
				}

				if (query.ProcessingOption == RouteQueryProcessingOption.Auto)
				{
					path = this.RouteHelper.TrimAcutePoints(path, 90); //if we trim all points less than 90 we next to land changes are clean
				}

				// Zone avoidance runs after all trimming, so the detours it adds are not removed
				// again by the trims above.
				if (query.OptimiseForECA)
				{
					path = this.RouteHelper.AvoidZones(path, this.RouteHelper.ECAZoneTestersPolygons);
				}

				if (query.OptimiseForHighRiskZone)
				{
					path = this.RouteHelper.AvoidZones(path, this.RouteHelper.HighRiskPolygons);
				}
			}

			return path;
		}

		/// <summary>
		///  This is the case where the points are nxt to land  , it loops through closest  nth connections and takes the fastest route
		/// </summary>
		/// <param name="ptA"></param>
		/// <param name="ptB"></param>
		/// <param name="query"></param>
		/// <returns></returns>
		public List<GeogPosition> FindShortestFromOptions(GeogPosition ptA, GeogPosition ptB, RouteQuery query, out GeogPosition start, int closestCount = 5)
		{
			// Neighbours are ordered by their key, and at most closestCount of them are tried. The
			// first result sets the distance that later candidates must beat. An empty result from a
			// vertex other than the target found no path, so it counts as endless. start is the
			// vertex the kept result was searched from, which the result itself leaves out.
			var options = ptA.NearestNeighbours(this.Graph.Keys).OrderBy(c => c.Key);

			List<GeogPosition> bestOption = new List<GeogPosition>();
			start = null;

			double shortestDist = 0;
			int count = 0;
			foreach (var option in options)
			{
				GeogPosition geogPosition = option.Value;
				if (count == 0)
				{
					bestOption = this.AStar(geogPosition, ptB, query);
					start = geogPosition;
					Drasavo.Data.Navigation.RouteHelper helper = new Drasavo.Data.Navigation.RouteHelper();
					// Example: candidate distances of 12, then 9, then an empty result counted as
					// double.MaxValue keep the second candidate, with 9, and its start vertex.
					shortestDist = bestOption.Count == 0 && geogPosition != ptB ? double.MaxValue : helper.CalculateTotalDistance(bestOption);
				}
				else
				{
					List<GeogPosition> posItem = this.AStar(geogPosition, ptB, query);
					double testdist = posItem.Count == 0 && geogPosition != ptB ? double.MaxValue : new Drasavo.Data.Navigation.RouteHelper().CalculateTotalDistance(posItem);
					if (testdist < shortestDist)
					{
						shortestDist = testdist;
						bestOption = posItem;
						start = geogPosition;
					}
				}
				count++;
				// The counter counts candidates tried, so FindPath's value of 10 tries the ten
				// lowest keys, or fewer when NearestNeighbours yields fewer.
				if (count >= closestCount)
				{
					break;
				}
			}
			return bestOption;
		}

		private static void TrimExcessTempGraphPoints(HashSet<List<GeogPosition>> tempGraph, List<GeogPosition> path, RouteHelper routeHelper, GeogPosition start)
		{
			try
			{
				MercatorProjection mercator = new MercatorProjection();
				int pos = -1;
				// Walks from the end of the path, which is the A end before FindPath reverses it,
				// down to index 1. Index 0 is never visited and the i > 1 test spares index 1, so
				// the two points at the B end always stay.
				for (int i = path.Count - 1; i >= 1; i--)
				{
					int jpos = -1;
					// For each temporary ray, path[i] matches when it lies within isSameDist of
					// that ray's nearest point; it is then dropped if the line from start to
					// path[i-1] is clear of land. A removal ends the scan of rays for this index.
					foreach (var gp in tempGraph)
					{
						jpos++;
						GeogPosition nearest = path[i].NearestNeighbour(gp);
						if (path[i].RLDistTo(nearest) < isSameDist && i > 1)
						{
							GPoint startProj = mercator.Project(start.Point);
							GPoint path2Proj = mercator.Project(path[i - 1].Point);
							bool itersects = routeHelper.TestLineIntersectsLand(startProj, path2Proj);
							if (!itersects)
							{
								path.RemoveAt(i);
								pos = i;
								break;
							}
						}
					}
				}

				// Because the walk runs downward, pos ends as the lowest index removed; Smooth
				// then tests the point two places before it with a 50 degree limit. Example: a
				// last removal at index 7 smooths around index 5. Errors go to ExceptionHandler
				// and leave the path as far as it got.
				if (pos > 0)
				{
					Smooth(path, pos = pos - 2, 50);
				}
			}
			catch (Exception ex)
			{ ExceptionHandler h = new ExceptionHandler(ex); }
		}

		/// <summary>
		/// Smooths the path by eliminating small path corrections if the tester is within the particular angle.
		/// </summary>
		public static List<GeogPosition> Smooth(List<GeogPosition> path, int index, double test)
		{
			// Acts only when index is above 2 and below Count-1, so both neighbours exist;
			// otherwise the list is returned unchanged. The list is modified in place as well as
			// returned, and point2 is removed when the normalized difference between the courses
			// into and out of it exceeds test.
			if (index > 2 && index < path.Count - 1)
			{
				GeogPosition point1 = path[index - 1];
				GeogPosition point2 = path[index];
				GeogPosition point3 = path[index + 1];

				// Its important to use only rhumb line here
				double course1 = point1.RLCourseTo(point2);
				double course2 = point2.RLCourseTo(point3);
				if (GeogPosition.NormalizeAngle180(Math.Abs(course1 - course2)) > test)
				{
					path.RemoveAt(index);
				}
			}

			return path;

		}

		/// <summary>
		/// Tests each vertex's unprojected Point against area, unlike GetClosedPoints, which
		/// projects to Mercator first. Leg endpoints that are not keys are never returned.
		/// </summary>
		public List<GeogPosition> QueryArea(GBounds area)
		{
			List<GeogPosition> results = new List<GeogPosition>();
			foreach (GeogPosition geog in this.Graph.Keys)
			{
				if (area.Contains(geog.Point))
				{
					results.Add(geog);
				}
			}

			return results;

		}

		/// <summary>
		/// Adds a one-way leg from every position in areaA to every position in areaB, so 3 and 4
		/// positions give up to 12 legs. Each a must already be a Graph key or the indexer throws,
		/// while b need not be one. The whole graph is then saved and redeployed.
		/// </summary>
		public void LinkAreas(IEnumerable<GeogPosition> areaA, IEnumerable<GeogPosition> areaB)
		{
			foreach (GeogPosition a in areaA)
			{
				foreach (GeogPosition b in areaB)
				{
					this.Graph[a].Add(new RouteGraphLeg(b));
				}
			}
			this.SaveToDisk();
		}

		/// <summary>
		/// Adds a bunch of route points to the RoutePointsCollection
		/// </summary>
		/// <param name="linkToExsting">
		/// This joins up route points that really are not close enough to link up to the network
		/// </param>
		public void AddRoute(Route rte, bool linkToExsting = false)
		{
			// we need to link the routing endpoints to known  graph (cetral channels , fairways)
			// if the route starts in the middle of no ware we do not wat the whole route  to be rejected.
			if (linkToExsting)
			{
				// Moves the first and last route points onto their nearest graph vertices so the
				// route joins the network at both ends; a single-point route is left alone.
				if (rte.RoutePoints.Count > 1)
				{
					GeogPosition vStart = rte.RoutePoints.FirstOrDefault().NearestNeighbour(this.Graph.Keys);
					GeogPosition vEnd = rte.RoutePoints.LastOrDefault().NearestNeighbour(this.Graph.Keys);
					rte.RoutePoints[0].Latitude = vStart.Latitude;
					rte.RoutePoints[0].Longitude = vStart.Longitude;
					rte.RoutePoints[rte.Count - 1].Latitude = vEnd.Latitude;
					rte.RoutePoints[rte.Count - 1].Longitude = vEnd.Longitude;
				}
			}

			foreach (RoutePoint gp in rte.RoutePoints)
			{
				HashSet<IRouteGraphLeg> vertexEdges = null;

				// A point within 0.1 of an existing vertex takes that vertex's coordinates, so it
				// reuses the existing key instead of adding a near-duplicate vertex.
				GeogPosition gpp = gp.NearestNeighbour(this.Graph.Keys);
				if (gpp != null && gp.RLDistTo(gpp) < .1)
				{
					gp.Latitude = gpp.Latitude;
					gp.Longitude = gpp.Longitude;
				}
				if (!this.Graph.ContainsKey(gp))
				{
					vertexEdges = new HashSet<IRouteGraphLeg>();
					this.Graph.TryAdd(gp, vertexEdges);
				}
				else
				{
					vertexEdges = this.Graph[gp];
				}
				// Each point gets a leg to its NextRoutePoint only; no reverse leg is added here.
				RoutePoint next = gp.NextRoutePoint;
				if (next != null)
				{
					if (!gp.Equals(next))
					{

						// linkCount rises only when HashSet.Add actually stored the new leg, so a
						// leg already present is not counted twice.
						int before = vertexEdges.Count;

						vertexEdges.Add(new RouteGraphLeg(next));

						int after = vertexEdges.Count;
						if (before != after)
						{
							this.linkCount++;
						}
					}
				}
			}

			// Saving and then calling Reset reloads the graph from the encrypted file, which also
			// rebuilds the vertex cache. Without linkToExsting the additions stay in memory until
			// ConsumeRtzFilesIntoMainGraph or another save.
			if (linkToExsting)
			{
				this.SaveToDisk();

				this.Reset();
			}

			this.processedRouteCount++;
			this.processedRoutePointCount += rte.RoutePoints.Count();
		}

		public int ProcessedRouteCount
		{
			get { return this.processedRouteCount; }
		}

		public long ProcessedRoutePointCount
		{
			get { return this.processedRoutePointCount; }
		}

		/// <summary>
		/// Computed lazily by summing leg counts whenever the cached value is zero. ReadData,
		/// AddRoute and AddToGraph raise it as legs are added, and the Graph setter resets it, so a
		/// graph that truly has no legs is recounted on every read.
		/// </summary>
		public long LinkCount
		{
			get
			{
				if (this.linkCount == 0)
				{
					foreach (GeogPosition v in this.graph.Keys)
					{
						this.linkCount += this.graph[v].Count;
					}
				}
				return this.linkCount;
			}
		}

		/// <summary>
		/// Sums the leg counts over every vertex, so it counts legs rather than distinct positions.
		/// </summary>
		public long GetRoutePointCount()
		{
			long count = 0;
			foreach (HashSet<IRouteGraphLeg> vertex in this.Graph.Values)
			{
				count += vertex.Count();
			}

			return count;
		}

		public List<string> GetOptionsList()
		{
			List<string> results = new List<string>();
			foreach (string option in this.TheRouteingOptions.OptionsDicionary.Keys)
			{
				results.Add(option);
			}

			return results;
		}

		public List<RoutingOptionDisplay> GetOptionsDisplayList()
		{
			List<RoutingOptionDisplay> results = new List<RoutingOptionDisplay>();
			foreach (string option in this.GetOptionsList())
			{
				RoutingOptionDisplay item = new RoutingOptionDisplay();
				item.Identifier = option;
				// Every option is reported as open.
				item.IsOpen = true;
				results.Add(item);
			}

			return results;
		}

		/// <summary>
		/// Replacing the dictionary drops the cached vertex set and link count so that both are
		/// rebuilt from the new graph on their next use.
		/// </summary>
		public ConcurrentDictionary<GeogPosition, HashSet<IRouteGraphLeg>> Graph
		{
			get { return this.graph; }
			set
			{
				this.allVertex = null;
				this.linkCount = 0;
				this.graph = value;
			}
		}

		/// <summary>
		/// Reading this property creates workingFolder if it does not exist yet; the encrypted-file
		/// and folder properties below do the same.
		/// </summary>
		public string RoutingDatFileName
		{
			get
			{
				if (!Directory.Exists(this.workingFolder))
				{
					Directory.CreateDirectory(this.workingFolder);
				}
				return Path.Combine(this.workingFolder, csFilename);
			}
		}

		public string RoutingDatEncryptedFileName
		{
			get
			{
				if (!Directory.Exists(this.workingFolder))
				{
					Directory.CreateDirectory(this.workingFolder);
				}
				return Path.Combine(this.workingFolder, csEncryptedFilename);
			}
		}

		public string RoutingDBUpdateFolder
		{
			get
			{
				string folder = Path.Combine(this.workingFolder, "RoutingDBUpdate");
				if (!Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}

				return folder;
			}
		}

		public string RoutingDBDeleteFolder
		{
			get
			{
				string folder = Path.Combine(this.workingFolder, "RoutingDBDelete");
				if (!Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}

				return folder;
			}
		}

		/// <summary>
		/// allVertex holds leg endpoints as well as keys, so its total can exceed Graph.Count.
		/// </summary>
		public string ReportStatistics()
		{
			if (this.allVertex == null)
			{
				this.GetAllGraphVertex();
			}

			StringBuilder result = new StringBuilder();
			result.AppendLine("Routing Database @ " + this.RoutingDatEncryptedFileName);
			result.AppendLine(string.Format("Version = {0}", version));
			result.AppendLine(string.Format("Graph has Total  {0} verticies ", allVertex.Count));
			result.AppendLine(string.Format("Graph has {0} links", this.LinkCount));
			result.AppendLine(string.Format("There are {0} Routing Options ", this.TheRouteingOptions.OptionsDicionary.Keys.Count()));
			foreach (RoutingOption option in this.TheRouteingOptions.OptionsDicionary.Values)
			{
				result.Append(string.Format("Option '{0}' has {1} points and isClosed is set to  {2} ", option.Identifier, option.Points.Count, option.IsClosed));
				result.AppendLine();
			}
			return result.ToString();
		}

		public HashSet<List<GPoint>> ECAZones
		{
			get
			{
				return RouteHelper.ECAZoneTesters;
			}
		}

		private RouteingOptions TheRouteingOptions { get; set; }

		public HashSet<List<GPoint>> ECAZonesAsLatLong
		{
			get
			{
				return RouteHelper.ECAZoneTestersAsLatLong;
			}
		}

		public Dictionary<string, RoutingOption> RoutingOptionsDictionary()
		{
			return this.TheRouteingOptions.OptionsDicionary;
		}

		public void ConsumeRtzFilesIntoMainGraph()
		{
			// Writes the in-memory graph and options, deploys the encrypted copy, then clears and
			// rereads it, so afterwards Graph holds exactly what was read back from disk.
			this.SaveToDisk();

			this.Reset();
		}

		/// <summary>
		/// Callback for tile based products to add actual S63 dependant routing Annotations used for display
		/// </summary>
		public static AddAnnotationObject OnAddAnnotationObject { get; set; }

		public int VerifyRouteGraph()
		{
			return 0;
		}

		/// <summary>
		/// Static and shared by every instance: positions closer than this by RLDistTo are treated
		/// as one vertex when snapping, trimming and removing links.
		/// </summary>
		public static double isSameDist = .1;

		/// <summary>
		/// Writes, in order: version, vertex count, then for each vertex its latitude and longitude
		/// as doubles, its leg count and each leg's latitude and longitude, with a float MinDepth
		/// per leg only when version is 3, and finally the routing options block. ReadData reads
		/// the same order, so the two must change together. Each leg is cast to RouteGraphLeg, so
		/// any other leg type throws.
		/// </summary>
		private void SaveToDisk()
		{
			int i = 0;
			long pointsInGraph = 0;
			this.fileInfo = string.Format("Graph length = {0} Points in graph = {1} Processed route count = {2}  Processed route point count = {3}   ",
				this.Graph.Count,
				this.LinkCount,
				this.ProcessedRouteCount,
				this.ProcessedRoutePointCount);
			using (FileStream fs = new FileStream(this.RoutingDatFileName, FileMode.OpenOrCreate))
			{
				using (BinaryWriter writer = new BinaryWriter(fs))
				{
					writer.Write(this.version);
					writer.Write(this.Graph.Keys.Count());
					foreach (GeogPosition vertex in this.Graph.Keys)
					{
						i++;
						writer.Write(vertex.Latitude);
						writer.Write(vertex.Longitude);

						HashSet<IRouteGraphLeg> vertexEdges = this.Graph[vertex];
						writer.Write(vertexEdges.Count());

						foreach (RouteGraphLeg other in vertexEdges)
						{
							GeogPosition otherGeog = other.GeogPosition;
							writer.Write(otherGeog.Latitude);
							writer.Write(otherGeog.Longitude);
							if (this.version == 3)
							{
								writer.Write(other.MinDepth);
							}
							pointsInGraph++;
						}
						Console.WriteLine(string.Format("writing {0} of {1}", i, this.Graph.Count));
					}

					this.TheRouteingOptions.WriteToDisk(writer);
				}
			} // valid data is now on disk

			this.DeployDataFile(); // this will encrypt the data and prepare it for packaging and deploy
		}
		bool upgradeRequired;

		/// <summary>
		/// Nothing is read when the encrypted file is missing, but the vertex cache is still built
		/// from whatever Graph already holds.
		/// </summary>
		private void ReadfromDisk(bool verbose = false)
		{
			if (File.Exists(this.RoutingDatEncryptedFileName))
			{
				byte[] dataIn = RijndaelSimple.GetDecryptedData(this.RoutingDatEncryptedFileName);
				ReadData(dataIn, verbose);
			}

			// lets get the vertex that we need later
			this.GetAllGraphVertex();
		}

		/// <summary>
		/// Overload used for embedded data: parses without verbose output and then builds the
		/// vertex cache, as ReadfromDisk does for file data.
		/// </summary>
		private void ReadData(byte[] dataIn)
		{
			this.ReadData(dataIn, false);
			// lets get the vertex that we need later
			this.GetAllGraphVertex();
		}

		/// <summary>
		/// The resource name is the namespace prefix plus the encrypted file name, looked up in the
		/// assembly that defines RouteHelper. A missing resource yields a null stream whose use
		/// throws; that, and any decrypt or parse error, goes to ExceptionHandler and leaves the
		/// graph as far as it was filled.
		/// </summary>
		private void LoadFromResources()
		{
			try
			{
				string resourceName = string.Format("Drasavo.RoutingDB.{0}", csEncryptedFilename);
				using (Stream myStream = Assembly.GetAssembly(typeof(RouteHelper)).GetManifestResourceStream(resourceName))
				{
					using (var memstream = new MemoryStream())
					{
						myStream.CopyTo(memstream); memstream.Position = 0;
						byte[] data = new byte[memstream.Length];
						memstream.Read(data, 0, data.Length);
						byte[] realData = RijndaelSimple.GetDecryptedData(data);
						ReadData(realData);
					}
				}

			}
			catch (Exception ex)
			{ ExceptionHandler eh = new ExceptionHandler(ex); }
		}

		/// <summary>
		/// Expects an empty Graph: the vertex loop stops when Graph.Count reaches the stored count,
		/// and each leg loop when its set reaches the stored leg count. A duplicate vertex or leg
		/// would not raise the count, so the next record would be read in its place.
		/// </summary>
		private void ReadData(byte[] data, bool verbose)
		{
			using (Stream stream = new MemoryStream(data))
			{

				if (stream.Length > 0)
				{
					GeogPosition geog = null;
					using (BinaryReader br = new BinaryReader(stream))
					{
						// With version 2, a first int that differs from 2 is used as the vertex
						// count itself; a matching first int is followed by the count. Depth is
						// read per leg only when both the code and the data are version 3;
						// otherwise every leg gets MinDepth 999.
						int versionread = br.ReadInt32();
						this.upgradeRequired = versionread != this.version;
						int graphLength = 0;
						if (this.version == 2 && this.upgradeRequired)
						{
							graphLength = versionread;
						}
						else
						{
							graphLength = br.ReadInt32();
						}

						while (this.Graph.Count < graphLength)
						{
							float depth = 999f;
							double lat = br.ReadDouble();
							double lon = br.ReadDouble();
							geog = new GeogPosition(lat, lon, true);
							HashSet<IRouteGraphLeg> edges = new HashSet<IRouteGraphLeg>();
							int destCount = br.ReadInt32();
							while (edges.Count < destCount)
							{
								double destLat = br.ReadDouble();
								lon = br.ReadDouble();
								if (this.version == 3 && !this.upgradeRequired)
								{
									depth = br.ReadSingle();
								}
								// Counts every leg read, including any that the set rejects as
								// duplicates.
								this.linkCount++;
								GeogPosition destGeog = new GeogPosition(destLat, lon, true);
								if (verbose)
								{
									if (edges.Count == 1 && this.Graph.ContainsKey(destGeog))
									{
										Console.WriteLine(string.Format("Recursion detected  {0} of {1} point = {2} {3}", this.Graph.Count, graphLength, destGeog.LatitudeAsString, destGeog.LongitudeAsString));
									}
								}

								edges.Add(new RouteGraphLeg(destGeog) { MinDepth = depth });

							}
							this.Graph.TryAdd(geog, edges);

							if (verbose)
							{
								Console.WriteLine(string.Format("reading {0} of {1}", this.Graph.Count, graphLength));

							}
						}
						// The options block follows directly after the last vertex record.
						this.TheRouteingOptions.ReadFromDisk(br);
					}
				}
			}
		}

		/// <summary>
		/// Source files are looked for next to the assembly of the method that called this one. The
		/// packaged encrypted file overwrites the working copy when that copy is missing or older,
		/// and a plain file is copied only if none exists in the working folder. Any plain file
		/// present afterwards is passed to RijndaelSimple.EncryptFile and deleted; this is how
		/// SaveToDisk output reaches its deployed form.
		/// </summary>
		private void DeployDataFile()
		{
			try
			{
				string path = Assembly.GetCallingAssembly().Location;
				FileInfo file = new FileInfo(path);
				string source = Path.Combine(file.DirectoryName, csEncryptedFilename);
				bool newerPackaged = this.IsNewerFile(source, this.RoutingDatEncryptedFileName);

				if (!File.Exists(this.RoutingDatEncryptedFileName) | newerPackaged)
				{
					if (File.Exists(source))
					{
						File.Copy(source, this.RoutingDatEncryptedFileName, true);
					}

					if (!File.Exists(this.RoutingDatFileName))
					{
						FileInfo fileData = new FileInfo(path);
						source = Path.Combine(fileData.DirectoryName, csFilename);
						if (File.Exists(source))
						{
							File.Copy(source, this.RoutingDatFileName);
						}
					}
				}

				if (File.Exists(this.RoutingDatFileName))
				{
					RijndaelSimple.EncryptFile(this.RoutingDatFileName);
					File.Delete(this.RoutingDatFileName);
				}
			}
			catch (Exception ex)
			{ ExceptionHandler eh = new ExceptionHandler(ex); }
		}

		/// <summary>
		/// Returns true whenever the deployed file is missing. For a missing packaged file,
		/// FileInfo reports the earliest possible write time, so the result is false and nothing is
		/// copied over an existing deployment.
		/// </summary>
		private bool IsNewerFile(string fileName, string vdFilename)
		{
			if (!File.Exists(vdFilename))
			{
				return true;
			}
			FileInfo packagedFile = new FileInfo(fileName);
			FileInfo deployedFile = new FileInfo(vdFilename);

			return packagedFile.LastWriteTimeUtc > deployedFile.LastWriteTimeUtc;
		}

		/// <summary>
		/// Collects the vertices AStar must not expand from. These are the points of each option
		/// named in the comma-separated ClosedList, the points of every option marked IsClosed, and
		/// every graph vertex inside the bounds of those areas, of a box around each ClosedPoint,
		/// or of each custom area. Areas are tested on Mercator-projected coordinates with
		/// GBounds.Calcbounds and Contains rather than against the outline itself. The scan covers
		/// all vertices for each area and runs on every AStar call.
		/// </summary>
		private HashSet<GeogPosition> GetClosedPoints(RouteQuery query)
		{
			string[] grouseOptions = null;
			if (!string.IsNullOrEmpty(query.ClosedList))
			{
				// Names are split on commas without trimming, so a space after a comma stays part
				// of the next name.
				grouseOptions = query.ClosedList.Split(',');
			}
			HashSet<GeogPosition> closedPoints = new HashSet<GeogPosition>();
			List<List<GPoint>> areas = new List<List<GPoint>>();
			MercatorProjection mercator = new MercatorProjection();

			if (grouseOptions != null)
			{
				foreach (var o in grouseOptions)
				{
					List<GPoint> opt = new List<GPoint>();
					areas.Add(opt);
					// A name with no matching option still adds an empty area to the list.
					if (this.TheRouteingOptions.OptionsDicionary.Keys.Contains(o))
					{
						foreach (GeogPosition gp in this.TheRouteingOptions.OptionsDicionary[o].Points)
						{
							closedPoints.Add(gp);
							opt.Add(mercator.Project(gp.Point));
						}
					}
				}
			}

			foreach (KeyValuePair<string, RoutingOption> option in this.TheRouteingOptions.OptionsDicionary)
			{
				if (option.Value.IsClosed)
				{
					List<GPoint> opt = new List<GPoint>();
					areas.Add(opt);
					foreach (GeogPosition gp in option.Value.Points)
					{
						closedPoints.Add(gp);
						opt.Add(mercator.Project(gp.Point));
					}
				}
			}

			if (query.ClosedPoints != null)
			{
				foreach (ClosedPoint c in query.ClosedPoints)
				{
					List<GPoint> opt = new List<GPoint>();
					areas.Add(opt);

					GeogPosition pp = new GeogPosition(c.Latitude, c.Longitude, true);
					// Bearings of 0, 180, 90 and 270 give points EffectiveRangeNm to the north,
					// south, east and west; the bounds of these four points become the closed
					// area.
					const double bearing = 360;
					const double halfBearing = 180;

					// I want a bounding circle not square hence north / east
					GPoint north = mercator.Project(pp.RLDestination(0, c.EffectiveRangeNm).Point);
					GPoint south = mercator.Project(pp.RLDestination(halfBearing, c.EffectiveRangeNm).Point);
					GPoint east = mercator.Project(pp.RLDestination(bearing * .25, c.EffectiveRangeNm).Point);
					GPoint west = mercator.Project(pp.RLDestination(bearing * .75, c.EffectiveRangeNm).Point);
					opt.Add(north);
					opt.Add(south);
					opt.Add(east);
					opt.Add(west);
				}
			}

			if (query.CustomAreasToAvoid != null)
			{
				foreach (List<GPoint> area in query.CustomAreasToAvoid)
				{
					List<GPoint> opt = new List<GPoint>();
					foreach (GPoint gp in area)
					{
						// Custom areas arrive as unprojected GPoints and are projected here so
						// they match the projected vertices tested below.
						opt.Add(mercator.Project(gp));
					}
					areas.Add(opt);
				}
			}

			foreach (List<GPoint> area in areas)
			{
				GBounds bounds = GBounds.Calcbounds(area);

				foreach (GeogPosition gp in this.Graph.Keys)
				{
					GPoint graphpoint = mercator.Project(gp.Point);
					if (bounds.Contains(graphpoint))
					{
						closedPoints.Add(gp);
					}
				}
			}

			return closedPoints;
		}

		/// <summary>
		/// Gets a route from pointA and pointB in  geogposition using an all points route wth a optimized A Star algorith .
		/// </summary>
		/// <param name="ptA">Geogposition A </param>
		/// <param name="ptB">Geogposition B </param>
		/// <param name="query"></param>
		/// <returns></returns>
		public List<GeogPosition> AStar(GeogPosition ptA, GeogPosition ptB, RouteQuery query)
		{
			List<GeogPosition> path = new List<GeogPosition>();

			HashSet<GeogPosition> closedPoints = this.GetClosedPoints(query);

			Dictionary<GeogPosition, double> frontier = new Dictionary<GeogPosition, double>
			{
				{ptA, 0}
			};

			Dictionary<GeogPosition, GeogPosition> cameFrom = new Dictionary<GeogPosition, GeogPosition>();
			Dictionary<GeogPosition, double> gScore = this.GetScore();
			gScore[ptA] = 0;

			Dictionary<GeogPosition, double> fScore = this.GetScore();
			fScore[ptA] = 0;

			if (this.IsA2BEnabled)
			{
				while (frontier.Count > 0)
				{
					var current = frontier.OrderBy(p => fScore[p.Key]).FirstOrDefault();
					if (current.Key == ptB)
					{
						path = this.RebuildPth(cameFrom, current.Key);
						GeogPosition lastPoint = path.LastOrDefault();
						double lastDist = ptA.RLDistTo(lastPoint);
						return path;
					}

					frontier.Remove(current.Key);

					HashSet<IRouteGraphLeg> children = new HashSet<IRouteGraphLeg>();

					if (this.Graph.ContainsKey(current.Key))
					{
						children = this.Graph[current.Key];
					}

					// A closed position may still enter the frontier and even be returned as ptB,
					// but its legs are never followed, so nothing is reached through it.
					if (!closedPoints.Contains(current.Key))
					{
						foreach (IRouteGraphLeg child in children)
						{
							// With no VesselInfo every leg is usable; otherwise VesselCanNavigate
							// filters the legs.
							if (query.VesselInfo == null || child.VesselCanNavigate(query.VesselInfo))
							{
								GeogPosition childGeog = child.GeogPosition;
								try
								{
									// if the neighbour is too shallow it wont ever make it onto the frontier

									double newGscore = gScore[current.Key] + current.Key.GCDistTo(childGeog);
									if (newGscore < gScore[childGeog])
									{
										cameFrom[childGeog] = current.Key;
										gScore[childGeog] = newGscore;
										double new_fScore = gScore[childGeog] + ptB.GCDistTo(childGeog);
										fScore[childGeog] = new_fScore;
									}

									if (!frontier.ContainsKey(childGeog))
									{
										frontier[childGeog] = fScore[childGeog];
									}
								}

								catch (Exception ex)
								{ // trap it so that we see issues with the data.
									ExceptionHandler h = new ExceptionHandler(ex);
								}
							}
						}
					}
					// Marking the expanded position closed keeps it from being expanded again if
					// it is queued a second time.
					closedPoints.Add(current.Key);
				}
			}

			return path;
		} // Eo AStar

		/// <summary>
		/// Follows cameFrom back from the given end until it reaches a position with no
		/// predecessor, which is the search start, and leaves that start out. Example: cameFrom B→C
		/// and C→A gives [B, C].
		/// </summary>
		private List<GeogPosition> RebuildPth(Dictionary<GeogPosition, GeogPosition> cameFrom, GeogPosition start)
		{
			List<GeogPosition> path = new List<GeogPosition>();

			for (GeogPosition gp = start; cameFrom.ContainsKey(gp); gp = cameFrom[gp])
			{
				// Verification is no only used for distributed data with errors
				if (RouteHelper.Verification)
				{
					path.Add(GeogPosition.Verify(gp));
				}
				else
				{
					path.Add(gp);
				}
			}

			return path;
		}

		/// <summary>
		/// Cached union of keys and leg endpoints; methods that change the graph set it to null so
		/// the next call rebuilds it.
		/// </summary>
		private HashSet<GeogPosition> GetAllGraphVertex()
		{
			if (this.allVertex == null)
			{
				this.allVertex = new HashSet<GeogPosition>();
				foreach (GeogPosition gp in this.Graph.Keys)
				{
					this.allVertex.Add(gp);
					foreach (IRouteGraphLeg edge in this.Graph[gp])
					{
						this.allVertex.Add(edge.GeogPosition);
					}
				}
			}
			return this.allVertex;
		}

		/// <summary>
		/// Builds a fresh table on each call, so gScore and fScore never share entries.
		/// </summary>
		private Dictionary<GeogPosition, double> GetScore()
		{
			Dictionary<GeogPosition, double> results = new Dictionary<GeogPosition, double>();
			foreach (GeogPosition vertex in this.GetAllGraphVertex())
			{
				results.Add(vertex, double.PositiveInfinity);
			}
			return results;
		}

		/// <summary>
		/// Discards the in-memory graph and rereads the encrypted file, so any change not saved
		/// first is lost.
		/// </summary>
		private void Reset()
		{
			if (this.allVertex != null)
			{
				this.allVertex.Clear();
				this.allVertex = null;
			}
			this.Graph.Clear();
			this.ReadfromDisk();
		}

		/// <summary>
		/// Casts rays from pta at bearings from favourBearing−a up to, but not including,
		/// favourBearing+a in steps of a/segmentCount, where a is the normalized arc, giving
		/// 2·segmentCount rays up to floating rounding. FindPath's narrow call with 24 gives rays 2
		/// degrees apart. Each ray list begins with pta itself.
		/// </summary>
		private HashSet<List<GeogPosition>> GetTempGraph(GeogPosition pta, double favourBearing, double searchArcDegrees = 180, double segmentCount = 12)
		{
			searchArcDegrees = GeogPosition.NormalizeAngle(searchArcDegrees, 180);

			double startbearing = favourBearing - searchArcDegrees;
			double endbearing = favourBearing + searchArcDegrees;

			double bearingStepDegrees = searchArcDegrees / segmentCount;
			HashSet<List<GeogPosition>> results = new HashSet<List<GeogPosition>>();
			for (double bearing = startbearing; bearing < endbearing; bearing += bearingStepDegrees)
			{
				List<GeogPosition> seldResults = new List<GeogPosition>() { pta };
				List<GeogPosition> tempRecord = this.FindGraphIntersection(pta, bearing, seldResults, 0);
				if (tempRecord.Count > 0)
				{
					results.Add(tempRecord);
				}
			}
			return results;
		}
		private List<GeogPosition> FindGraphIntersection(GeogPosition pt, double course, List<GeogPosition> geogPositions, int recurstionDepth)
		{
			// a simple brute force search to the nearest piece of graph
			recurstionDepth++;
			// Walks a rhumb line from pt in steps of RouteQuery.Leglength, appending each step,
			// and stops on whichever comes first: depth beyond RouteHelper.maxRecurstionDepth,
			// being within DistToNearestPoint of a vertex, a step that crosses land, or a latitude
			// of 70 degrees or more. The point near the graph is kept, but a step that would cross
			// land is not. It depends on FindPath having set RouteQuery.
			if (recurstionDepth > this.RouteHelper.maxRecurstionDepth)
			{
				return geogPositions;
			}

			MercatorProjection mercator = new MercatorProjection();
			GeogPosition nearest = pt.NearestNeighbour(this.Graph.Keys);

			if (pt.RLDistTo(nearest) < this.RouteQuery.DistToNearestPoint)
			{ // dont perform any checks if there are any points inside the minimum dist to a graph
				return geogPositions;
			}

			GeogPosition ptLook = pt.RLDestination(course, this.RouteQuery.Leglength);

			if (this.RouteHelper.TestLineIntersectsLand(mercator.Project(pt.Point), mercator.Project(ptLook.Point)))
			{
				return geogPositions;
			}

			if (Math.Abs(pt.Latitude) < 70) // hack to  stop infinity plotting higher up the globe lower latitudes are on a 64 bit machine
			{
				geogPositions.Add(ptLook);
				return this.FindGraphIntersection(ptLook, course, geogPositions, recurstionDepth);
			}
			return geogPositions;
		}

		/// <summary>
		/// Each two-point list names a leg by its start and end. The start is the exact vertex or,
		/// failing that, its nearest vertex; the leg nearest the end is removed only when it lies
		/// within 0.1, and then every leg anywhere that Equals that position is removed too. Lists
		/// of any other length are ignored.
		/// </summary>
		private void DeleteFromGraph(HashSet<List<GeogPosition>> tempGraph)
		{
			if (tempGraph.Count == 0) { return; } // no nothing

			foreach (List<GeogPosition> points in tempGraph)
			{

				if (points.Count == 2)
				{
					GeogPosition pt1 = points[0];
					GeogPosition pt2 = points[1];
					GeogPosition source = null;
					if (this.Graph.ContainsKey(pt1))
					{
						source = pt1;
					}
					else
					{
						GeogPosition nearNeighbour = pt1.NearestNeighbour(this.Graph.Keys);
						if (this.Graph.ContainsKey(nearNeighbour))
						{
							source = nearNeighbour;
						}
					}
					if (source != null)
					{
						HashSet<IRouteGraphLeg> items = this.Graph[source];
						GeogPosition closest = pt2.NearestNeighbour(items);
						double dist = pt2.RLDistTo(closest);
						if (closest != null && dist < .1)
						{
							// find the dstance to closest  point
							IRouteGraphLeg close = items.Where(l => l.GeogPosition.Equals(closest)).FirstOrDefault();

							items.Remove(close);

							foreach (GeogPosition v in this.Graph.Keys)
							{
								// ToList copies the set so that removing from it does not disturb
								// the enumeration.
								foreach (IRouteGraphLeg e in this.Graph[v].ToList())
								{

									if (e.Equals(closest))
									{
										this.Graph[v].Remove(e);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Each point is snapped onto an existing vertex within isSameDist or else added as a new
		/// vertex; with isFan, a new vertex is also linked both ways to its nearest vertex when the
		/// line between them misses land. Consecutive points get a one-way leg from each to the
		/// next, after the next point is snapped the same way. An error for one point is logged and
		/// the rest continue, and the vertex cache is dropped so the next AStar rebuilds its score
		/// tables.
		/// </summary>
		private void AddToGraph(HashSet<List<GeogPosition>> tempGraph, bool isFan = true)
		{
			foreach (List<GeogPosition> points in tempGraph)
			{
				for (int i = 0; i < points.Count(); i++)
				{
					try
					{
						GeogPosition pt = points[i];
						HashSet<IRouteGraphLeg> ptLinks = null;

						MercatorProjection mercator = new MercatorProjection();

						GeogPosition existingGPpt = pt.NearestNeighbour(this.Graph.Keys);

						if (existingGPpt != null && pt.RLDistTo(existingGPpt) < isSameDist)
						{
							pt.Latitude = existingGPpt.Latitude;
							pt.Longitude = existingGPpt.Longitude;
							ptLinks = this.Graph[pt];
						}

						if (!this.Graph.ContainsKey(pt))
						{
							ptLinks = new HashSet<IRouteGraphLeg>();
							this.Graph.TryAdd(pt, ptLinks);

							GPoint ptProjected = mercator.Project(pt.Point);
							GPoint existingProjected = mercator.Project((existingGPpt ?? pt).Point);
							if (isFan && existingGPpt != null)
							{
								if (!this.RouteHelper.TestLineIntersectsLand(ptProjected, existingProjected))
								{
									ptLinks.Add(new RouteGraphLeg(existingGPpt));
									this.Graph[existingGPpt].Add(new RouteGraphLeg(pt));

								}
							}
						}

						if (i < points.Count() - 1)
						{

							GeogPosition otherPoint = points[i + 1];
							GeogPosition otherPointNearestNeighbour = otherPoint.NearestNeighbour(this.Graph.Keys);
							if (otherPoint.RLDistTo(otherPointNearestNeighbour) < isSameDist)
							{
								otherPoint.Latitude = otherPointNearestNeighbour.Latitude;
								otherPoint.Longitude = otherPointNearestNeighbour.Longitude;
							}

							if (!pt.Equals((otherPoint)) && ptLinks != null)
							{
								int before = ptLinks.Count;

								ptLinks.Add(new RouteGraphLeg((otherPoint)));

								int after = ptLinks.Count;
								if (before != after)
								{
									this.linkCount++;
								}
							}
						}
					}
					catch (Exception ex)
					{ // trap it so that we see issues with the data.
						ExceptionHandler h = new ExceptionHandler(ex);
					}
				}
			}
			if (this.allVertex != null)
			{
				this.allVertex.Clear();
				this.allVertex = null;
			}
		}

		/// <summary>
		/// Removes each list point that is a graph key and then drops the vertex cache; legs that
		/// other vertices hold to these points are not touched.
		/// </summary>
		private void RemoveFromGraph(HashSet<List<GeogPosition>> tempGraph)
		{
			foreach (List<GeogPosition> points in tempGraph)
			{
				for (int i = 0; i < points.Count(); i++)
				{
					GeogPosition pt = points[i];
					HashSet<IRouteGraphLeg> ptLinks = null;
					if (this.Graph.ContainsKey(pt))
					{
						this.Graph.TryRemove(pt, out ptLinks);
					}
				}
			}
			if (this.allVertex != null)
			{
				this.allVertex.Clear();
				this.allVertex = null;
			}
		}

		/// <summary>
		/// Acts only when both ends lie within isSameDist of existing vertices; the arguments are
		/// moved onto those vertices and the matching leg is removed from the from vertex's set.
		/// </summary>
		private void RemoveLink(GeogPosition from, GeogPosition to)
		{
			GeogPosition existingFrom = from.NearestNeighbour(this.Graph.Keys);
			GeogPosition existingTo = to.NearestNeighbour(this.Graph.Keys);

			if ((from.RLDistTo(existingFrom) < isSameDist) &&
				(to.RLDistTo(existingTo) < isSameDist))
			{
				from.Latitude = existingFrom.Latitude;
				from.Longitude = existingFrom.Longitude;
				to.Latitude = existingTo.Latitude;
				to.Longitude = existingTo.Longitude;

				IRouteGraphLeg leg = this.Graph[from].Where(l => l.GeogPosition.Equals(to)).FirstOrDefault();

				this.Graph[from].Remove(leg);
			}

		}

		/// <summary>
		/// Queue-based search from ptA over rhumb-line leg lengths that queues a position again
		/// whenever its recorded distance drops, and stops once ptB appears among a dequeued
		/// position's legs. The path is built from ptB back through previous, so it runs from B to
		/// A and, unlike AStar's result, includes the start. Returns empty when ptA is not a key or
		/// ptB is never reached. Each leg is cast straight to GeogPosition.
		/// </summary>
		private List<GeogPosition> GetPathBreadthFirstSearch(GeogPosition ptA, GeogPosition ptB)
		{
			string textHolder = string.Empty;
			List<GeogPosition> path = new List<GeogPosition>();

			Dictionary<GeogPosition, double> distances = new Dictionary<GeogPosition, double>();
			Dictionary<GeogPosition, GeogPosition> previous = new Dictionary<GeogPosition, GeogPosition>();
			HashSet<GeogPosition> closedpoints = new HashSet<GeogPosition>();

			if (this.Graph.ContainsKey(ptA))
			{
				Queue<GeogPosition> remainingPoints = new Queue<GeogPosition>();
				remainingPoints.Enqueue(ptA);
				double distance = 0;
				distances.Add(ptA, distance);
				closedpoints.Add(ptA);

				GeogPosition endPoint = null;
				while (remainingPoints.Count > 0)
				{
					GeogPosition currentPoint = remainingPoints.Dequeue();
					distance = distances[currentPoint];

					HashSet<IRouteGraphLeg> currentLegs = this.Graph[currentPoint];
					int i = 0;
					foreach (IRouteGraphLeg gp in currentLegs)
					{
						GeogPosition gpp = (GeogPosition)gp;
						i++;
						if (!closedpoints.Contains(gpp))
						{
							double dist = currentPoint.RLDistTo(gpp);
							if (distances.ContainsKey(gpp))
							{
								if (distances[gpp] > distance + dist)
								{
									distances[gpp] = distance + dist; // new shortest
									remainingPoints.Enqueue(gpp);
									previous[gpp] = currentPoint;
								}
							}
							else
							{
								distances[gpp] = dist;
								remainingPoints.Enqueue(gpp);
								previous[gpp] = currentPoint;
							}

							if (gpp == ptB)
							{
								path.Add(gpp);
								double q = distances[gpp];
								endPoint = previous[gpp];
								break;
							}
						}
					}
					closedpoints.Add(currentPoint);
					bool contans = closedpoints.Contains(ptB);
					if (endPoint != null)
					{
						while (endPoint != null)
						{
							try
							{
								path.Add(endPoint);
								if (previous.ContainsKey(endPoint))
								{
									endPoint = previous[endPoint];
								}
								else
								{
									endPoint = null;
								}
							}
							catch (Exception ex)
							{
								ExceptionHandler h = new ExceptionHandler(ex);
							}
						}
						return path;
					}
				}
			}
			return path;
		}

		/// <summary>
		/// Returns the path with the fewest points and ignores the values; null for an empty
		/// dictionary.
		/// </summary>
		private List<GeogPosition> GetLowestDepthPath(Dictionary<List<GeogPosition>, double> paths)
		{
			return paths.Keys.OrderBy(p => p.Count).FirstOrDefault();
		}

		/// <summary>
		/// Returns the key with the smallest value, the first one on a tie, or null when the
		/// dictionary is empty.
		/// </summary>
		private List<GeogPosition> GetShortestPath(Dictionary<List<GeogPosition>, double> paths)
		{
			List<GeogPosition> closest = new List<GeogPosition>();
			closest = paths.Keys.FirstOrDefault();
			if (closest != null)
			{
				double dist = paths[closest];
				foreach (List<GeogPosition> gp in paths.Keys)
				{
					if (paths[gp] < dist)
					{
						dist = paths[gp];
						closest = gp;
					}
				}
			}
			return closest;
		}

		private Dictionary<GeogPosition, HashSet<GeogPosition>> GenerateTempGraph(GeogPosition geogPosition)
		{
			Dictionary<GeogPosition, HashSet<GeogPosition>> results = new Dictionary<GeogPosition, HashSet<GeogPosition>>();
			this.PopulateGraph(geogPosition, results, 0);
			return results;
		}
		/// <summary>
		/// Grows a grid of one-degree steps from geogPosition. Each position gets its north, east,
		/// south and west neighbours when the line to them misses land and they stay inside ±85
		/// latitude and ±179 longitude, then the search recurses into them. Positions already
		/// present are not expanded again, and recursion stops at 90 levels. Example: from 10N 20E
		/// the neighbours are 11N 20E, 10N 21E, 9N 20E and 10N 19E.
		/// </summary>
		private Dictionary<GeogPosition, HashSet<GeogPosition>> PopulateGraph(GeogPosition geogPosition, Dictionary<GeogPosition, HashSet<GeogPosition>> graph, int recursiondepth)
		{
			if (recursiondepth >= 90)
			{
				return graph;
			}
			if (!graph.ContainsKey(geogPosition))
			{
				MercatorProjection converter = new MercatorProjection();
				HashSet<GeogPosition> items = new HashSet<GeogPosition>();
				GeogPosition test = new GeogPosition(geogPosition.Latitude + 1, geogPosition.Longitude, true);
				if (!this.RouteHelper.TestLineIntersectsLand(converter.Project(geogPosition.Point), converter.Project(test.Point)))
				{
					if (test.Latitude < 85)
					{
						items.Add(test);
					}
				}
				test = new GeogPosition(geogPosition.Latitude, geogPosition.Longitude + 1, true);
				if (!this.RouteHelper.TestLineIntersectsLand(converter.Project(geogPosition.Point), converter.Project(test.Point)))
				{
					if (test.Longitude < 179)
					{
						items.Add(test);
					}
				}
				test = new GeogPosition(geogPosition.Latitude - 1, geogPosition.Longitude, true);
				if (!this.RouteHelper.TestLineIntersectsLand(converter.Project(geogPosition.Point), converter.Project(test.Point)))
				{
					if (test.Latitude > -85)
					{
						items.Add(test);
					}
				}
				test = new GeogPosition(geogPosition.Latitude, geogPosition.Longitude - 1, true);
				if (!this.RouteHelper.TestLineIntersectsLand(converter.Project(geogPosition.Point), converter.Project(test.Point)))
				{
					if (test.Longitude > -179)
					{
						items.Add(test);
					}
				}
				graph[geogPosition] = items;
				recursiondepth++;
				foreach (GeogPosition pos in items)
				{
					graph = this.PopulateGraph(pos, graph, recursiondepth);
				}
				return graph;
			}
			return graph;
		}

		public string WorkingFolder { get { return workingFolder; } }

		private ConcurrentDictionary<GeogPosition, HashSet<IRouteGraphLeg>> graph = new ConcurrentDictionary<GeogPosition, HashSet<IRouteGraphLeg>>();
		private HashSet<GeogPosition> allVertex;

		int processedRouteCount;
		long processedRoutePointCount;
		long linkCount;

		const string csFilename = "routing.dat";
		const string csEncryptedFilename = "routingEncrypted.dat";
		/// <summary>
		/// Compared with the second constructor's argument to set SecurityByPass.
		/// </summary>
		const int ciSecurityNumber = 1989;
		private string workingFolder;

		private string fileType = "Drasavo Routing Graph";
		private string fileInfo = "";
		/// <summary>
		/// Written as the file header; only a value of 3 makes MinDepth part of each stored leg.
		/// </summary>
		private int version = 2;


		/// <summary>
		/// Replaces any option with the same identifier and rewrites the whole graph file.
		/// </summary>
		public void AddRoutingOption(RoutingOption option)
		{
			this.TheRouteingOptions.OptionsDicionary[option.Identifier] = option;
			this.SaveToDisk();
		}

		public void ClearOptions()
		{
			this.TheRouteingOptions.OptionsDicionary.Clear();
			this.SaveToDisk();
		}
		#region TheRouteingOptions

		/// <summary>
		/// Named routing options, each a set of points plus an IsClosed flag, stored after the
		/// graph in the data file.
		/// </summary>
		internal class RouteingOptions
		{
			public RouteingOptions()
			{
			}

			public Dictionary<String, RoutingOption> OptionsDicionary
			{
				get { return optionsDicionary; }
			}

			/// <summary>
			/// Layout: the option count, then for each option its identifier as a length-prefixed
			/// string, its point count, latitude and longitude doubles, and IsClosed as a bool.
			/// ReadFromDisk expects exactly this order.
			/// </summary>
			public void WriteToDisk(BinaryWriter writer)
			{
				writer.Write(this.OptionsDicionary.Count());
				foreach (string item in this.OptionsDicionary.Keys)
				{
					RoutingOption topic = this.OptionsDicionary[item];

					writer.Write(topic.Identifier);
					writer.Write(topic.Points.Count());

					foreach (GeogPosition gp in topic.Points)
					{
						writer.Write(gp.Latitude);
						writer.Write(gp.Longitude);
					}
					writer.Write(topic.IsClosed);

				}
			}

			/// <summary>
			/// The loops compare against dictionary and HashSet counts, so they rely on the
			/// dictionary starting empty and on stored identifiers and points being distinct. A
			/// read error is logged, and the options read so far are kept.
			/// </summary>
			public void ReadFromDisk(BinaryReader reader)
			{
				try
				{
					int optioncount = reader.ReadInt32();
					while (this.OptionsDicionary.Count() < optioncount)
					{
						string identifier = reader.ReadString();
						HashSet<GeogPosition> points = new HashSet<GeogPosition>();
						int pointCount = reader.ReadInt32();
						while (points.Count() < pointCount)
						{
							double lat = reader.ReadDouble();
							double lon = reader.ReadDouble();
							GeogPosition gp = new GeogPosition(lat, lon, true);
							points.Add(gp);
						}
						bool isClosed = reader.ReadBoolean();
						RoutingOption topic = new RoutingOption();
						topic.Identifier = identifier;
						topic.Points = points;
						topic.IsClosed = isClosed;
						this.OptionsDicionary[identifier] = topic;

					}
				}
				catch (Exception ex)
				{ ExceptionHandler h = new ExceptionHandler(ex); }
			}

			private Dictionary<string, RoutingOption> optionsDicionary = new Dictionary<string, RoutingOption>();
		}
		#endregion

	}

}
