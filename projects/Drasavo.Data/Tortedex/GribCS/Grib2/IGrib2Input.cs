using System;

namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// An interface for implementing An Indexer for a GRIB 2 dataset.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("E69FD803-325D-4969-B0F1-8C01E0A10E4F")]
    public interface IGrib2Input
    {
        /// <summary>
        /// gets the GRIB 2 version 
        /// </summary>
        int Edition { get; }

        /// <summary>
        /// get the number of products in the file
        /// </summary>
        int ProductsCount { get; }

        /// <summary>
        /// get the number of records in the file
        /// </summary>
        int RecordsCount { get; }

        /// <summary>
        /// builds a Grib2 Record
        /// </summary>
        /// <param name="idx">offset in file</param>
        /// <returns>IGrib2Record</returns>
        IGrib2Record GetRecord(int idx);

        /// <summary>
        ///  builds a Grib2 Product
        /// </summary>
        IGrib2Product GetProduct(int idx);


        /// <summary>
        /// builds the indexes for records or products into the file.  
        /// The index tells how to find the records
        /// the details are in _Decoding_GRIBv2_files.pdf from NOAA including the code tables
        /// discipline 		= GRIB v2 DIscipline code (from Table 0.0)
        /// category 		= GRIB v2 category to category – ID2.3-Category
        /// parameter		= parameter number – ID2.4 Category
        /// Surface Type	= contains table pointer
        ///                  PDT.10 and lookup in Table 4.5
        ///Surface Value	= need to subscribe to value in PDT.11
        ///Observation Date
        ///Enable File ID Attribute
        ///Building GDS Key
        ///Based on All of these:  	-Discipline,Surface Type, Surface Value, Observation Date
        /// looks like a GdsKey should = Field Name
        /// </summary>
        /// createing indices : https://www.unidata.ucar.edu/blogs/news/entry/gempak-and-gribs-some-details
        ///	for version.
        ///	for Product (creates a product from each PDS)
        ///	GdsKey: the grid information.  for version 2, built from discipline,category,paramater,surface type,value,observation
        ///	ends with the file offset of the data array of parameters
        ///	each product region in the index includes references to the PDS, GDS and Data
        ///	for indexing each Product(record) in the grib
        ///	Combine Catergory and parameter to build a Shortname.  
        /// <param name="getProductsOnly">if true, only get the products</param>
        /// <param name="oneRecord">if true, only read one record to speed things up</param>
        /// <returns>true if okay</returns>
        bool scan(bool getProductsOnly, bool oneRecord);

        /// <summary>
        /// set the file name
        /// </summary>
        /// <param name="filename"></param>
        void setFilename(string filename);

        /// <summary>
        /// close the file
        /// </summary>
        void closeFile();
    }
}
