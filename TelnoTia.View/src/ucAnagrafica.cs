/*
 * Renders registry and license data from six caller-supplied lists as fixed-width text, either in
 * the read-only rich text box or appended to an export file. A KeySearch node drives everything:
 * GetDomain picks the matching DomainInfo row for the node's level, and UpdateAna writes the
 * sections for that level and every broader one. ExportLicense builds a longer report for license
 * nodes only, and UpdateTabModulesInfo adds the module, service and counter tables. The list
 * properties must be assigned before either public method runs, because the lookups call Find on
 * them directly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using TelnoTia.Model;
using SOLROTIA.Common;
using SOLROTIA.Common.LicenseXMLInfo;

namespace TelnoTia.View
{
    public partial class ucAnagrafica : UserControl
    {
        /// <summary>
        /// Off by default, and ViewEndDate only ever turns it on. It adds the product end date to
        /// both the on-screen view and the export.
        /// </summary>
        bool viewEndDate = false;
        /// <summary>
        /// These stay null until the matching property is set. Find on a null list throws
        /// NullReferenceException, so the properties must be assigned before UpdateAna or
        /// ExportLicense is called.
        /// </summary>
        List<DomainInfo> domainInfo;
        List<CustomersInfo> customers;
        List<ProductsInfo> productsInfo;
        List<ModulesInfo> modulesInfo;
        List<ServicesInfo> servicesInfo;
        List<CountersInfo> countersInfo;

        public ucAnagrafica()
		{
			InitializeComponent();
		}

        /// <summary>
        /// The setter stores the caller's list reference, so later edits to that list are seen on
        /// the next render. Assigning does not redraw anything; UpdateAna must be called again.
        /// </summary>
        public List<DomainInfo> Domain
        {
            get { return domainInfo; }
            set
            {
                if (domainInfo != value)
                {
                    domainInfo = value;
                }
            }
        }

        public List<CustomersInfo> Customers
        {
            get { return customers; }
            set
            {
                if (customers != value)
                {
                    customers = value;
                }
            }
        }

        public List<ProductsInfo> Products
        {
            get { return productsInfo; }
            set
            {
                if (productsInfo != value)
                {
                    productsInfo = value;
                }
            }
        }

        public List<ModulesInfo> Modules
        {
            get { return modulesInfo; }
            set
            {
                if (modulesInfo != value)
                {
                    modulesInfo = value;
                }
            }
        }

        public List<ServicesInfo> Services
        {
            get { return servicesInfo; }
            set
            {
                if (servicesInfo != value)
                {
                    servicesInfo = value;
                }
            }
        }

        public List<CountersInfo> Counters
        {
            get { return countersInfo; }
            set
            {
                if (countersInfo != value)
                {
                    countersInfo = value;
                }
            }
        }

        /// <summary>
        /// The sections nest by level. A License node gets the product block plus customer, group
        /// and domain; Customer gets customer, group and domain; Group gets group and domain;
        /// Domain gets only domain. If GetDomain finds no row, the text box is cleared.
        /// </summary>
        public void UpdateAna(KeySearch keyNode)
        {
            DomainInfo domain = new DomainInfo();
            CustomersInfo customer = new CustomersInfo();
            CustomersInfo group = new CustomersInfo();
            CustomersInfo dominio = new CustomersInfo();

            // "-".PadRight(100, '-') produces a divider of exactly 100 dashes.
            int nrSegniDiv = 100;

            StringBuilder sbAnag = new StringBuilder();

            domain = GetDomain(keyNode);
            if (domain != null)
            {
                if (keyNode.levelType == LevelType.License)
                {
                    sbAnag.AppendFormat("{0}{1}", "-".PadRight(nrSegniDiv, '-'), Environment.NewLine);
                    // The placeholders are out of order: {2} is the newline and {3} is the GUID,
                    // so the line reads "description (code) (GUID)" and then breaks.
                    sbAnag.AppendFormat("LINEA        : {0} ({1}) ({3}){2}", domain.PackageDescription, domain.PackageCode.ToString(), Environment.NewLine, domain.CustomerProductLicenseGUID);
                    // A nonzero RequestSLNumber adds an indented line naming the temporary licence
                    // number.
                    if (domain.RequestSLNumber != 0)
                    {
                        sbAnag.AppendFormat("           Licenza temporanea n. {0}{1}", domain.RequestSLNumber, Environment.NewLine);
                    }                    
                    // The product is matched on the licence GUID alone, and the first match in
                    // productsInfo is used.
                    ProductsInfo productInfo = getProductsInfo(keyNode);
                    sbAnag.AppendFormat("NR. PRODOTTO : {0}{1}", productInfo.ProductNumber, Environment.NewLine);
                    if (viewEndDate)
                    {
                        sbAnag.AppendFormat("End Date     : {0}{1}", productInfo.EndDate, Environment.NewLine);
                    }
                    productInfo = null;
                    
                    sbAnag.AppendFormat("{0}{1}", "-".PadRight(nrSegniDiv, '-'), Environment.NewLine);                    
                }


                if (keyNode.levelType == LevelType.License ||
                    keyNode.levelType == LevelType.Customer)
                {
                    sbAnag.AppendLine();
                    sbAnag.AppendFormat("{0}{1}", "CLIENTE", Environment.NewLine);

                    // A CustomerCode of 0 means no customer. The address block is then looked up
                    // with keyNode.customerCode, not with the code stored on the domain row.
                    if (domain.CustomerCode == 0)
                    {
                        sbAnag.AppendFormat("     {0}{1}", "Non presente", Environment.NewLine);
                    }
                    else
                    {
                        sbAnag.AppendFormat("     {0} ({1}) - (Licenza : {3}){4}", domain.CustomerDescription, domain.CustomerCode.ToString(), 0, domain.License, Environment.NewLine);

                        PrintAna(Customers.Find(sk => sk.CustomerCode == keyNode.customerCode), sbAnag);                        
                    }
                }

                if (keyNode.levelType == LevelType.License ||
                    keyNode.levelType == LevelType.Customer ||
                    keyNode.levelType == LevelType.Group)
                {
                    sbAnag.AppendLine();
                    sbAnag.AppendFormat("{0}{1}", "GRUPPO", Environment.NewLine);
                    // The group uses -1 as its "not present" value, while the customer uses 0 and
                    // the domain anything up to 0. Each check must keep its own value.
                    if (domain.GroupCode == -1)
                    {
                        sbAnag.AppendFormat("     {0}{1}", "Non presente", Environment.NewLine);
                    }
                    else
                    {
                        sbAnag.AppendFormat("     {0} ({1}){2}", domain.GroupDescription, domain.GroupCode.ToString(), Environment.NewLine);

                        // Group and domain details are looked up in the same customers list,
                        // matched on CustomerCode against the group or domain code.
                        PrintAna(customers.Find(sk => sk.CustomerCode == keyNode.groupCode), sbAnag);
                    }
                }

                if (keyNode.levelType == LevelType.License ||
                    keyNode.levelType == LevelType.Customer ||
                    keyNode.levelType == LevelType.Group ||
                    keyNode.levelType == LevelType.Domain )
                {
                    sbAnag.AppendLine();
                    sbAnag.AppendFormat("{0}{1}", "DOMINIO", Environment.NewLine);

                    // Any code of zero or below counts as no domain.
                    if (domain.DomainCode <= 0)
                    {
                        sbAnag.AppendFormat("     {0}{1}", "Non presente", Environment.NewLine);
                    }
                    else
                    {
                        sbAnag.AppendFormat("     {0} ({1}){2}", domain.DomainDescription, domain.DomainCode.ToString(), Environment.NewLine);

                        PrintAna(customers.Find(sk => sk.CustomerCode == keyNode.domainCode), sbAnag);
                    }
                }
            }

            // Each call replaces the whole text, so switching nodes leaves nothing from the
            // previous one.
            textBoxAna.Text = sbAnag.ToString();
        }

        /// <summary>
        /// The header with today's date is always written. The date comes from ToShortDateString,
        /// so its format follows the current culture. The body is written only for a License node
        /// whose domain row is found; other nodes produce just the header. File.AppendAllText
        /// creates the file if needed, so repeated exports to the same path add up.
        /// </summary>
        public void ExportLicense(KeySearch keyNode, string fullNameExport)
        {
            DomainInfo domain = new DomainInfo();
            CustomersInfo customer = new CustomersInfo();
            CustomersInfo group = new CustomersInfo();
            CustomersInfo dominio = new CustomersInfo();


            StringBuilder sbAnag = new StringBuilder();

            sbAnag.AppendFormat("{0}{1}{2}", "Oggetto: Esportazione dei dati della licenza al ", DateTime.Now.ToShortDateString(), Environment.NewLine);
            sbAnag.AppendLine();

            domain = GetDomain(keyNode);

            // The export is 79 characters wide, narrower than the 100 used on screen.
            int nrSegniDiv = 79;

            if ((domain != null) && (keyNode.levelType == LevelType.License))
            {
                if (domain.DomainCode > 0)
                {
                    sbAnag.AppendFormat("Dominio        : {0} ({1}){2}", domain.DomainDescription, domain.DomainCode.ToString(), Environment.NewLine);
                    sbAnag.AppendLine();
                }

                sbAnag.AppendFormat("{0}{1}", "-".PadRight(nrSegniDiv, '-'), Environment.NewLine);
                sbAnag.AppendFormat("Linea          : {0} ({1}) ({3}){2}", domain.PackageDescription, domain.PackageCode.ToString(), Environment.NewLine, domain.CustomerProductLicenseGUID);
                if (domain.RequestSLNumber != 0)
                {
                    sbAnag.AppendFormat(" -> Licenza temporanea n. {0}{1}", domain.RequestSLNumber, Environment.NewLine);
                }
                sbAnag.AppendLine();

                ProductsInfo productInfo = getProductsInfo(keyNode);

                sbAnag.AppendFormat("Numero prodotto: {0}{1}", productInfo.ProductNumber, Environment.NewLine);
                if (viewEndDate)
                {
                    sbAnag.AppendFormat("Data scadenza  : {0}{1}", productInfo.EndDate, Environment.NewLine);
                }
                productInfo = null;
                sbAnag.AppendLine();
                
                // The customer code printed here comes from the node, so it appears even when the
                // domain row says no customer.
                sbAnag.AppendFormat("Codice cliente: {0}{1}", keyNode.customerCode, Environment.NewLine);
                if (domain.CustomerCode == 0)
                {
                    sbAnag.AppendFormat("     {0}{1}", "Non presente", Environment.NewLine);
                }
                else
                {
                    sbAnag.AppendFormat("   {0} - (Licenza : {1}){2}", domain.CustomerDescription, domain.License, Environment.NewLine);

                    PrintAna(Customers.Find(sk => sk.CustomerCode == keyNode.customerCode), sbAnag);
                }

                sbAnag.AppendFormat("{0}{1}", "-".PadRight(nrSegniDiv, '-'), Environment.NewLine);
                sbAnag.AppendLine();

                sbAnag.AppendLine();

                // The three tables follow the customer block in the same builder.
                UpdateTabModulesInfo(keyNode, ref sbAnag, nrSegniDiv);
            }
            File.AppendAllText(fullNameExport, sbAnag.ToString());
        }

        /// <summary>
        /// Writes three tables, each with a header, a divider and one row per entry matching the
        /// node's GUID and licence. Modules need Level &gt; 0, services need IsEnabled, and
        /// counters need Value &gt; 0. Each cell is padded with PadRight and then cut with
        /// Substring to a fixed width, so longer text is truncated. For example, the 7-character
        /// "Nr.Doc." in a 6-wide column prints as "Nr.Doc".
        /// </summary>
        public void UpdateTabModulesInfo(KeySearch keyNode, ref StringBuilder sbAnag, int nrSegniDiv)
        {
            // Column widths are 5, 30, 7, 5, 6, 10 and 10, separated by single spaces. The format
            // has a space before {7}, so every row ends with a trailing space before the newline.
            sbAnag.AppendFormat("{0} {1} {2} {3} {4} {5} {6} {7}", "Prog.".ToString().PadRight(5, ' ').Substring(0, 5), "Moduli attivati".PadRight(30, ' ').Substring(0, 30), "Livello".ToString().PadRight(7, ' ').Substring(0, 7), "Nr.WS".ToString().PadRight(5, ' ').Substring(0, 5), "Nr.Doc.".ToString().PadRight(6, ' ').Substring(0, 6), "Valido dal".ToString().PadRight(10, ' ').Substring(0, 10), "Valido al".ToString().PadRight(10, ' ').Substring(0, 10), Environment.NewLine);
            sbAnag.AppendFormat("{0}{1}", "-".PadRight(nrSegniDiv, '-'), Environment.NewLine);

                // Iterating a null modulesInfo throws here, before any row is written.
                foreach (ModulesInfo mdl in modulesInfo)
                {
                    // Each row has its own try/catch. A row that throws, for example because
                    // ModuleDescription is null, is dropped silently and the loop moves on to the
                    // next entry.
                    try
                    {
                        if ((mdl != null) &&
                            (mdl.CustomerProductLicenseGUID == keyNode.customerProductLicenseGUID) &&
                            (mdl.License == keyNode.license) &&
                            (mdl.Level > 0))
                        {
                            // Dates use dd/MM/yyyy, which is always exactly 10 characters and fits
                            // the column with no truncation.
                            sbAnag.AppendFormat("{0} {1} {2} {3} {4} {5} {6} {7}", mdl.Progressivo.ToString().PadRight(5, ' ').Substring(0, 5), mdl.ModuleDescription.PadRight(30, ' ').Substring(0, 30), mdl.Level.ToString().PadRight(7, ' ').Substring(0, 7), mdl.WSNumber.ToString().PadRight(5, ' ').Substring(0, 5), mdl.DocNumber.ToString().PadRight(6, ' ').Substring(0, 6), mdl.ValidFrom.ToString("dd/MM/yyyy").PadRight(10, ' ').Substring(0, 10), mdl.ValidTo.ToString("dd/MM/yyyy").PadRight(10, ' ').Substring(0, 10), Environment.NewLine);
                        }
                    }
                    catch { }
                }
                sbAnag.AppendLine();
                sbAnag.AppendLine();

            #region Servizi attivati
            sbAnag.AppendFormat("{0} {1} {2}", "Prog.".ToString().PadRight(5, ' ').Substring(0, 5), "Servizi attivati".PadRight(30, ' ').Substring(0, 30), Environment.NewLine);
            sbAnag.AppendFormat("{0}{1}", "-".PadRight(nrSegniDiv, '-'), Environment.NewLine);

            foreach (ServicesInfo srv in servicesInfo)
            {
                try
                {
                    if ((srv != null) &&
                        (srv.CustomerProductLicenseGUID == keyNode.customerProductLicenseGUID) &&
                        (srv.License == keyNode.license) &&
                        srv.IsEnabled)
                    {
                        // A service description longer than 30 characters is cut at 30. Shorter
                        // ones are padded so rows line up under the header.
                        sbAnag.AppendFormat("{0} {1} {2}", srv.Progressivo.ToString().PadRight(5, ' ').Substring(0, 5), srv.ServiceDescription.PadRight(30, ' ').Substring(0, 30), Environment.NewLine);
                    }
                }
                catch { }
            }
            sbAnag.AppendLine();
            sbAnag.AppendLine();
            #endregion

            #region Contatori attivati
            sbAnag.AppendFormat("{0} {1} {2} {3}", "Prog.".ToString().PadRight(5, ' ').Substring(0, 5), "Contatori attivati".PadRight(30, ' ').Substring(0, 30), "Nr.Doc.".PadRight(7, ' ').Substring(0, 7), Environment.NewLine);
            sbAnag.AppendFormat("{0}{1}", "-".PadRight(nrSegniDiv, '-'), Environment.NewLine);

            foreach (CountersInfo cnt in countersInfo)
            {
                try
                {
                    // Only counters with a positive value are listed, each with its count in a
                    // 7-character column. A value with more than 7 digits loses its trailing
                    // digits.
                    if ((cnt != null) &&
                        (cnt.CustomerProductLicenseGUID == keyNode.customerProductLicenseGUID) &&
                        (cnt.License == keyNode.license) &&
                        (cnt.Value > 0))
                    {
                        sbAnag.AppendFormat("{0} {1} {2} {3}", cnt.Progressivo.ToString().PadRight(5, ' ').Substring(0, 5), cnt.CounterDescription.PadRight(30, ' ').Substring(0, 30), cnt.Value.ToString().PadRight(7, ' ').Substring(0, 7), Environment.NewLine);
                    }
                }
                catch { }
            }
            sbAnag.AppendLine();
            sbAnag.AppendLine();
            sbAnag.AppendLine();
            #endregion

        }

        /// <summary>
        /// Narrower levels match on more keys. Domain takes the first row with that domain code,
        /// whatever its group or customer. Group adds the group code. Customer adds the customer
        /// code and licence. License ignores the codes and matches on GUID plus licence. Any other
        /// level type, or no match, returns null.
        /// </summary>
        private DomainInfo GetDomain(KeySearch keyNode)
        {
            DomainInfo domain = null;

            switch (keyNode.levelType)
            {
                case LevelType.Domain:
                    domain = domainInfo.Find(sk => sk.DomainCode == keyNode.domainCode);
                    break;
                case LevelType.Group:
                    domain = domainInfo.Find(sk => sk.DomainCode == keyNode.domainCode && sk.GroupCode == keyNode.groupCode);
                    break;
                case LevelType.Customer:
                    domain = domainInfo.Find(sk => sk.DomainCode == keyNode.domainCode && sk.GroupCode == keyNode.groupCode && sk.CustomerCode == keyNode.customerCode && sk.License == keyNode.license);
                    break;
                case LevelType.License:
                    domain = domainInfo.Find(sk => sk.CustomerProductLicenseGUID == keyNode.customerProductLicenseGUID && sk.License == keyNode.license);
                    break;
            }

            return domain;
        }

        /// <summary>
        /// Returns the first product with the node's GUID, or null when there is none.
        /// </summary>
        private ProductsInfo getProductsInfo(KeySearch keyNode)
        {
           return productsInfo.Find(sk => sk.CustomerProductLicenseGUID == keyNode.customerProductLicenseGUID);
        }

        /// <summary>
        /// Writes five address and contact lines. The whole body sits in one try block, so a null
        /// customer (Find found nothing) or a null field stops output at that point. Lines already
        /// appended stay, and no error reaches the caller.
        /// </summary>
        public static void PrintAna(CustomersInfo customer, StringBuilder sbAnag)
        {
            try
            {
                sbAnag.AppendFormat("   Indirizzo           : {0}, {1}{2}", customer.Address.Trim(), customer.NumAddress, Environment.NewLine);
                sbAnag.AppendFormat("                         {0} {1} ({2}){3}", customer.ZIPCode.Trim(), customer.City.Trim(), customer.Province, Environment.NewLine);
                sbAnag.AppendFormat("   eMail               : {0}{1}", customer.EMail.Trim(), Environment.NewLine);
                sbAnag.AppendFormat("   Telefono / Fax      : {0}-{1} / {2}-{3}{4}", customer.PrefixTelephone.Trim(), customer.Telephone, customer.PrefixFax.Trim(), customer.Fax, Environment.NewLine);
                sbAnag.AppendFormat("   P.IVA/Codice Fiscale: {0} / {1}{2}", customer.VAT.Trim(), customer.FiscalCode, Environment.NewLine);
            }
            catch { }
        }

        /// <summary>
        /// There is no call that turns the end date off again. Only a new control instance starts
        /// without it.
        /// </summary>
        public void ViewEndDate()
        {
            viewEndDate = true;
        }

        /// <summary>
        /// Setting Enabled on the UserControl also disables the child text box, since WinForms
        /// child controls follow their parent's enabled state.
        /// </summary>
        public void SetEnable(bool enable)
        {
            this.Enabled = enable;
        }
	}
}
