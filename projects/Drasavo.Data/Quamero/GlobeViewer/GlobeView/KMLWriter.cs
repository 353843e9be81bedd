/*
 * Builds a KML document in memory with LINQ to XML and saves it to disk. CreateDocument sets up
 * the kml root, its Document element and four dictionaries. The Add methods then collect styles
 * and named point collections, and the Write methods turn each dictionary into Style elements or
 * into a folder of placemarks. A placemark gets a styleUrl only when a style named after its key
 * plus "Style" was registered. WriteStyleMap, WriteFolder and WritePlacemark write straight into
 * Document and bypass the dictionaries.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using Drasavo.Data;
using PointCollection = Quamero.GlobeViewer.GlobeView.KMLPointCollection;


namespace Quamero.GlobeViewer.GlobeView
{
    public class KMLWriter
    {
        /// <summary>
        /// Every element made through CreateElement, including the kml root, is qualified with this
        /// namespace.
        /// </summary>
        public XNamespace OGisNameSpace=(XNamespace)"http://www.opengis.net/kml/2.2";


    public KMLWriter(string documentName)
  {
      DocumentName=documentName;
      // The document stays null until CreateDocument runs, so SaveDocument before then throws
      // NullReferenceException.
      xDoc=null;
  }

  public string DocumentName { get; private set; }
  public XDocument xDoc { get; private set; }
  public XElement KMLElement { get; private set; }
  public XElement DocumentElement { get; private set; }
  public XElement PlaceMarksFolderElement { get; private set; }
   public XElement PathsFolderElement { get; private set; }
  public XElement PolygonFolderElement { get; private set; }
  public Dictionary<string,PresenterStyle> PresentersDic { get; private set; }
  public Dictionary<string,PointCollection> ImagesDictionary { get; private set; }
  public Dictionary<string,PointCollection> PathsDictionary { get; private set; }
  public Dictionary<string,PointCollection> PolygonsDictionary { get; private set; }

  /// <summary>
  /// Calling this again replaces the root and all four dictionaries, which discards anything added
  /// earlier.
  /// </summary>
  public void CreateDocument()
  {
        DocumentElement=CreateElement("Document");
        CreateName(DocumentName, DocumentElement);

        KMLElement=new XElement(OGisNameSpace+"kml", DocumentElement);
        xDoc= new XDocument(
            new XDeclaration("1.0", "UTF-8", null),
            KMLElement);
        PresentersDic=new Dictionary<string, PresenterStyle>();
        ImagesDictionary=new Dictionary<string, PointCollection>();
        PathsDictionary=new Dictionary<string, PointCollection>();
        PolygonsDictionary=new Dictionary<string, PointCollection>();
    }

    public void AddImage(string name, PointCollection pts, PresenterStyle presenterStyle)
    {
        AddStyle(presenterStyle);
        // A null or empty collection is skipped, but its style is still registered. Adding the
        // same name again replaces the earlier points.
        if (pts?.Count >0)
        {
            ImagesDictionary[name]=pts;
        }
    }
    public void AddLines(string name, PointCollection pts, PresenterStyle presenterStyle)
    {
        AddStyle(presenterStyle);
        if(pts.Count >0)
        {
            PathsDictionary[name]=pts;
        }
    }
    public void AddPolygons(string name, PointCollection pts, PresenterStyle presenterStyle)
    {
        AddStyle(presenterStyle);
        if(pts.Count >0)
        {
            PolygonsDictionary[name]=pts;
        }
    }
    /// <summary>
    /// One Style element is emitted for each distinct style name, even when that style's item had
    /// no points and so gets no placemark.
    /// </summary>
    public void WriteStyle()
    {
        foreach (PresenterStyle presenterStyle in PresentersDic.Values)
        {
            CreateStyle(presenterStyle, DocumentElement);
        }
    }

    /// <summary>
    /// Each key/value pair becomes a Pair element. The value is written as given, without the '#'
    /// that CreateStyleUrl adds.
    /// </summary>
    public void WriteStyleMap(StyleMap styleMap)
    {
        XElement el= new XElement(OGisNameSpace+"StyleMap", new XAttribute("id", styleMap.Id));
        foreach(KeyValuePair<string, string> kp in styleMap.KeyValuePair)
        {
          XElement pairEl = CreateElement("Pair");
          XElement ele = CreateElement("Key");
          ele.Value=kp.Key;
          pairEl.Add(ele);

          ele= CreateElement("styleUrl");
          ele.Value=kp.Value;
          pairEl.Add(ele);
          el.Add(pairEl);
        }
        DocumentElement.Add(el);
    }

    /// <summary>
    /// This folder is public so callers can pass it to WritePlacemark. It is added to Document in
    /// call order, after anything already written.
    /// </summary>
    public XElement WriteFolder(string folderName)
    {
        XElement el=CreateElement("Folder");
        XElement ele=CreateElement("name");
        ele.Value=folderName;
        el.Add(ele);
        DocumentElement.Add(el);
        return el;
    }

     /// <summary>
     /// Unlike CreatePlaceMark, this also sets an id attribute, a description and a '#'-prefixed
     /// styleUrl. The coordinate text is built longitude first: lat "51.5" and lng "-0.1" give
     /// "-0.1,51.5,0".
     /// </summary>
     public void WritePlacemark(XElement folder, string name, string description, string styleUrl, string lat, string lng)
     {
         XElement el=CreateElement("Placemark");
         el.SetAttributeValue("id", name);

         //name
          XElement ele=CreateElement("name");
          ele.Value=name;
          el.Add(ele);

          //description.
          ele=CreateElement("description");
          ele.Value=description;
          el.Add(ele);

          //styleUrl
          ele=CreateElement("styleUrl");
          ele.Value=$"#{styleUrl}";
          el.Add(ele);

          XElement point=CreateElement("Point");
          XElement coords=CreateElement("coordinates");
          coords.Value= $"{lng},{lat},0";
          point.Add(coords);
          el.Add(point);

          folder.Add(el);
     }

     public void WriteImages()
     {
        // The Placemarks folder is created only when at least one image has points.
        if(ImagesDictionary.Count() >0)
        {
         PlaceMarksFolderElement=CreateFolder("Placemarks", DocumentElement);
         foreach(string key in ImagesDictionary.Keys)
         {
           XElement pm=CreatePlaceMark(key, PlaceMarksFolderElement);
           string styleName=$"{key}Style";
           // The lookup uses the same suffix rule as the caller. Key image_0_Harbor finds
           // image_0_HarborStyle, and its placemark then points at "#image_0_HarborStyle".
           if(PresentersDic.ContainsKey(styleName))
           {
              CreateStyleUrl(styleName, pm);
    
           }
           // Images come in with one point, so each one becomes a single KML Point.
           CreatePoint(pm, ImagesDictionary[key]);
         }
        }
     }

     public void WritePaths()
     {
         if(PathsDictionary.Count() >0)
         {
           PathsFolderElement=CreateFolder("Paths", DocumentElement);
            foreach(string key in PathsDictionary.Keys)
            {
              XElement pm=CreatePlaceMark(key, PathsFolderElement);
              string styleName=$"{key}Style";
              if(PresentersDic.ContainsKey(styleName))
              {
                  CreateStyleUrl(styleName, pm);
              }
               // The path's whole collection goes into one LineString.
               CreateLineString(pm, PathsDictionary[key]);
            }
         }
     }
     public void WritePolygons()
     {
         if(PolygonsDictionary.Count() >0)
         {
           PolygonFolderElement=CreateFolder("Polygon", DocumentElement);
            foreach(string key in PolygonsDictionary.Keys)
            {
              XElement pm=CreatePlaceMark(key, PolygonFolderElement);
              string styleName=$"{key}Style";
              if(PresentersDic.ContainsKey(styleName))
              {
                  CreateStyleUrl(styleName, pm);
              }
               // The points become Polygon, then outerBoundaryIs, then LinearRing, then
               // coordinates. No inner boundaries are written.
               CreatePolygon(pm, PolygonsDictionary[key]);
            }
         }
     }

    public void SaveDocument(string fileName="")
    {
        try
        {
            // An empty or null name falls back to the document name given to the constructor.
            if(string.IsNullOrEmpty(fileName))
            {
                fileName=DocumentName;
            }
            // Any exception from Save is passed on to the caller, so a file that was not written
            // is reported.
            xDoc.Save(fileName);
        }
        catch
        {
            throw;
        }
    }

  
    /// <summary>
    /// The first style registered under a name wins, and later styles with that name are ignored.
    /// Point collections work the other way: the last one wins. A null Name makes the dictionary
    /// throw ArgumentNullException.
    /// </summary>
    private void AddStyle(PresenterStyle presenterStyle)
    {
      if(!PresentersDic.ContainsKey(presenterStyle.Name))
      {
          PresentersDic[presenterStyle.Name]=presenterStyle;
      }
    }

    /// <summary>
    /// This overload attaches the style to Document.
    /// </summary>
    private XElement CreateStyle(PresenterStyle presenterStyle)
    {
        return CreateStyle(presenterStyle, DocumentElement);
    }
    private XElement CreateStyle(PresenterStyle presenterStyle, XElement parentElement)
    {
        // The id equals the style name, which is the target of the "#name" styleUrl references.
        XElement styleElement = new XElement(OGisNameSpace+"Style", new XAttribute("id", presenterStyle.Name));
        parentElement.Add(styleElement);
        if (!string.IsNullOrEmpty(presenterStyle.Icon))
        {
            CreateIconStyle(presenterStyle, styleElement);
        }
        // Each sub-style checks its own colour and is left out when that colour is null or empty,
        // so a style with nothing set is an empty Style element.
        CreateLineStyle(presenterStyle, styleElement);
        CreatePolyStyle(presenterStyle, styleElement);
        return styleElement;
    }
    private void CreateIconStyle(PresenterStyle presenterStyle, XElement parentElement)
    {
        if(!string.IsNullOrEmpty(presenterStyle.Icon))
        {
            XElement iconStyle= CreateElement("IconStyle");
            CreateIcon(presenterStyle, iconStyle);
            parentElement.Add(iconStyle);
        }
    }
    
    private void CreateIcon(PresenterStyle presenterStyle, XElement parentElement)
    {
        if(!string.IsNullOrEmpty(presenterStyle.Icon))
        {
            XElement icon= CreateElement("Icon");
            CreateHref(icon, presenterStyle.Icon);
             parentElement.Add(icon);
        }
    }
    private void CreateHref(XElement parentElement, string href)
    {
        XElement el=CreateElement("href");
        el.SetValue(href);
        parentElement.Add(el);
    }
     private void CreateLineStyle(PresenterStyle presenterStyle, XElement parentElement)
     {
        if(!string.IsNullOrEmpty (presenterStyle.LineColor))
        {
            XElement ls=CreateElement("LineStyle");
            CreateColor(ls,presenterStyle.LineColor);
            // The width is written only as part of a LineStyle, so it has no effect without a line
            // colour.
            CreateWidth(ls,presenterStyle.LineWidth);
            parentElement.Add(ls);
        }                       
     }
     
    private void CreatePolyStyle(PresenterStyle presenterStyle, XElement parentElement)
     {
        if(!string.IsNullOrEmpty (presenterStyle.PolygonColor))
        {
            XElement ps=CreateElement("PolyStyle");
            CreateColor(ps,presenterStyle.PolygonColor);
            parentElement.Add(ps);
        }                       
     }

     
    private void CreateColor(XElement parentElement, string color)
    {
        if(!string.IsNullOrEmpty(color))
        {
            XElement el=CreateElement("color");
            el.SetValue(color);
            parentElement.Add(el);
        }
        
    }
    /// <summary>
    /// SetValue turns the double into its XML text form, so the decimal separator does not follow
    /// the current culture.
    /// </summary>
    private void CreateWidth(XElement parentElement, double width)
    {
        XElement el=CreateElement("width");
        el.SetValue(width);
        parentElement.Add(el);
    }

    private XElement CreateFolder(string name, XElement parentElement)
    {
        XElement folder=CreateElement("Folder");
        CreateName(name, folder);
        parentElement.Add(folder);
        return folder;
    }

    /// <summary>
    /// This gives the placemark a name child but no id attribute.
    /// </summary>
    private XElement CreatePlaceMark(string name, XElement parentElement)
    {
        XElement pm=CreateElement("Placemark");
        CreateName(name, pm);
        parentElement.Add(pm);
        return pm;
    }

    private XElement CreatePoint(XElement parentElement, PointCollection pc)
    {
        XElement el=CreateElement("Point");
        CreateCoordinates(el,pc);
        parentElement.Add(el);
        return el;
    }

    private XElement CreateLineString(XElement parentElement, PointCollection pc)
    {
        XElement el=CreateElement("LineString");
        CreateCoordinates(el,pc);
        parentElement.Add(el);
        return el;
    }
    private XElement CreatePolygon(XElement parentElement, PointCollection pc)
    {
        XElement el=CreateElement("Polygon");
        CreateOuterBoundaryIs(el,pc);
        parentElement.Add(el);
        return el;
    }
    private XElement CreateOuterBoundaryIs(XElement parentElement, PointCollection pc)
    {
        XElement el=CreateElement("outerBoundaryIs");
        CreateLinearRing(el,pc);
        parentElement.Add(el);
        return el;
    }
    private XElement CreateLinearRing(XElement parentElement, PointCollection pc)
    {
        XElement el=CreateElement("LinearRing");
        CreateCoordinates(el,pc);
        parentElement.Add(el);
        return el;
    }
    /// <summary>
    /// The coordinates text is whatever the point collection's ToString returns. Setting Value
    /// after Add gives the same XML as setting it before.
    /// </summary>
    private XElement CreateCoordinates(XElement parentElement, PointCollection pc)
    {
        XElement el=CreateElement("coordinates");
        parentElement.Add(el);
        el.Value=pc.ToString();
        return el;
    }

     private XElement CreateName(string name, XElement parentElement)
     {
        XElement el= CreateElement("name");
        el.Value=name;
        parentElement.Add(el);
        return el;
     }

     private XElement CreateStyleUrl(string url, XElement parentElement)
     {
        XElement el=CreateElement("styleUrl");
        // The '#' makes this a reference to a Style id inside the same document.
        el.Value=("#"+url);
        parentElement.Add(el);
        return el;
     }

    //This is basically used to create the xml elements since the name space needs to be preceeded 
    private XElement CreateElement(string name)
    {
        return new XElement(OGisNameSpace + name);
    }

  }
}
