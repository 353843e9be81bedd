/*
 * Plain data shapes for a product-version exchange: the request carries an array of entries, each
 * holding a product name, edition number and update number, while the response reports counts, a
 * link expiry time, rejected products with reasons, a correlation id and a list of errors,
 * alongside three one-field holders for an href string.
 */
using System;
using System.Collections.Generic;

namespace Quamero.ADDS.Connector
{
    public class ProductVersions
    {
        public class Productversion
        {
            public Productversion(string _productName, int _editionNumber, int _updateNumber)
            {
                productName = _productName;
                editionNumber = _editionNumber;
                updateNumber = _updateNumber;
            }

            /// <summary>
            /// Leaves updateNumber at its default of 0, so an entry built from a name and edition
            /// alone matches one built with update 0.
            /// </summary>
            public Productversion(string _productName, int _editionNumber)
            {
                productName = _productName;
                editionNumber = _editionNumber;
            }

            public string productName { get; set; }
            public int editionNumber { get; set; }
            public int updateNumber { get; set; }
        }

        public Productversion[] productVersions { get; set; }
    }



    public class ProductVersionsResponce
    {
        public _Links _links { get; set; }
        public DateTime exchangeSetUrlExpiryDateTime { get; set; }
        public int requestedProductCount { get; set; }
        public int exchangeSetCellCount { get; set; }
        public int requestedProductsAlreadyUpToDateCount { get; set; }
        /// <summary>
        /// Each entry pairs a requested product name with the reason it was left out.
        /// </summary>
        public RejectedProduct[] requestedProductsNotInExchangeSet { get; set; }
        public string correlationId { get; set; }

        /// <summary>
        /// Each error records a source and a description.
        /// </summary>
        public List<Error> errors { get; set; }
    }
    public class Error
    {
        public string source { get; set; }
        public string description { get; set; }
    }

    public class RejectedProduct
    {
        public string productName { get; set; }
        public string reason { get; set; }
    }

    public class Exchangesetbatchstatusuri
    {
        public string href { get; set; }
    }

    public class Exchangesetbatchdetailsuri
    {
        public string href { get; set; }
    }

    public class Exchangesetfileuri
    {
        public string href { get; set; }
    }
}
