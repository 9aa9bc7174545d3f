using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using BelnoTra;
using SOLROTIA.Common;
using TelnoTia.Model;
using TelnoTia.Task;
using Xunit;

namespace Suite.Tests
{
    /// <summary>TelnoTia.Task (012): LicenseManager over the shipped product table (LicenseProducts.xml).</summary>
    public class TelnoTiaTaskTests
    {
        /// <summary>
        /// The key is bound to fp[0], and the full fingerprint is passed joined back with '\n'.
        /// </summary>
        private readonly string[] fp = new LicenseValidator("unused.xml").FingerPrint.Split('\n');

        public TelnoTiaTaskTests()
        {
            CommonTestSettings.Apply();
        }

        private static LicenseManager Manager(params ModulesInfo[] modules)
        {
            DataSet products = new DataSet();
            // The product table is read from the test output folder, where it is shipped.
            products.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseProducts.xml"));
            return new LicenseManager
            {
                DsDatabaseModules = products,
                Utils = new Utils("Console"),
                DomainInfoSele = new DomainInfo { CustomerCode = 1234, CustomerDescription = "Ditta Srl" },
                ProductInfoSele = new ProductsInfo { EndDate = DateTime.Today.AddDays(90) },
                ModulesInfoSele = modules.ToList(),
                ServicesInfoSele = new List<ServicesInfo> { new ServicesInfo { Progressivo = 118, IsEnabled = true } },
                CountersInfoSele = new List<CountersInfo>(),
            };
        }

        private static ModulesInfo Module(int progressivo, int level, int wsNumber)
        {
            return new ModulesInfo { Progressivo = progressivo, Level = level, WSNumber = wsNumber };
        }

        private string ProductKey(LicenseManager manager, LicenseProductXML product, string keyFile)
        {
            // The key is requested with the same 90-day span as the product end date.
            return manager.GetProductLicense(1234, 1, "", string.Join("\n", fp), new List<string>(), "Ditta Srl", "Ditta", false, "", "",
                fp[0], false, false, 0, false, product, DateTime.Now.AddDays(90), keyFile);
        }

        [Fact]
        public void GetLicense_lists_the_products_of_the_bought_modules_with_their_details()
        {
            LicenseXML license = Manager(Module(616, 1, 0), Module(618, 0, 0), Module(628, 1, 2)).GetLicense(1234, 1, "", "", new List<string>());

            // Three modules give two products, in this order.
            Assert.Equal(new[] { "elvatro-cs", "elvatro-mobile" }, license.Products.Select(p => p.Name).ToArray());
            LicenseProductXML cs = license.Products[0];
            Assert.Equal("ElvatroCS.xml", cs.FileName);
            // The value is 2, the WSNumber given to module 628. The flags come back as booleans
            // here.
            Assert.Equal(2, cs.Details.Single(d => d.Key == "NumeroMassimoTerminaliniAbilitati").Value);
            Assert.Equal(true, cs.Details.Single(d => d.Key == "AbilitazioneBarCode").Value);
            Assert.Equal(false, cs.Details.Single(d => d.Key == "AbilitazioneQuadro").Value);
            Assert.Equal("Ditta Srl", license.RagSoc);
        }

        [Fact]
        public void ElvatroCS_key_is_bound_to_the_volume_and_its_values_are_read_back_from_the_key_file()
        {
            LicenseManager manager = Manager(Module(616, 1, 0), Module(629, 1, 3));
            LicenseProductXML product = manager.GetLicense(1234, 1, "", "", new List<string>()).Products[0];
            // A unique name under DataRoot keeps parallel runs apart. The file is deleted in
            // finally.
            string keyFile = Path.Combine(CommonTestSettings.DataRoot, Guid.NewGuid() + ".xml");

            File.WriteAllText(keyFile, ProductKey(manager, product, keyFile));
            try
            {
                Assert.True(manager.IsValidLicense("elvatro-cs", fp[0], keyFile));
                // The same key file is refused for any other install code.
                Assert.False(manager.IsValidLicense("elvatro-cs", new CryptoLicPbMgr().GetLicInstCode("1A2B3C4D", 1), keyFile));
                // Decode returns strings. "3" is the WSNumber given to module 629, and the boolean
                // comes back in lowercase.
                Assert.Equal("3", manager.Decode(keyFile, "elvatro-cs", "NumeroMassimoTerminaliniAbilitati", "ElvatroInfo", "ElvatroCS"));
                Assert.Equal("true", manager.Decode(keyFile, "elvatro-cs", "AbilitazioneBarCode", "ElvatroInfo", "ElvatroCS"));
            }
            finally { File.Delete(keyFile); }
        }

        [Fact]
        public void Container_product_keys_are_refused()
        {
            LicenseManager manager = Manager(Module(623, 1, 0));
            LicenseProductXML money = manager.GetLicense(1234, 1, "", "", new List<string>()).Products.Single();

            Assert.Equal("elvatro-money", money.Name);
            // The product is listed in the license, but a key for it cannot be made.
            Assert.Throws<NotSupportedException>(() => ProductKey(manager, money, "none.xml"));
        }
    }
}
