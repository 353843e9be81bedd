/*
 * Data types for a catalogue export: UnitOfSale is a plain set of public text fields and a status
 * code. Two DBase subclasses each declare a fixed list of character columns in their constructors.
 * Publication keeps trimmed descriptive strings with a list of shapes and can merge those shapes'
 * bounds into one box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.IO.DBF;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Drasavo.Data.General;

namespace XMLtoSHP
{
    /// <summary>
    /// Only public fields with no behaviour; wkt is kept as text and not parsed here.
    /// </summary>
    public class UnitOfSale
    { 
        public string product;
        public string shortName;
        public string catalogueNumber;
        public string usage;
        public string unitType;
        public string title;
        public string pricing;
        public string wkt;
        public int status;

    }

    /// <summary>
    /// Declares seven character columns; Title and FileName take 255 characters, the others 20 to
    /// 50.
    /// </summary>
    public class CatalogueSpatialDbase : DBase
    {
        public CatalogueSpatialDbase()
        {
            // Each column gets a new DBaseField before its properties are set, so no descriptor
            // already added is changed afterwards.
            DBaseField fld = new DBaseField();
            fld.FieldName = "Product"; //name of dbf field
            fld.FieldLength = 30; // length of dbf field
            fld.FieldType = 'C'; // there are many types in dbf but you will need C, N, L
            FieldDescriptor.Add(fld);
            fld = new DBaseField();
            fld.FieldName = "ShortName";
            fld.FieldLength = 20;
            fld.FieldType = 'C';
            FieldDescriptor.Add(fld);
            fld = new DBaseField();
            fld.FieldName = "Title";
            fld.FieldLength = 255;
            fld.FieldType = 'C';
            FieldDescriptor.Add(fld);
            fld = new DBaseField();
            fld.FieldName = "CatNumber";
            fld.FieldLength = 50;
            fld.FieldType = 'C';
            FieldDescriptor.Add(fld);
            fld = new DBaseField();
            fld.FieldName = "EdNumber";
            fld.FieldLength = 20;
            fld.FieldType = 'C';
            FieldDescriptor.Add(fld);
            fld = new DBaseField();
            fld.FieldName = "EdDate";
            fld.FieldLength = 20;
            fld.FieldType = 'C';
            FieldDescriptor.Add(fld);
            fld = new DBaseField();
            fld.FieldName = "FileName";
            fld.FieldLength = 255;
            fld.FieldType = 'C';
            FieldDescriptor.Add(fld);
        }
    }

    /// <summary>
    /// Same first three columns as CatalogueSpatialDbase, without catalogue number, edition, date
    /// or file name.
    /// </summary>
    public class CatalogueUnitOfSaleDbase : DBase
    {
        public CatalogueUnitOfSaleDbase()
        {
            DBaseField fld = new DBaseField();
            fld.FieldName = "Product"; //name of dbf field
            fld.FieldLength = 30; // length of dbf field
            fld.FieldType = 'C'; // there are many types in dbf but you will need C, N, L
            FieldDescriptor.Add(fld);
            fld = new DBaseField();
            fld.FieldName = "ShortName";
            fld.FieldLength = 20;
            fld.FieldType = 'C';
            FieldDescriptor.Add(fld);
            fld = new DBaseField();
            fld.FieldName = "Title";
            fld.FieldLength = 255;
            fld.FieldType = 'C';
            FieldDescriptor.Add(fld);
        }
    }
    
    public class Publication
    {
        public const string csENP = "ENP";
        public const string csADLL = "ADLL";
        public const string csADRS = "ADRS";
        public const string csADTT = "ADTT";
 
        /// <summary>
        /// Every string argument except fileName is trimmed. A null string makes Trim throw; the
        /// catch then leaves that property and all the ones set after it null, including Shapes and
        /// FileName.
        /// </summary>
        public Publication(string typeString, string shortName, string title, string edition, string dateString, List<Shape> shapes, string fileName)
        {
            try
            {
                TypeString = typeString.Trim();
                ShortName = shortName.Trim();
                Title = title.Trim();
                Edition = edition.Trim();
                DateString = dateString.Trim();
                Shapes = shapes;
                FileName = fileName;
            }
            catch(Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex);
            }
        }
        public string TypeString { get; private set; }

        public string ShortName { get; private set; }

        public string Title { get; private set; }

        public string Edition { get; private set; }

        public string DateString { get; private set; }

        public List<Shape> Shapes { get; private set; }
        /// <summary>
        /// Null when there are no shapes; otherwise it starts from the first shape's bounds and
        /// extends them by each following shape's bounds in list order.
        /// </summary>
        public GBounds? ShapesBound
        {
            get
            {
                if (Shapes == null || Shapes.Count == 0)
                    return null;
                
                return Shapes.Select(s => s.Bounds).Aggregate((mergedBound, nextBound) => { mergedBound.Extend(nextBound); return mergedBound; });
            }
        }

        public string FileName { get; private set; }

        /// <summary>
        /// True only when the trimmed type equals the ENP constant exactly, case included.
        /// </summary>
        public bool CanShowPublication
        {
            get { return TypeString == csENP; }
        }
    }
}
