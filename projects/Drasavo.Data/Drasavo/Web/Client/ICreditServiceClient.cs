using System.Collections.Generic;
using System.Net.Http;
using Quamero.CreditService.Datamodel;

namespace Drasavo.Web.Client
{
    /// <summary>
    /// Products and customers are identified by GUID strings, and date filters are passed as
    /// yyyyMMdd strings rather than DateTime values, so callers must format them before calling.
    /// </summary>
    public interface ICreditServiceClient
    {
        /// <summary>
        /// Query a ledger to find the current blance of a product. Can return 0, a positive number or a nagtive number that shows how much over-draft spending has occurred
        /// </summary>
        /// <param name="productID">the string version of the GUID that identifies the product</param>
        /// <param name="customerID">the string version of the GUID that identifies the customer</param>
        /// <returns></returns>
        int? GetProductBalance(string productID, string customerID);

        /// <summary>
        /// Gets a list of all transactions associated with a customer.
        /// </summary>
        /// <param name="customerID">the string version of the GUID that identifies the customer</param>
        /// <param name="fromDate">Start date for a date filter in the format yyyyMMdd</param>
        /// <param name="toDate">End date for date filter in format yyyyMMdd</param>
        /// <param name="tokenType">Token type to filter e.g. Token_Sol </param>
        /// <returns></returns>
        IEnumerable<Transaction> GetTransactions(string customerID, string fromDate, string toDate, TokenType? tokenType);

        /// <summary>
        /// Get a list of ledgers for the current log in 
        /// </summary>
        /// <returns></returns>
        IEnumerable<Ledger> GetLedgers();

        /// <summary>
        /// Get a list of ledgers for the current log in 
        /// </summary>
        /// <returns></returns>
        IEnumerable<Ledger> GetorCreateLedgers(string customerID);

        /// <summary>
        /// Purchase a product via the CreditServices.
        ///
        /// Return codes indicate success or failure so the ReturnCode object can tell the error
        /// </summary>
        /// <param name="productRequest">the product request to purchase</param>
        /// <returns></returns>
        int PurchaseProduct(ProductRequest productRequest);

        /// <summary>
        /// Methond for purchase vessel finder
        /// </summary>
        /// <param name="customerID"></param>
        /// <returns></returns>
        int? PurchaseVesselFinder(string customerID);

        /// <summary>
        /// Gives a standard way of converting token types that cary with them the name of the product to purchase
        /// </summary>
        /// <param name="myType"></param>
        /// <returns></returns>
        string GetProductIdForTokenType(TokenType myType);

        /// <summary>
        /// Gets a list of products for the current authenticated user
        /// </summary>
        /// <returns></returns>
        IEnumerable<IProduct> GetProducts();

        /// <summary>
        /// Gets a list of Xero mappings for the current authenticated user
        /// </summary>
        /// <returns></returns>
        IEnumerable<XeroMapping> GetXeroMapping();

        /// <summary>
        /// Gets a list of Xero mappings for a vessel
        /// </summary>
        /// <returns></returns>
        IEnumerable<XeroMapping> GetXeroMappingForVessel(string imoNumber);

        /// <summary>
        /// Looks up the single mapping attached to a licence order by its id.
        /// </summary>
        XeroMapping GetXeroMappingForLicenceOrder(string id);

        /// <summary>
        /// Returns the mapping as stored by the service, which may differ from the one passed in.
        /// </summary>
        XeroMapping PostXeroMapping(XeroMapping mapping);
        
        /// <summary>
        /// Returns the stored mappings for the whole batch.
        /// </summary>
        IEnumerable<XeroMapping> PostBatchXeroMapping(IEnumerable<XeroMapping> mapping);

        /// <summary>
        /// Reads the agent metadata held for the given id.
        /// </summary>
        global::Quamero.CreditService.Datamodel.AgentMeta GetAgentMeta(string id);
        /// <summary>
        /// Returns the metadata as stored after the update.
        /// </summary>
        global::Quamero.CreditService.Datamodel.AgentMeta UpdateAgentMeta(global::Quamero.CreditService.Datamodel.AgentMeta metadata);
    }
}
