/*
 * Checks the JSON wire shape of an exchange-set product request and its reply. A ProductVersions
 * request is serialized and inspected as a JObject, then a literal reply is deserialized into
 * ProductVersionsResponce and its links, counts and rejected products are read back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quamero.ADDS.Connector;
using Xunit;

namespace Drasavo.Data.Tests.Part010
{
    public class ProductVersionsTests
    {
        [Fact]
        public void RequestWritesServiceNamesAndResponseReadsLinks()
        {
            // The second product is built with two arguments, so its update number comes from the
            // constructor's default, and the assertions below expect 0 in the JSON.
            var request = new ProductVersions
            {
                productVersions = new[] { new ProductVersions.Productversion("GB123456", 5, 2), new ProductVersions.Productversion("FR000001", 3) }
            };
            // Parsing the serialized text back into a JObject lets the test check the exact
            // property names that were written, not just a round trip through the same classes.
            var body = JObject.Parse(JsonConvert.SerializeObject(request));
            Assert.Equal("GB123456", (string)body["productVersions"][0]["productName"]);
            Assert.Equal(2, (int)body["productVersions"][0]["updateNumber"]);
            Assert.Equal(0, (int)body["productVersions"][1]["updateNumber"]);

            string reply = @"{
              ""_links"": {
                ""exchangeSetBatchStatusUri"": { ""href"": ""http://127.0.0.1/batch/1/status"" },
                ""exchangeSetBatchDetailsUri"": { ""href"": ""http://127.0.0.1/batch/1"" },
                ""exchangeSetFileUri"": { ""href"": ""http://127.0.0.1/batch/1/files/V01X01.zip"" }
              },
              ""exchangeSetUrlExpiryDateTime"": ""2024-03-01T10:00:00Z"",
              ""requestedProductCount"": 2, ""exchangeSetCellCount"": 1, ""requestedProductsAlreadyUpToDateCount"": 0,
              ""requestedProductsNotInExchangeSet"": [ { ""productName"": ""FR000001"", ""reason"": ""invalidProduct"" } ]
            }";
            var response = JsonConvert.DeserializeObject<ProductVersionsResponce>(reply);
            Assert.Equal("http://127.0.0.1/batch/1/status", response._links.exchangeSetBatchStatusUri.href);
            Assert.Equal("http://127.0.0.1/batch/1", response._links.exchangeSetBatchDetailsUri.href);
            Assert.EndsWith("V01X01.zip", response._links.exchangeSetFileUri.href);
            Assert.Equal("invalidProduct", response.requestedProductsNotInExchangeSet[0].reason);
            Assert.Equal(1, response.exchangeSetCellCount);
        }
    }
}
