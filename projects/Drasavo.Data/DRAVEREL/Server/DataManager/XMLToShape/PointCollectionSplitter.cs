/*
 * The normalisation / de-normalisation steps are achieved by adding/subtracting 180 degrees to all known x values.
 * For the special NP277 scenario (IsSpecialforNP77) every change of quadrant starts a new list of points,
 * otherwise the points are collected in one list per quadrant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.IO.Spatial;

namespace DRAVEREL.Server.DataManager.XMLToShape
{
    /// <summary>
    /// Splits a closed path of longitude/latitude points into one piece per region of the globe,
    /// for building separate shapes. The constructor shifts every longitude by 180 into a 0 to 360
    /// range, where longitudes 90, 180 and 270 and the equator cut the globe into eight numbered
    /// regions: 0 to 3 north from low to high longitude, and 4 to 7 south from high to low.
    /// GetSplitResults feeds each point to ProcessPoint, which finds the point's region and, on a
    /// change of region, computes where the segment from previousPoint crosses each boundary and
    /// adds those crossings to the lists of the regions it leaves, passes through and enters. Lists
    /// come from GetQuadarantPointsList, either one per region or a new list per region change when
    /// IsSpecialforNP77 is set. Each list then goes through Splice, which adds equator points and
    /// closes it into a ring, and is shifted back by 180.
    /// </summary>
    public class PointCollectionSplitter
    {
        /// <summary>
        /// Filled once by the constructor; GetSplitResults reads it in input order.
        /// </summary>
        private GPoint[] normalisedPointCollection;
        /// <summary>
        /// False only while the first point of a ring is handled, so that point can't be taken as
        /// the ring's return to startPoint.
        /// </summary>
        private bool processedPoints; // to start the loop from the end - this can be used to test that the full loop is done for the start and end positions
        /// <summary>
        /// List of the region where the current ring began; GetQuadarantPointsList returns it
        /// whenever that region's index is asked for.
        /// </summary>
        private List<GPoint> startingQuandantPointsList;
        /// <summary>
        /// List that ProcessPoint adds points to; it still refers to the previous region's list
        /// until the exit crossing has been added.
        /// </summary>
        private List<GPoint> currentQuandantPointsList;
        /// <summary>
        /// Scratch reference to a skipped region's list while its crossing points are added.
        /// </summary>
        private List<GPoint> passThroughQuandantPointsList;
        // for the normal scenario the point lists are kept per quadrant, keyed by the quadrant index
        private Dictionary<int, List<GPoint>> quarantDictionary; 

        // for the special NP277 scenario each quadrant change gets its own list
        private List<List<GPoint>> quadrantList;

        /// <summary>
        /// Region index from GetQuadrant, 0 to 7 for points in the 0 to 360 range.
        /// </summary>
        private int currentQuadrantIndex;
        /// <summary>
        /// Compared with currentQuadrantIndex to detect that the path has crossed a boundary.
        /// </summary>
        private int previousQuadrantIndex ;
        /// <summary>
        /// Last point handled; GetGradient reads it, so it is updated only at the end of
        /// ProcessPoint.
        /// </summary>
        private GPoint previousPoint;
        /// <summary>
        /// First point of the current ring; a later point equal to it ends the ring.
        /// </summary>
        private GPoint startPoint;

        /// <summary>
        /// True before the first point and again after a ring has returned to its start, so the
        /// next point starts a new ring.
        /// </summary>
        private bool startFlag = true;
        /// <summary>
        /// -1 matches no region, so the first lookup in GetQuadarantPointsList never returns the
        /// still-empty starting list.
        /// </summary>
        private int startingQuadrantIndex = -1; // uninitialised

        private bool isSpecialforNP277;
        /// <summary>
        /// Read by GetQuadarantPointsList while points are processed and by GetSplitResults to
        /// choose the result collection, so it must be set before GetSplitResults is called.
        /// </summary>
        public bool IsSpecialforNP77
        {
            get { return isSpecialforNP277; }
            set { isSpecialforNP277 = value; }
        }

        /// <summary>
        /// The set of points to be split. 
        /// Note input currently is the GPoint type, where x represents longitude
        /// whilst y represents latitude (-90 to 90).
        /// 
        /// The conversion from between expected signed and unsigned degress is achieved by 'normalising' the longitude measure via simply adding
        /// the constant value of 180 degrees to all x input values and deducting 180 degrees to 'denormalise'.
        /// The normailise and denormalise process is trivial, and is used to achieve a 'localised' 0 to 360 degree range for the next step quadranth
        /// calculations, and conversion back to the known frame
        /// </summary>
        /// <param name="pointCollection"></param>
        public PointCollectionSplitter(IEnumerable<GPoint> pointCollection)
        {
            // The input is enumerated once; Normalise builds new points, so the stored array does
            // not share points with this sequence.
            GPoint[] pointCollectionArray = pointCollection.ToArray();
            // creates and easy to populate empty dictionary, that grows as new known keys are added
            quarantDictionary = new Dictionary<int, List<GPoint>>();
            quadrantList = new List<List<GPoint>>();
            // Same length and order as the input; for example an input x of -170 is stored as 10.
            normalisedPointCollection = new GPoint[pointCollectionArray.Length];
            for (int i = 0; i < pointCollectionArray.Length; i++)
            { 
                normalisedPointCollection[i] = Normalise(pointCollectionArray[i]);
            }
        }

        /// <summary>
        /// Runs every normalised point through ProcessPoint in input order, then turns each
        /// collected list into one result array through SplicePoints. All split state is in fields
        /// and is never reset, so a second call adds the same points again to the lists filled by
        /// the first call.
        /// </summary>
        public List<GPoint[]> GetSplitResults()
        {
            List<GPoint[]> results = new List<GPoint[]>();
            GPoint[] normalisedResult;
            foreach (GPoint curentGPoint in normalisedPointCollection)
            {
                ProcessPoint(curentGPoint); // this adds points to one of the quadrant split lists
            }
            // Here - the result of the split per quandrant is cleaned up
            if (IsSpecialforNP77)
            {
                // One result per list in creation order, including the new lists made for skipped
                // regions.
                foreach (List<GPoint> normalisedList in quadrantList)
                {
                    GPoint[] normalisedArray = normalisedList.ToArray();
                    normalisedResult = SplicePoints(normalisedArray);
                    results.Add(normalisedResult);
                }
            }
            else // normal bulk conversion is a dictionary of lists - the 'content' of the dictionary is the same type as the quandranth lists for the NP277 special case
            {
                // One result per region index in the dictionary; every later ring that enters a
                // region adds to the same list.
                foreach (List<GPoint> normalisedList in quarantDictionary.Values)
                {
                    GPoint[] normalisedArray = normalisedList.ToArray();
                    normalisedResult = SplicePoints(normalisedArray);
                    results.Add(normalisedResult);
                }
            }

            return results;
        }

        /// <summary>
        /// Splices in the shifted 0 to 360 frame, because Splice compares x against 90, 180 and 270
        /// there, and only then subtracts 180 from each point; for example a spliced (270, 0) comes
        /// back as (90, 0).
        /// </summary>
        private GPoint[] SplicePoints(GPoint[] pointCollectionArray)
        {
            GPoint[] nomalisedProcessedResult;
            GPoint[] deNormalisedGPoints = Splice(pointCollectionArray).ToArray();
            nomalisedProcessedResult = new GPoint[deNormalisedGPoints.Length];
            for (int i = 0; i < deNormalisedGPoints.Length; i++)
            {
                nomalisedProcessedResult[i] = DeNormalise(deNormalisedGPoints[i]);
            }
            return nomalisedProcessedResult;
        }


        /// <summary>
        /// Where a point of the path lies on latitude 0, an extra point on latitude 0 is added so that the
        /// split path runs along the equator; a point on latitude 0 following a quadrant boundary point gets the
        /// boundary's longitude. Finally the path is closed by repeating its first point.
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private GPoint[] Splice(GPoint[] points)
        {
            GPoint currentGPoint, denormalisedGPoint=default(GPoint);
            List<GPoint> newList = new List<GPoint>();
            bool extraGPointRequiredAtStart=false;
            bool extraGPointRequiredAtEnd = false;
            // Worked example: (100,5), (120,0), (150,5) gives (100,5), (120,0), (150,0), (150,5)
            // and then the closing (100,5).
            for (int i = 0; i < points.Length; i++)
            {
                currentGPoint = points[i];
                // Set by the previous iteration because that point lay on the equator: an equator
                // point under this point's longitude goes in before it.
                if(extraGPointRequiredAtEnd)
                {
                    denormalisedGPoint = new GPoint(currentGPoint.x, 0);
                    newList.Add(denormalisedGPoint);
                    extraGPointRequiredAtEnd = false;
                }
                // newList grows faster than i once points are inserted, so the previous point is
                // read from points.
                if (i > 0 && IsBoundryPoint(points[i - 1]) && IsSplicable(currentGPoint))
                {
                    // The previous point is a boundary crossing, so its equator point is taken at
                    // the boundary's longitude; for example (90,15) followed by (60,0) inserts
                    // (90,0) before (60,0).
                    denormalisedGPoint = new GPoint(points[i - 1].x, 0);
                    newList.Add(denormalisedGPoint);
                    extraGPointRequiredAtEnd = false;
                }
                else if (IsSplicable(currentGPoint))
                {
                    // A first point on the equator has no earlier point, so it is handled after
                    // the loop from the last point's longitude.
                    if (i == 0) extraGPointRequiredAtStart = true;
                    else extraGPointRequiredAtEnd = true;
                }
                newList.Add(currentGPoint); // always add; add it before any splices are added
            }

            // The last point lay on the equator and no later point took the extra point, so it
            // goes under the first point's longitude; for example a last point (150,0) and a first
            // point (100,5) append (100,0).
            if (extraGPointRequiredAtEnd)
            {
                denormalisedGPoint = new GPoint(newList.First().x, 0);
                newList.Add(denormalisedGPoint);
            }

            // Uses the list's current last point, which may be the point just appended above.
            if(extraGPointRequiredAtStart)
            {
                denormalisedGPoint = new GPoint(newList.Last().x, 0);
                newList.Add(denormalisedGPoint);
            }

            // A two-point list becomes a four-point area by dropping both ends to the equator; for
            // example (100,5), (120,5) gains (120,0) and (100,0), and then the closing (100,5).
            if(newList.Count == 2)
            {
                var startX = new GPoint(newList.First().x, 0);
                denormalisedGPoint = new GPoint(newList.Last().x, 0);
                newList.Add(denormalisedGPoint);
                newList.Add(startX);
            }
            // Closes the ring without adding a second copy when the first and last points are
            // already equal.
            if(!newList.First().Equals(newList.Last()))
                newList.Add(newList.First());
            return newList.ToArray();
        }

        /// <summary>
        /// Exact comparison with 0; points made by IntersectionLatitude are built with y of exactly
        /// 0, so they always match.
        /// </summary>
        private bool IsSplicable(GPoint pt)
        {
            return pt.y == 0;
        }

        /// <summary>
        /// True only for a point on the equator at x of exactly 90, 180 or 270.
        /// </summary>
        private bool IsValidSplicePoint(GPoint pt)
        {
            bool valid = false;
            if (pt.y == 0)
            { // longitude test
                for (double i = 90; i < 360; i+=90)
                {
                    if (pt.x == i) // known boundry point
                    {
                        valid = true;
                        break;
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Matches x of exactly 90, 180 or 270, but not 0 or 360; crossing points from
        /// IntersectionLongitude are built with these exact x values, so they match.
        /// </summary>
        private bool IsBoundryPoint(GPoint pt)
        {
            bool valid = false;
            for (double i = 90; i < 360; i += 90)
            {
                if (pt.x == i) // known boundry point
                {
                    valid = true;
                    break;
                }
            }
            return valid;
        }

        /// <summary>
        /// Assigns one normalised point to the lists. When the region changes, the index pair
        /// chooses the boundaries crossed: lonPoint is where the segment leaves the previous
        /// region, latPoint where it enters the current one, and each region skipped in between
        /// gets its own two crossing points. lonPoint ends the old list, latPoint starts the new
        /// one, and then the point itself is added.
        /// </summary>
        private void ProcessPoint(GPoint currentPoint)
        {
            // An exception stops only this point's handling; GetSplitResults goes on with the next
            // point.
            try
            {
                // For example (100,10) is region 1 and (100,-10) is region 6.
                currentQuadrantIndex = GetQuadrant(currentPoint);

                // for NP277 - the boundry splits must go to the IsSpecialforNP77 lists for the surrounding quandrants and not intercepting quadrants
                if (startFlag)
                {
                    startPoint = currentPoint;
                    // Called before startingQuadrantIndex is updated, so the lookup compares
                    // against -1 or the previous ring's start and registers a list for this
                    // region; a ring that starts in the same region as the previous ring reuses
                    // that ring's starting list.
                    currentQuandantPointsList = GetQuadarantPointsList(currentQuadrantIndex);
                    startingQuandantPointsList = currentQuandantPointsList;
                    startingQuadrantIndex = currentQuadrantIndex;
                    startFlag = false;
                    processedPoints = false;
                }
                else
                {
                    // From here on the ring has at least one earlier point, so returning to
                    // startPoint can close it.
                    processedPoints = true;
                    // The pairs handled below are neighbours along a latitude band or the two
                    // regions facing each other across the equator, which may skip one or two
                    // regions in between.
                    if (currentQuadrantIndex != previousQuadrantIndex) // doesn't have to be +/-1 its always a neighbour
                    {
                        // latPoint is the entry into the current region and lonPoint the exit from
                        // the previous one; for a single boundary both are the same point.
                        GPoint latPoint = default(GPoint);
                        GPoint lonPoint = default(GPoint);
                        switch (currentQuadrantIndex)
                        {
                            case 0:
                                switch (previousQuadrantIndex)
                                {
                                    case 1:
                                        // Example: previous (100,20), current (80,10): slope 0.5,
                                        // y = 0.5 × (90 − 80) + 10 = 15, so both crossings are
                                        // (90,15).
                                        latPoint = IntersectionLongitude(currentPoint, 90, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 2:
                                        // From region 2 to region 0 the segment also runs through
                                        // region 1, so it leaves 2 at longitude 180 and enters 0
                                        // at 90, and region 1 gets both points in the order
                                        // travelled, 180 first.
                                        latPoint = IntersectionLongitude(currentPoint, 90, GetGradient(currentPoint));
                                        lonPoint = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        passThroughQuandantPointsList = GetQuadarantPointsList(1);
                                        passThroughQuandantPointsList.Add(lonPoint);
                                        passThroughQuandantPointsList.Add(latPoint);
                                        break;
                                    case 3:
                                        latPoint = IntersectionLongitude(currentPoint, 90, GetGradient(currentPoint));
                                        lonPoint = IntersectionLongitude(currentPoint, 270, GetGradient(currentPoint));
                                        // From region 3 to region 0 the segment crosses 270, 180
                                        // and 90; regions 2 and 1 each get their part, sharing
                                        // latPoint2 at longitude 180.
                                        GPoint latPoint2 = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        passThroughQuandantPointsList = GetQuadarantPointsList(2);
                                        passThroughQuandantPointsList.Add(lonPoint);
                                        passThroughQuandantPointsList.Add(latPoint2);
                                        passThroughQuandantPointsList = GetQuadarantPointsList(1);
                                        passThroughQuandantPointsList.Add(latPoint2);
                                        passThroughQuandantPointsList.Add(latPoint);
                                        break;
                                    case 7:
                                        // Regions 0 and 7 cover the same longitudes on either side
                                        // of the equator, so only the equator is crossed; pairs 1
                                        // and 6, 2 and 5, and 3 and 4 work the same way.
                                        latPoint = IntersectionLatitude(currentPoint, 0, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                }
                                break;
                            case 1:
                                switch (previousQuadrantIndex)
                                {
                                    case 0:
                                        latPoint = IntersectionLongitude(currentPoint, 90, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 2:
                                        latPoint = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 3:
                                        latPoint = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        lonPoint = IntersectionLongitude(currentPoint, 270, GetGradient(currentPoint));
                                        passThroughQuandantPointsList = GetQuadarantPointsList(2);
                                        passThroughQuandantPointsList.Add(lonPoint);
                                        passThroughQuandantPointsList.Add(latPoint);
                                        break;
                                    case 6:
                                        latPoint = IntersectionLatitude(currentPoint, 0, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                }
                                break;
                            case 2:
                                switch (previousQuadrantIndex)
                                {
                                    case 0:
                                        latPoint = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        lonPoint = IntersectionLongitude(currentPoint, 90, GetGradient(currentPoint));
                                        passThroughQuandantPointsList = GetQuadarantPointsList(1);
                                        passThroughQuandantPointsList.Add(lonPoint);
                                        passThroughQuandantPointsList.Add(latPoint);
                                        break;
                                    case 1:
                                        latPoint = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 3:
                                        latPoint = IntersectionLongitude(currentPoint, 270, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 5:
                                        latPoint = IntersectionLatitude(currentPoint, 0, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                }
                                break;
                            case 3:
                                switch (previousQuadrantIndex)
                                {
                                    case 0:
                                        latPoint = IntersectionLongitude(currentPoint, 270, GetGradient(currentPoint));
                                        lonPoint = IntersectionLongitude(currentPoint, 90, GetGradient(currentPoint));
                                        GPoint latPoint2 = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        passThroughQuandantPointsList = GetQuadarantPointsList(1);
                                        passThroughQuandantPointsList.Add(lonPoint);
                                        passThroughQuandantPointsList.Add(latPoint2);
                                        passThroughQuandantPointsList = GetQuadarantPointsList(2);
                                        passThroughQuandantPointsList.Add(latPoint2);
                                        passThroughQuandantPointsList.Add(latPoint);
                                        break;
                                    case 1:
                                        latPoint = IntersectionLongitude(currentPoint, 270, GetGradient(currentPoint));
                                        lonPoint = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        passThroughQuandantPointsList = GetQuadarantPointsList(2);
                                        passThroughQuandantPointsList.Add(lonPoint);
                                        passThroughQuandantPointsList.Add(latPoint);
                                        break;
                                    case 2:
                                        latPoint = IntersectionLongitude(currentPoint, 270, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 4:
                                        latPoint = IntersectionLatitude(currentPoint, 0, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                }
                                break;
                            case 4:
                                switch (previousQuadrantIndex)
                                {
                                    case 3:
                                        latPoint = IntersectionLatitude(currentPoint, 0, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 5:
                                        latPoint = IntersectionLongitude(currentPoint, 270, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 6:
                                        latPoint = IntersectionLongitude(currentPoint, 270, GetGradient(currentPoint));
                                        lonPoint = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        passThroughQuandantPointsList = GetQuadarantPointsList(5);
                                        passThroughQuandantPointsList.Add(lonPoint);
                                        passThroughQuandantPointsList.Add(latPoint);
                                        break;
                                    case 7:
                                        latPoint = IntersectionLongitude(currentPoint, 270, GetGradient(currentPoint));
                                        lonPoint = IntersectionLongitude(currentPoint, 90, GetGradient(currentPoint));
                                        GPoint latPoint2 = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        passThroughQuandantPointsList = GetQuadarantPointsList(6);
                                        passThroughQuandantPointsList.Add(lonPoint);
                                        passThroughQuandantPointsList.Add(latPoint2);
                                        passThroughQuandantPointsList = GetQuadarantPointsList(5);
                                        passThroughQuandantPointsList.Add(latPoint2);
                                        passThroughQuandantPointsList.Add(latPoint);
                                        break;
                                }
                                break;
                            case 5:
                                switch (previousQuadrantIndex)
                                {
                                    case 2:
                                        latPoint = IntersectionLatitude(currentPoint, 0, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 4:
                                        latPoint = IntersectionLongitude(currentPoint, 270, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 6:
                                        latPoint = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 7:
                                        latPoint = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        lonPoint = IntersectionLongitude(currentPoint, 90, GetGradient(currentPoint));
                                        passThroughQuandantPointsList = GetQuadarantPointsList(6);
                                        passThroughQuandantPointsList.Add(lonPoint);
                                        passThroughQuandantPointsList.Add(latPoint);
                                        break;
                                }
                                break;
                            case 6:
                                switch (previousQuadrantIndex)
                                {
                                    case 1:
                                        latPoint = IntersectionLatitude(currentPoint, 0, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 4:
                                        latPoint = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        lonPoint = IntersectionLongitude(currentPoint, 270, GetGradient(currentPoint));
                                        passThroughQuandantPointsList = GetQuadarantPointsList(5);
                                        passThroughQuandantPointsList.Add(lonPoint);
                                        passThroughQuandantPointsList.Add(latPoint);
                                        break;
                                    case 5:
                                        latPoint = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 7:
                                        latPoint = IntersectionLongitude(currentPoint, 90, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                }
                                break;
                            case 7:
                                switch (previousQuadrantIndex)
                                {
                                    case 0:
                                        latPoint = IntersectionLatitude(currentPoint, 0, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                    case 4:
                                        latPoint = IntersectionLongitude(currentPoint, 90, GetGradient(currentPoint));
                                        lonPoint = IntersectionLongitude(currentPoint, 270, GetGradient(currentPoint));
                                        GPoint latPoint2 = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        passThroughQuandantPointsList = GetQuadarantPointsList(5);
                                        passThroughQuandantPointsList.Add(lonPoint);
                                        passThroughQuandantPointsList.Add(latPoint2);
                                        passThroughQuandantPointsList = GetQuadarantPointsList(6);
                                        passThroughQuandantPointsList.Add(latPoint2);
                                        passThroughQuandantPointsList.Add(latPoint);
                                        break;
                                    case 5:
                                        latPoint = IntersectionLongitude(currentPoint, 90, GetGradient(currentPoint));
                                        lonPoint = IntersectionLongitude(currentPoint, 180, GetGradient(currentPoint));
                                        passThroughQuandantPointsList = GetQuadarantPointsList(6);
                                        passThroughQuandantPointsList.Add(lonPoint);
                                        passThroughQuandantPointsList.Add(latPoint);
                                        break;
                                    case 6:
                                        latPoint = IntersectionLongitude(currentPoint, 90, GetGradient(currentPoint));
                                        lonPoint = latPoint;
                                        break;
                                }
                                break;
                        }
                        // When the computed exit equals previousPoint, that point is already last
                        // in the old list and is not added twice.
                        if (!lonPoint.Equals(previousPoint))
                        {
                            currentQuandantPointsList.Add(lonPoint);
                        }
                        // The switch happens only after lonPoint was added, so the exit goes to
                        // the old region's list and the entry to the new one.
                        currentQuandantPointsList = GetQuadarantPointsList(currentQuadrantIndex);
                        // When the current point itself lies on the boundary, it is added just
                        // below and the entry point is not repeated.
                        if (!currentPoint.Equals(latPoint))
                        {
                            currentQuandantPointsList.Add(latPoint);
                        }
                    }
                }
                // Every point handled without an exception ends up in exactly one list.
                currentQuandantPointsList.Add(currentPoint);
                // Returning to startPoint ends the ring; the next point then records a new start
                // point and starting list.
                if (processedPoints && currentPoint.Equals(startPoint))
                {
                    startFlag = true;
                }

                // Updated last, because the gradient calls above need the previous point.
                previousPoint = currentPoint;
                previousQuadrantIndex = currentQuadrantIndex;
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Returns the list that a region's points go to, and the starting region always gets
        /// startingQuandantPointsList. In special mode every other call creates and registers a new
        /// list, so each entry into a region, including a pass-through, becomes a separate piece.
        /// In normal mode the dictionary gives one list per index, created on first use.
        /// </summary>
        private List<GPoint> GetQuadarantPointsList(int quadrantIndex)
        {
            List<GPoint> quadrantPointsList;

            if (IsSpecialforNP77)
            {
                if (quadrantIndex == startingQuadrantIndex)
                {
                    quadrantPointsList = startingQuandantPointsList;
                }
                else
                {
                    // Registered at creation, so the results keep the order in which the path
                    // entered the regions.
                    quadrantPointsList = new List<GPoint>();
                    quadrantList.Add(quadrantPointsList);
                }
            }
            else
            {
                if (quadrantIndex == startingQuadrantIndex)
                {
                    quadrantPointsList = startingQuandantPointsList;
                }
                else if (quarantDictionary.ContainsKey(quadrantIndex))
                {
                    quadrantPointsList = quarantDictionary[quadrantIndex];
                }
                else
                {
                    quadrantPointsList = new List<GPoint>();
                    quarantDictionary.Add(quadrantIndex, quadrantPointsList);
                }
            }
            return quadrantPointsList;
        }

        /// <summary>
        /// All callers pass y = 0, where this reduces to x = pt.x − pt.y / m. Example: previous
        /// (40,10), pt (60,−10): m = −1, x = 60 − 10 = 50, giving (50,0). A segment crossing the
        /// equator cannot have equal y values, so m = 0 here comes only from a vertical segment,
        /// whose crossing shares pt.x.
        /// </summary>
        private GPoint IntersectionLatitude(GPoint pt, double y, double m)
        {
            double x;
            if (m != 0)            
            {
                x = y - (pt.y / m) + pt.x;
            }
            else 
            { 
                x = pt.x;   
            }
            return new GPoint(x, y);
        }

        /// <summary>
        /// Point where the line through pt with slope m meets the given x: y = m × (x − pt.x) +
        /// pt.y; for pt (80,10), slope 0.5 and x 90 this is (90,15).
        /// </summary>
        private GPoint IntersectionLongitude(GPoint pt, double x, double m)
        {
            double y = m * (x - pt.x) + pt.y;
            return new GPoint(x, y);
        }
        
        /// <summary>
        /// Slope from previousPoint to pt, so it must run before ProcessPoint updates
        /// previousPoint; a vertical segment returns 0 and avoids a division by zero.
        /// </summary>
        private double GetGradient(GPoint pt)
        {
            double m = 0.0;
            if (previousPoint.x != pt.x)
            {
                m = (pt.y - previousPoint.y) / (pt.x - previousPoint.x);
            }
            return m;
        }

        /// <summary>
        /// North of or on the equator, x up to 90 is region 0 and each further 90 adds one, so x =
        /// 90 is region 0 and x = 100 is region 1. South, x from 270 up is region 4 and each lower
        /// 90 adds one, so x = 90 is region 6 and x = 50 is region 7. A boundary longitude
        /// therefore falls to the lower-longitude region in the north and the higher-longitude one
        /// in the south.
        /// </summary>
        private int GetQuadrant(GPoint pt)
        {
            int quadrant;

            if (pt.y >= 0) // (100, 0)
            {
                quadrant = 0;
                for (double j = 90; j <= 360; j += 90)
                {
                    if (pt.x <= j)
                        break;
                    quadrant++;
                }
            }
            else // latPoint < 0 
            {   // (100, -10)
                quadrant = 4;
                for (double j = 270; j >= 0; j -= 90)
                {
                    if (pt.x >= j)
                        break;
                    quadrant++;
                }
            }

            return quadrant;
        }

        /// <summary>
        /// Maps longitudes −180 to 180 onto 0 to 360 and leaves latitude as it is; for example
        /// (−170, 5) becomes (10, 5).
        /// </summary>
        private GPoint Normalise(GPoint pt)
        {
            double newlatPoint, newlonPoint;
            newlonPoint = pt.x + 180;
            newlatPoint = pt.y;
            return new GPoint(newlonPoint, newlatPoint);
        }

        /// <summary>
        /// Exact inverse of Normalise, applied to the spliced output.
        /// </summary>
        private GPoint DeNormalise(GPoint pt)
        {
            double newlatPoint, newlonPoint;
            newlonPoint = pt.x - 180;
            newlatPoint = pt.y;
            return new GPoint(newlonPoint, newlatPoint);
        }
    }
    
}
