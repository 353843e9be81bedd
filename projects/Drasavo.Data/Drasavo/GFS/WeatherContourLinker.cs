/*
 * Joins contour pieces of one level into longer polylines by matching endpoints exactly. Each
 * linking method builds a result list in one pass: a piece extends an existing entry when an
 * endpoint matches, or is otherwise added as a new entry. The method then recurses on its own
 * output until a pass makes no join. Entries are extended in place, so the caller's WeatherContour
 * objects are modified. LinkOld and Link try one endpoint pairing per pass, while LinkNew tries
 * all four.
 */
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.Navigation;
using Drasavo.Data.Utils;
using Drasavo.Data;

namespace Drasavo.GFS
{
    public class WeatherContourLinker
    {
        /// <summary>
        /// Tries only the pairing chosen by direction (0 first-first, 1 first-last, 2 last-first, 3
        /// last-last). It repeats a direction while it still joins pieces and moves to the next
        /// once it makes none, returning after a pass at direction 4 with no joins. All of a
        /// piece's positions are copied, so the shared endpoint appears twice, and one piece can be
        /// copied onto several entries.
        /// </summary>
        public List<WeatherContour> LinkOld(IEnumerable<WeatherContour> toLink, int direction = 0) {
            // Runs again on every recursive call, this time on the joined results.
            var noDuplicates = RemoveDuplicates(toLink);
            var links = new List<WeatherContour>();
            var linkCount = 0;
            foreach(var tl in noDuplicates) {
                var linked = false;
                switch (direction) {
                    case 0: {
                        foreach (var l in links) {
                            if (Equals(l.First, tl.First)) {
                                for (int i = 0; i < tl.Positions.Count; i++) {
                                    // Inserting at index 0 one position at a time reverses the
                                    // piece: entry B-A and piece B-C give C-B-B-A.
                                    l.Positions.Insert(0, tl.Positions[i]);
                                }
                                linked = true;
                                linkCount++;
                            }
                        }
                        break;
                    }
                    case 1: {
                        foreach (var l in links) {
                            if (Equals(l.First, tl.Last)) {
                                for (int i = tl.Positions.Count-1; i >=0; i--) {
                                    l.Positions.Insert(0, tl.Positions[i]);
                                }
                                linked = true;
                                linkCount++;
                            }
                        }
                        break;
                    }
                    case 2: {
                        foreach (var l in links) {
                            if (Equals(l.Last, tl.First)) {
                                for (int i = 0; i < tl.Positions.Count; i++) {
                                    l.Positions.Add(tl.Positions[i]);
                                }
                                linked = true;
                                linkCount++;
                            }
                        }
                        break;
                    }
                    case 3: {
                        foreach (var l in links) {
                            if (Equals(l.Last, tl.Last)) {
                                for (int i = tl.Positions.Count - 1; i >=0; i--) {
                                    l.Positions.Add(tl.Positions[i]);
                                }
                                linked = true;
                                linkCount++;
                            }
                        }
                        break;
                    }
                }
                
                if (!linked) { links.Add(tl); }
                
            }
            if (linkCount == 0 && direction > 3) {
                return links;
            } else if(linkCount == 0) {
                direction++;
                return LinkOld(links, direction);
            } else {
                return LinkOld(links, direction);
            }
        }

