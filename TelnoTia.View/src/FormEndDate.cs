using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SOLROTIA.Plugin;
using TelnoTia.Model;

namespace TelnoTia.View
{
    /// <summary>
    /// Lists the products that are expired or inside the warning window before their end date,
    /// with the same rule as the marks of ucDomain.
    /// </summary>
    public class FormEndDate : Form
    {
        private List<DomainInfo> domain;
        private List<ProductsInfo> products;
        private int nrEndDate;
        private Label labelInfo;
        private ListView listViewEndDate;

        public FormEndDate()
        {
            InitializeComponent();
        }

        public List<DomainInfo> Domain
        {
            get { return domain; }
            // Both setters refill the list, so Domain and Products can be set in either order.
            set { domain = value; Fill(); }
        }
        public List<ProductsInfo> Products
        {
            get { return products; }
            set { products = value; Fill(); }
        }
        public int NrEndDate
        {
            get { return nrEndDate; }
            set { nrEndDate = value; }
        }

        private void Fill()
        {
            listViewEndDate.Items.Clear();
            if (products == null)
                return;
            // Only the whole days of the warning span are used.
            TimeSpan tsEndDateWarning = new Constants().TsEndDateWarning;
            foreach (ProductsInfo product in products)
            {
                string state = null;
                if (DateTime.Now > product.EndDate)
                    state = "Scaduto";
                // The window runs from EndDate plus Days up to EndDate, so it is non-empty only
                // when Days is zero or negative. With -30, a product ending on the 31st is "In
                // scadenza" from the 1st. The two states never overlap, since this one needs now
                // <= EndDate.
                if (DateTime.Now >= product.EndDate.AddDays(tsEndDateWarning.Days) && DateTime.Now <= product.EndDate)
                    state = "In scadenza";
                if (state == null)
                    continue;
                // Without a matching domain entry, the row falls back to the product's package and
                // customer codes.
                DomainInfo info = domain == null ? null : domain.Find(d => d.CustomerProductLicenseGUID == product.CustomerProductLicenseGUID);
                ListViewItem item = new ListViewItem(info != null ? info.PackageDescription : product.PackageCode);
                item.SubItems.Add(info != null ? info.CustomerDescription : product.CustomerCode.ToString());
                item.SubItems.Add(product.EndDate.ToShortDateString());
                item.SubItems.Add(state);
                listViewEndDate.Items.Add(item);
            }
            labelInfo.Text = string.Format("Prodotti scaduti o in scadenza: {0}", listViewEndDate.Items.Count);
        }

        private void InitializeComponent()
        {
            this.labelInfo = new Label();
            this.labelInfo.Dock = DockStyle.Top;
            this.labelInfo.Height = 24;
            this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.listViewEndDate = new ListView();
            this.listViewEndDate.Name = "listViewEndDate";
            this.listViewEndDate.View = System.Windows.Forms.View.Details;
            this.listViewEndDate.FullRowSelect = true;
            this.listViewEndDate.Dock = DockStyle.Fill;
            this.listViewEndDate.Columns.Add("Prodotto", 200);
            this.listViewEndDate.Columns.Add("Cliente", 200);
            this.listViewEndDate.Columns.Add("Data scadenza", 100);
            this.listViewEndDate.Columns.Add("Stato", 90);
            this.Text = "Scadenza delle licenze";
            this.ClientSize = new System.Drawing.Size(600, 300);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.Add(this.listViewEndDate);
            this.Controls.Add(this.labelInfo);
        }
    }
}
