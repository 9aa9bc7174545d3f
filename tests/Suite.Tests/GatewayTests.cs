using System.Collections.Generic;
using DPService.Gateway;
using SOLROTIA.Plugin;
using Xunit;

namespace Suite.Tests
{
    // Runs apart from the other tests that set Constants.Settings["UrlWS"].
    [Collection("UrlWS")]
    public class GatewayTests
    {
        public GatewayTests()
        {
            // xunit creates a new instance for each test, so the settings are applied before every
            // run.
            CommonTestSettings.Apply();
        }

        [Theory]
        [InlineData("Get2", new[] { "GET", "False", "-1", "-1" })]
        [InlineData("Get4", new[] { "GET3", "True", "-1", "-1", "AB12CD34" })]
        [InlineData("GetOld2", new[] { "GETOLD", "False", "1001", "2002" })]
        public void Start_TriesTheUrlsInOrder_AndReturnsTheRefusalInResponse(string operation, string[] request)
        {
            using (ActivationStandIn standIn = new ActivationStandIn())
            {
                // Constants.Settings is shared by other tests, so the value is restored in
                // finally.
                string urlWS = Constants.Settings["UrlWS"];
                // The first address has no server behind it, so the gateway must go on to the stand-in.
                Constants.Settings["UrlWS"] = "http://127.0.0.1:9/RequestCode.asmx;" + standIn.Url;
                try
                {
                    List<string> response = new List<string>();
                    using (WS ws = new WS())
                    {
                        ws.ProxyClientsAddressList = new List<DPService.Model.ProxyClientAddress>();
                        // Start returns null here, and the refusal is reported only through
                        // response.
                        Assert.Null(ws.Start(new List<string>(request), new byte[] { 1, 2, 3 }, null, ref response));
                    }
                    // The operation name in the refusal comes from the first request item, as the
                    // InlineData set it.
                    Assert.Equal(new List<string> { "True", "False", "Errore : " + operation + " - " + ActivationService.Program.Refusal + " (Codice errore : 2)|STOP|", "STOP" }, response);
                }
                finally
                {
                    Constants.Settings["UrlWS"] = urlWS;
                }
            }
        }
    }
}