        /// <summary>
        /// Uses the same direction-by-direction scheme as LinkOld without duplicate removal. Unlike
        /// LinkOld, a piece whose ends coincide is never joined, each piece joins only the first
        /// matching entry, and the shared endpoint is skipped when copying.
        /// </summary>
        public List<WeatherContour> Link(IEnumerable<WeatherContour> toLink, int direction = 0) {
            var links = new List<WeatherContour>();
            var linkCount = 0;
            var linkFail = 0;
            foreach(var tl in toLink) {
                var linked = false;
                if (!Equals(tl.Last, tl.First)) {
                    var li =0;
                    foreach (var l in links) {
                        li++;
                        switch (direction) {
                            case 0: {
                                if (Equals(l.First, tl.First)) {
                                    for (int i = 1; i < tl.Positions.Count; i++) {
                                        l.Positions.Insert(0, tl.Positions[i]);
                                    }
                                    linked = true;
                                    linkCount++;
                                }
                                break;
                            }
                            case 1: {
                                if (Equals(l.First, tl.Last)) {
                                    // Starting at Count - 2 skips the shared point: entry C-D and
                                    // piece A-B-C give A-B-C-D.
                                    for (int i = tl.Positions.Count-2; i >=0; i--) {
                                        l.Positions.Insert(0, tl.Positions[i]);
                                    }
                                    linked = true;
                                    linkCount++;
                                }
                                break;
                            }
                            case 2: {
                                if (Equals(l.Last, tl.First)) {
                                    for (int i = 1; i < tl.Positions.Count; i++) {
                                        l.Positions.Add(tl.Positions[i]);
                                    }
                                    linked = true;
                                    linkCount++;
                                }
                                break;
                            }
                            case 3: {
                                if (Equals(l.Last, tl.Last)) {
                                    for (int i = tl.Positions.Count - 2; i >=0; i--) {
                                        l.Positions.Add(tl.Positions[i]);
                                    }
                                    linked = true;
                                    linkCount++;
                                }
                                break;
                            }
                        }
                        if (linked) { 
                            break;

                        }
                    }
                }
                
                if (!linked) { links.Add(tl); linkFail ++;}
            }
            if (linkCount == 0 && direction > 3) {
                return links;
            } else if(linkCount == 0) {
                direction++;
                return Link(links, direction);
            } else {
                return Link(links, direction);
            }
        }




        /// <summary>
        /// Checks all four endpoint pairings of each piece against each open entry, joins at the
        /// first match, and recurses until a pass makes no join. Each join removes one piece from
        /// the list, so there are at most as many passes as pieces.
        /// </summary>
        public List<WeatherContour> LinkNew(IEnumerable<WeatherContour> toLink) {
            var links = new List<WeatherContour>();
            var linkCount = 0;
            var lc =0;
            foreach(var tl in toLink) {
                lc++;
                var linked = false;
                for(int l=0; l < links.Count; l++){
                    var link = links[l];
                    // Closed pieces or entries, whose first and last points are equal, are never
                    // joined.
                    if (!Equals(tl.First, tl.Last) && !Equals(link.First, link.Last)) {
                        if (Equals(link.First, tl.First)) {
                            for (int i = 1; i < tl.Positions.Count; i++) {
                                link.Positions.Insert(0, tl.Positions[i]);
                            }
                            linked = true;
                            linkCount++;
                        } else if (Equals(link.First, tl.Last)) {
                            for (int i = tl.Positions.Count-2; i >=0; i--) {
                                link.Positions.Insert(0, tl.Positions[i]);
                            }
                            linked = true;
                            linkCount++;
                        }  else if (Equals(link.Last, tl.First)) {
                            for (int i = 1; i < tl.Positions.Count; i++) {
                                link.Positions.Add(tl.Positions[i]);
                            }
                            linked = true;
                            linkCount++;
                        }  else if (Equals(link.Last, tl.Last)) {
                            for (int i = tl.Positions.Count - 2; i >=0; i--) {
                                link.Positions.Add(tl.Positions[i]);
                            }
                            linked = true;
                            linkCount++;
                        }
                    }
                    if (linked) { break; }
                }
                if (!linked) { links.Add(tl); }
            }
            // A pass with no joins ends the recursion, and an empty input returns an empty list.
            if (linkCount == 0) {
                return links;
            } else {
                return LinkNew(links);
            }
        }




       

        /// <summary>
        /// Pieces with more than two positions are replaced by their CloneNoDuplicates result,
        /// while shorter ones are passed through as the same objects.
        /// </summary>
        public List<WeatherContour> RemoveDuplicates(IEnumerable<WeatherContour> toLink) {
            var contours = new List<WeatherContour>();
            foreach(var tl in toLink) {
                if (tl.Positions.Count > 2) {
                    //Add non duplicate weathercotours to contours
                    contours.Add(tl.CloneNoDuplicates());
                } else {
                    contours.Add(tl);
                }
            }
            return contours;
        }

        /// <summary>
        /// Compares coordinates exactly with no tolerance, so matching depends on endpoints having
        /// identical rounded values.
        /// </summary>
        public bool Equals(GeogPosition p1, GeogPosition p2) {
            return p1.Latitude == p2.Latitude && p1.Longitude == p2.Longitude;
        }
    }
}
