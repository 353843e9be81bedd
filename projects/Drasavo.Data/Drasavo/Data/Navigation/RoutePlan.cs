/*
 * Writes a Route's points to an XML plan file and reads them back. The file is named PlanName plus
 * ".vrp" and sits in a RoutePlans folder under the given route folder. Save creates the folder if
 * needed, rebuilds the XmlDocument from scratch, writes one WayPoint element per point and clears
 * the route's Modified flag. Open sets PlanName, which changes FullName, and Load then replaces
 * Route with a new one filled from the file. The document and element fields are working state
 * rebuilt on every save or load.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System.Linq;
using System.Globalization;

namespace Drasavo.Data.Navigation
{
    public class RoutePlan
    {
        private XmlDocument xmlDoc;
        private XmlElement xmlElementRoutePlan;
        private XmlElement xmlElementWayPoints;

        private Route route;
        public Route Route
        {
            get
            {
                return route;
            }
            set
            {
                route = value;
            }
        }

        /// <summary>
        /// FullName joins WorkingDirectory with PlanName plus this extension. For example, plan
        /// "Leg1" with route folder R gives R/RoutePlans/Leg1.vrp.
        /// </summary>
        private string extension = ".vrp";
        public string workingDirectory = "";
        public string PlanName = "RoutePlan";
        
        public RoutePlan(string routeFolder)
        {
            Route = new Route();
            workingDirectory = Path.Combine(routeFolder, "RoutePlans");
        }
                
        public string WorkingDirectory
        {
            get
            {
                return workingDirectory;
            }
        }

        private void CreateWorkingDirectory()
        {
            // An empty directory skips creation, and the file name then stays relative.
            // CreateDirectory also creates any missing parent folders.
            if (string.IsNullOrEmpty(WorkingDirectory) == false && Directory.Exists(WorkingDirectory) == false)
            {
                Directory.CreateDirectory(WorkingDirectory);
            }
        }

        private string FileName
        {
            get
            {
                return string.Format("{0}{1}", PlanName, extension);
            }
        }

        public string FullName
        {
            get
            {
                return Path.Combine(WorkingDirectory, this.FileName);
            }
        }
        
        private void CreateDocument()
        {
            // Builds a fresh document with a RoutePlan root that carries the Name attribute and an
            // empty WayPoints child. The element fields then point into this new document.
            xmlDoc = new System.Xml.XmlDocument();
            xmlElementRoutePlan = xmlDoc.CreateElement("RoutePlan");

            //nastaveni jmena planu
            XmlAttribute xmlAttribute = xmlDoc.CreateAttribute("Name");
            xmlAttribute.Value = PlanName;
            xmlElementRoutePlan.Attributes.Append(xmlAttribute);

            xmlDoc.AppendChild(xmlElementRoutePlan);

            // slouzi pro ulozeni waypointu
            xmlElementWayPoints = xmlDoc.CreateElement("WayPoints");
            xmlElementRoutePlan.AppendChild(xmlElementWayPoints);
        }

        // plneni plánu s WayPointy
        private void AddWayPoints()
        {
            XmlElement xmlElement;
            XmlAttribute xmlAttribute;

            // Number counts from 0 in route order. Load never reads it back and relies on element
            // order instead.
            int numberOfPoint = 0;

            foreach (var point in Route.RoutePoints)
            {
                // nazev elementu plánu
                xmlElement = xmlDoc.CreateElement("WayPoint");
                
                //číslo bodu
                xmlAttribute = xmlDoc.CreateAttribute("Number");
                xmlAttribute.Value = Convert.ToString(numberOfPoint);
                xmlElement.Attributes.Append(xmlAttribute);

                //souřadnice X
                xmlAttribute = xmlDoc.CreateAttribute("Latitude");
                // Coordinates are written with the invariant culture so a decimal point is used
                // whatever the locale, which matches the invariant parsing in Load.
                xmlAttribute.Value = Convert.ToString(point.Latitude, CultureInfo.InvariantCulture);                                
                xmlElement.Attributes.Append(xmlAttribute);


                //souřadnice Y
                xmlAttribute = xmlDoc.CreateAttribute("Longitude");
                xmlAttribute.Value = Convert.ToString(point.Longitude, CultureInfo.InvariantCulture);                                
                xmlElement.Attributes.Append(xmlAttribute);

                //text bodu
                xmlAttribute = xmlDoc.CreateAttribute("Description");
                xmlAttribute.Value = point.Text;
                xmlElement.Attributes.Append(xmlAttribute);

                numberOfPoint++;

                xmlElementWayPoints.AppendChild(xmlElement);
            }
        }

        //ulozi RoutePlan na disk
        public void Save()
        {
            CreateWorkingDirectory();            
            CreateDocument();
            AddWayPoints();            
            xmlDoc.Save(this.FullName);
            // Cleared only after xmlDoc.Save returns, so a write that throws leaves the route
            // marked as modified.
            route.Modified = false;
        }

        public void Open(string planName)
        {
            // PlanName is set first because FullName is built from it.
            this.PlanName = planName;            
            this.Load(this.FullName);
        }

        private void Load(string fileName)
        {
            // A missing file is ignored, so the previous Route stays in place while PlanName keeps
            // the value Open just set.
            if (File.Exists(fileName))
            {
                // CreateDocument runs before xmlDoc.Load, which replaces the document's contents.
                // The element fields are then selected again from the loaded content.
                CreateDocument();
                xmlDoc.Load(fileName);

                //select first element
                this.xmlElementRoutePlan = (XmlElement)xmlDoc.SelectSingleNode("//RoutePlan");

                //set PlanName
                this.PlanName = this.xmlElementRoutePlan.Attributes["Name"].Value;

                //set xmlElementWayPoint
                xmlElementWayPoints = (XmlElement)xmlDoc.SelectSingleNode("//RoutePlan/WayPoints");

                //clear tracks
                Route = new Route();

                // Values are parsed as double with the invariant culture and narrowed to float, so
                // coordinates come back at float precision.
                float latitude, longitude;
                string description;

                //WayPoints elements
                foreach (XmlElement xmlElement in xmlElementWayPoints)
                {
                    //read values
                    latitude = (float)Convert.ToDouble(xmlElement.Attributes["Latitude"].Value,CultureInfo.InvariantCulture);
                    longitude = (float)Convert.ToDouble(xmlElement.Attributes["Longitude"].Value, CultureInfo.InvariantCulture);
                    description = xmlElement.Attributes["Description"].Value;

                    //add new point
                    Route.AddRoutePoint(latitude, longitude).Text = description;
                }
                // Cleared after filling, so a freshly opened plan counts as unchanged.
                this.Route.Modified = false;
                                
            }
        }
    }
}
