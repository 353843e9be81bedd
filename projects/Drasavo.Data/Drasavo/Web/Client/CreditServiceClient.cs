/*
 * Wraps a remote credit service behind blocking methods for balances, purchases, ledgers,
 * products, transactions, mappings and agent metadata. Every public method reaches the service
 * through the CreditAPI property, which builds and authorises a fresh client on each read, so the
 * class keeps no connection or token state between calls. Each method builds a relative route,
 * sends the request and waits on Result before returning the decoded value.
 */
using Quamero.CreditService.Datamodel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Drasavo.Web.Client
{
    public class CreditServiceClient : ICreditServiceClient
    {
        string baseAddress = "";
        /// <summary>
        /// An empty value makes the credit client get its own bearer token; a non-empty one sends
        /// token requests through a second client at this address.
        /// </summary>
        string authenticationURL = "";
        string adminUsername = "support@company.example";
        string adminPassword = "PASSWORD_PLACEHOLDER";

        /// <summary>
        /// The authentication address is optional and defaults to empty, which keeps the
        /// single-client path.
        /// </summary>
        public CreditServiceClient(string baseurl, string authenticationUrl = "")
        {
            baseAddress = baseurl;
            authenticationURL = authenticationUrl;
        }

        /// <summary>
        /// Each method below reads this property once, so each call pays for one new client and one
        /// Authorise. The token hook is set before Authorise runs so that authorisation can use the
        /// other address's token.
        /// </summary>
        public OEMClient CreditAPI
        {
            get
            {
                var creditApi = new OEMClient(baseAddress, adminUsername, adminPassword, @"C:\VesselData");
                if(!string.IsNullOrEmpty(this.authenticationURL))
                {
                    var authenticationAPI = new OEMClient(authenticationURL, adminUsername, adminPassword, @"C:\VesselData");
                    creditApi.OnGetBearerToken = authenticationAPI.TryGetBearerToken;
                }
                creditApi.Authorise();
                return creditApi;
            }
        }


        public int? GetProductBalance(string productID, string customerID)
        {
            var query = String.Format(@"api/purchase/product/balance?productID={0}&customerID={1}", productID, customerID);
            var productBalance = CreditAPI.GetItem<int>(query).Result;
            return productBalance;
        }

        public int? PurchaseVesselFinder(string customerID)
        {

            var query = String.Format(@"api/Purchase/VesselFinder?customerID={0}", customerID);
            var productBalance = CreditAPI.GetItem<int>(query).Result;
            return productBalance;

        }

        public int PurchaseProduct(ProductRequest productRequest)
        {
            var query = @"api/Purchase/ProductRequest";
            int returnInt;
            // If the response body is not an integer, TryParse leaves returnInt at 0, and 0 is
            // returned.
            int.TryParse(CreditAPI.PutAsync(query, productRequest).Result.Content.ReadAsStringAsync().Result, out returnInt);
            return returnInt;
        }

        public IEnumerable<Ledger> GetLedgers()
        {
            var query = @"api/credit/ledgers";
            return CreditAPI.GetItems<Ledger>(query).Result;
        }

        public IEnumerable<Ledger> GetorCreateLedgers(string customerID)
        {
            var query = @"api/credit/customer/ledgers/" + customerID;
            return CreditAPI.GetItems<Ledger>(query).Result;
        }
        public IEnumerable<IProduct> GetProducts()
        {
            // Any failure in the request or decoding returns null instead of throwing, so callers
            // must check for null.
            try
            {
                var query = @"api/Purchase/Products";
                return CreditAPI.GetItems<IProduct>(query).Result;
            }
            catch
            {
                return null;
            }
        }

        public string GetProductIdForTokenType(TokenType myType)
        {
            string productID = "";
            var query = @"api/Purchase/Products";
            // Fetches the whole product list and takes the first product whose token type matches;
            // with no match the empty string set above is returned.
            var myProduct = CreditAPI.GetItems<Product>(query).Result.FirstOrDefault(p => p.TokenType == myType);
            if (myProduct != null)
            {
                productID = myProduct.ID;
            }
            return productID;

        }

        public IEnumerable<Transaction> GetTransactions(string customerID, string fromDate, string toDate, TokenType? tokenType)
        {
            // A null tokenType formats as an empty string, so customer "C1", from "a", to "b"
            // gives "api/credit/transactions/C1/a/b/" with an empty last segment.
            var query = String.Format("api/credit/transactions/{0}/{1}/{2}/{3}", customerID, fromDate, toDate, tokenType);
            return CreditAPI.GetItems<Transaction>(query).Result;
        }

        public IEnumerable<XeroMapping> GetXeroMapping()
        {
            var query = (@"api/xero/mapping");
            return CreditAPI.GetItems<XeroMapping>(query).Result;
        }

        public IEnumerable<XeroMapping> GetXeroMappingForVessel(string imoNumber)
        {
            var query = (@"api/xero/mapping/vessel/" + imoNumber);
            return CreditAPI.GetItems<XeroMapping>(query).Result;
        }

        public XeroMapping GetXeroMappingForLicenceOrder(string id)
        {
            var query = (@"api/xero/mapping/licence-order/" + id);
            return CreditAPI.GetItem<XeroMapping>(query).Result;
        }

        public XeroMapping PostXeroMapping(XeroMapping mapping)
        {
            // Returns the mapping decoded from the response body, not the object that was passed
            // in.
            return CreditAPI.PostXeroMapping(mapping).Result.Content.ReadAsAsync<XeroMapping>().Result;
        }

        public IEnumerable<XeroMapping> PostBatchXeroMapping(IEnumerable<XeroMapping> mapping)
        {
            // The sequence is turned into a list before sending, so a lazy source is enumerated
            // once, here.
            return CreditAPI.PostXeroMappingBatch(mapping.ToList()).Result.Content.ReadAsAsync<IEnumerable<XeroMapping>>().Result;
        }

        public AgentMeta GetAgentMeta(string id)
        {
            var query = (@"api/lookup/agent/meta/" + id);
            var result = CreditAPI.GetItem<AgentMeta>(query).Result;
            return result;
        }

        public AgentMeta UpdateAgentMeta(AgentMeta metadata)
        {
            // As with the mapping posts, the caller gets the metadata read back from the response
            // body.
            var result = CreditAPI.PostAgentMeta(metadata).Result.Content.ReadAsAsync<AgentMeta>().Result;
            return result;
        }
    }
}
