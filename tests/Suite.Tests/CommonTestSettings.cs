using System;
using System.IO;
using SOLROTIA.Plugin;

namespace Suite.Tests
{
    /// <summary>
    /// Points the settings of SOLROTIA.Plugin.Constants at this test run: folders under the test
    /// output (so runs in other worktrees do not share them) and web addresses on loopback. Call
    /// Apply() in the constructor of every test class that uses Utils, Constants or the parts
    /// built on them; it is the same for every class, so classes running in parallel agree.
    /// </summary>
    public static class CommonTestSettings
    {
        public static readonly string DataRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        public static void Apply()
        {
            lock (Constants.Settings)
            {
                Constants.Settings["DataRoot"] = DataRoot;
                Constants.Settings["MulticastGroup"] = "127.0.0.1";
                Constants.Settings["LocalIP"] = "127.0.0.1";
                if (Constants.Settings["UrlWS"] == null)
                {
                    Constants.Settings["UrlWS"] = "http://127.0.0.1:9/RequestCode.asmx";
                    Constants.Settings["TimeServers"] = "http://127.0.0.1:9/";
                }
            }
        }
    }
}
