/*
 * Builds a list of chart publications from catalogue XML files in a Catalogues subfolder, loading
 * them on first access to Publications. Each reader also feeds its units of sale into
 * BELRITIAPriceList; the AVCS catalogue is read on a background task and contributes prices only.
 * FilteredPublications selects by type using the Show flags. IntersectsLine splits a route at the
 * date line and tests each leg against every publication's shapes, raising ProgressChanged as it
 * goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Drasavo.IO.SHP;
using Drasavo.Data.Query;
using Drasavo.IO.Spatial;
using Drasavo.Data.General;
using System.ComponentModel;
using System.Threading.Tasks;

namespace XMLtoSHP
{
    public class BELRITIAProductCatalogueManager
    {
        /// <summary>
        /// Set at the end of each constructor, so it refers to the most recently constructed
        /// instance.
        /// </summary>
        public static BELRITIAProductCatalogueManager TheBELRITIAProductCatalogueManager;
        string workingFolder;
        List<Publication> publications;

        const string csENP = "enp_catalogue.xml";
        const string csADLL = "lol_digital_catalogue.xml";    // HO LoL = Digital Catalogue
        const string csADRS = "alrsdigital_catalogue.xml";
        const string csADTT = "totaltide_catalogue.xml";
        const string csAVCS = "avcs_catalogue.xml";

        /// <summary>
        /// The price list must exist before Publications is read, because the getter adds to it;
        /// reading Publications.Count here forces the catalogues to load during construction.
        /// </summary>
        public BELRITIAProductCatalogueManager(string rootFolder)
        {
            WorkingFolder = Path.Combine(rootFolder, "Catalogues");

            ShowADRS = ShowADTT = ShowADLL = ShowENP = true;

            // The default predicate accepts every publication.
            SpatialPreFilter = so => { return true; };
            BELRITIAPriceList = new BELRITIAPriceList();
            var pubCount = Publications.Count();
            TheBELRITIAProductCatalogueManager = this;
        }

        public string WorkingFolder
        {
            get { return workingFolder; }
            set
            {
                // The folder is created if absent, so later File.Exists checks run against an
                // existing directory.
                if (!Directory.Exists(value))
                    Directory.CreateDirectory(value);
                workingFolder = value;
            }
        }

        public List<Publication> Publications
        {
            get
            {
                // Loaded once and cached; files changed later are not re-read, and an empty list
                // is cached when no catalogue file exists.
                if (publications == null)
                {
                    publications = new List<Publication>();
                    string filename;


                    filename = Path.Combine(WorkingFolder, csENP);
                    if (File.Exists(filename))
                    {
                        ENPXMLReader r = new ENPXMLReader(filename);
                        publications.AddRange(r.Publications);
                        r.ParseUnitOfSales();
                        BELRITIAPriceList.Add(r.UnitsOfSale);
                    }

                    filename = Path.Combine(WorkingFolder, csADLL);
                    if (File.Exists(filename))
                    {
                        ADLLXMLReader r = new ADLLXMLReader(filename);
                        publications.AddRange(r.Publications);
                        r.ParseUnitOfSales();
                        BELRITIAPriceList.Add(r.UnitsOfSale);
                    }

                    filename = Path.Combine(WorkingFolder, csADRS);
                    if (File.Exists(filename))
                    {
                        ADRSXMLReader r = new ADRSXMLReader(filename);
                        publications.AddRange(r.Publications);
                        r.ParseUnitOfSales();
                        BELRITIAPriceList.Add(r.UnitsOfSale);
                    }

                    filename = Path.Combine(WorkingFolder, csADTT);
                    if (File.Exists(filename))
                    {
                        TotalTideXMLReader r = new TotalTideXMLReader(filename);
                        publications.AddRange(r.Publications);
                        r.ParseUnitOfSales();
                        BELRITIAPriceList.Add(r.UnitsOfSale);
                    }

                    // Runs on the thread pool, so Publications returns before AVCS prices are
                    // added; AVCS entries never join the publication list.
                    Task.Run(() =>
                   {
                       filename = Path.Combine(WorkingFolder, csAVCS);
                       if (File.Exists(filename))
                       {
                           AVCSXMLReader r = new AVCSXMLReader(filename);
                           r.ParseUnitOfSales();
                           BELRITIAPriceList.Add(r.UnitsOfSale);
                       }
                   });
                }

                return publications;
            }
        }

        /// <summary>
        /// Adds each publication with at least one intersecting shape once per call. An exception
        /// from one publication's test is handled and the loop moves on to the next.
        /// </summary>
        private List<Publication> FindPublicationByLine(GPoint lineStart, GPoint lineEnd)
        {
            List<Publication> ps = new List<Publication>();
            var gs = new GPoint[2]
    { lineStart, lineEnd};

            foreach (Publication p in Publications)
            {
                try
                {
                    if (p.Shapes.Any(s => HasIntersection(s, lineStart, lineEnd) == true))
                    {
                        ps.Add(p);
                    }
                }
                catch (Exception e)
                {
                    new ExceptionHandler(e);
                }
            }

            return ps;
        }

        /// <summary>
        /// True only when both the bounding-box test and the exact polygon test, with tolerance
        /// 1e-07, report a hit.
        /// </summary>
        private bool HasIntersection(Shape shape, GPoint A, GPoint B)
        {
            bool hasAABBIntersection = shape.Bounds.Intersects(A, B);
            PolygonTester pt = new PolygonTester(shape.AllParts(), shape.Bounds, true, 1e-07);
            bool hasExactIntersection = pt.LineIntersects(new GPoint[] { A, B });
            return hasAABBIntersection && hasExactIntersection;
        }

        private List<Publication> PublicationsIntersecting(IEnumerable<GPoint> points)
        {
            List<Publication> ps = new List<Publication>();
            // Fewer than two points give no segment, so the result is empty.
            if (points.Count() < 2)
                return ps;
            GPoint first = default(GPoint);
            GPoint firstOriginal = default(GPoint);
            int count = 0;
            int percentComplete = 0;
            int total = points.Count();
            // Pairs each point with the one before it and tests that segment, so n points give n−1
            // segments. A publication crossed by several legs is added once per leg.
            foreach (GPoint point in points)
            {
                firstOriginal = first;
                first = point;
                if (count > 0)
                {
                    List<Publication> pubs = FindPublicationByLine(first, firstOriginal);
                    ps.AddRange(pubs);
                }
                count++;
                // Integer division. With 4 points, progress reports 25, 50, 75 and 100.
                percentComplete = count * 100 / total;
                string userToken = string.Format("Finding ENC {0}% complete.", percentComplete);
                NotifyProgressChanged(this, new ProgressChangedEventArgs(percentComplete, userToken)); ;
            }
            return ps;
        }

        public event ProgressChangedEventHandler ProgressChanged;
        /// <summary>
        /// Any exception from a handler is caught and discarded, so a failing subscriber does not
        /// stop the search.
        /// </summary>
        public void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (ProgressChanged != null)
                    ProgressChanged(sender, e);
            }
            catch
            {
            }
        }

        public BELRITIAPriceList BELRITIAPriceList { get; private set; }

        Predicate<Publication> SpatialPreFilter { get; set; }

        /// <summary>
        /// A new list on each read, grouped in the order ENP, ADLL, ADRS, ADTT. TypeString must
        /// match exactly, so publications of any other type never appear.
        /// </summary>
        public List<Publication> FilteredPublications
        {
            get
            {
                List<Publication> publications = new List<Publication>();

                if (ShowENP)
                {
                    publications.AddRange(Publications.Where(p => p.TypeString == "ENP"));
                }

                if (ShowADLL)
                {
                    publications.AddRange(Publications.Where(p => p.TypeString == "ADLL"));
                }

                if (ShowADRS)
                {
                    publications.AddRange(Publications.Where(p => p.TypeString == "ADRS"));
                }

                if (ShowADTT)
                {
                    publications.AddRange(Publications.Where(p => p.TypeString == "ADTT"));
                }

                return publications;
            }
        }

        /// <summary>
        /// All four flags start true from the constructor.
        /// </summary>
        public bool ShowENP
        {
            get;
            set;
        }
        public bool ShowADLL
        {
            get;
            set;
        }
        public bool ShowADRS
        {
            get;
            set;
        }
        public bool ShowADTT
        {
            get;
            set;
        }

        #region Line Query

        /// <summary>
        /// The points are copied into a list first. When the route crosses the date line, each
        /// split piece is queried separately and the results are concatenated, so duplicates are
        /// possible and progress restarts at 0 for each piece.
        /// </summary>
        public List<Publication> IntersectsLine(IEnumerable<GPoint> points)
        {
            List<Publication> ps = new List<Publication>();
            List<GPoint> points2 = new List<GPoint>();
            points2.AddRange(points);

            if (PointsCollectionSplitter.CrossesDateLine(points2))
            {
                List<List<GPoint>> pls = PointsCollectionSplitter.DateLineSplit(points2);
                foreach (List<GPoint> pl in pls)
                {
                    List<Publication> pubs = PublicationsIntersecting(pl);
                    ps.AddRange(pubs);
                }
            }
            else
            {
                List<Publication> pubs = PublicationsIntersecting(points2);
                ps.AddRange(pubs);
            }
            return ps;
        }

        #endregion
    }
}
