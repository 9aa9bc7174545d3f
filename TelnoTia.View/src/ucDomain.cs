/*
 * Builds a tree view of licence data and turns its nodes back into search keys. The Domain setter
 * turns a flat list of DomainInfo rows into domain, group, customer and package nodes, in one of
 * two layouts chosen by typeView, and stores each node's keys in its Name and Tag strings.
 * getDomainValues and getDomainValues2 decode those strings into a KeySearch that selection,
 * export and the pruning helpers all use, so build and decoder must agree for the current
 * typeView. Export raises one event per package node and writes nothing itself; the Products
 * setter sets package icons by end date. SOLROTIA_OnlySLB must be set before Domain, and any
 * Domain rebuild resets package icons until a different Products list is assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using SOLROTIA.Common;
using TelnoTia.Model;
using TelnoTia.View.Properties;
using SOLROTIA.Plugin;

namespace TelnoTia.View
{
    public partial class ucDomain : UserControl
    {
        /// <summary>
        /// Image indexes into imageListTreeView, in the key order the designer sets: 0
        /// server_network, 1 cubes, 3 cube_green, 4 box_tall, 5 cubes_green, 6 box_tall_gray, 7
        /// warning, 8 stop. Reordering the designer keys changes which icon each node kind shows.
        /// </summary>
        private const int NODE_ROOT = 0;
        private const int NODE_GROUP = 1;
        private const int NODE_CUSTOMER = 3;
        private const int NODE_PACKAGE = 4;
        private const int NODE_GROUP_SLB = 5;
        private const int NODE_PACKAGE_DISABLE = 6;
        private const int NODE_PACKAGE_END_DATE_WARNING = 7;
        private const int NODE_PACKAGE_END_DATE = 8;

        private Boolean isPresentSLB = false;
        /// <summary>
        /// typeView picks the layout for the next build and for the decoder: 0 is domain &gt; group
        /// &gt; customer &gt; package, 1 is domain &gt; group &gt; package &gt; customer.
        /// typeViewCurrent is the layout the tree was last built with.
        /// </summary>
        int typeView = 0, typeViewCurrent;
        private TimeSpan tsEndDateWarning;
        /// <summary>
        /// The list behind the last rebuild, returned by Domain.
        /// </summary>
        private List<DomainInfo> domainInfo = null;
        private List<ProductsInfo> productsInfo = null;
        private bool solrotia_OnlySLB = false;
        private bool isEndDate = false;


        #region Event

        /// <summary>
        /// Raised from treeViewDomain_AfterSelect with the decoded node keys plus isPresentSLB. The
        /// On method does nothing when there are no subscribers.
        /// </summary>
        public event ucDomain_After_Select_Handler SOLROTIA_ucDomain_After_Select;
        protected virtual void OnSOLROTIA_ucDomain_After_Select(ucDomain_After_Select_EventArgs e)
        {
            if (SOLROTIA_ucDomain_After_Select != null)
                SOLROTIA_ucDomain_After_Select(this, e);
        }

        /// <summary>
        /// Raised right after the KeySearch event, carrying the selected TreeNode itself.
        /// </summary>
        public event ucDomain_After_Select_Node_Handler SOLROTIA_ucDomain_After_Select_Node;
        protected virtual void OnSOLROTIA_ucDomain_After_Select_Node(ucDomain_After_Select_Node_EventArgs e)
        {
            if (SOLROTIA_ucDomain_After_Select_Node != null)
                SOLROTIA_ucDomain_After_Select_Node(this, e);
        }

        /// <summary>
        /// Raised once for each package-level node during export, carrying that node's keys and the
        /// target file path. The control writes nothing to that path itself.
        /// </summary>
        public event ucDomain_After_Export_Handler SOLROTIA_ucDomain_After_Export;
        protected virtual void OnSOLROTIA_ucDomain_After_Export(ucDomain_After_Export_EventArgs e)
        {
            if (SOLROTIA_ucDomain_After_Export != null)
                SOLROTIA_ucDomain_After_Export(this, e);
        }
        #endregion


        /// <summary>
        /// InitializeTreeView must follow InitializeComponent, because the designer creates the
        /// image list. tsEndDateWarning is read once here, and only its Days part is used later.
        /// </summary>
        public ucDomain()
        {
            InitializeComponent();
            InitializeTreeView();
            tsEndDateWarning = new Constants().TsEndDateWarning;
        }

        /// <summary>
        /// Assigning rebuilds the tree only when the layout changed or the rows differ from the
        /// stored list. A different list object with equal rows counts as equal: the tree stays as
        /// it is and the stored reference is not replaced, so the getter keeps returning the
        /// earlier list. Assigning null where a list was stored counts as a change and leaves an
        /// empty tree.
        /// </summary>
        [Browsable(false)]
        public List<DomainInfo> Domain
        {
            get { return domainInfo; }
            set
            {
                bool isEqual = false;
                List<DomainInfo> _domainInfo = value;
                if (domainInfo != _domainInfo || typeViewCurrent != typeView)
                {
                    isEqual = false;
                    if (domainInfo != null && _domainInfo != null && domainInfo.Count == _domainInfo.Count)
                    {
                        int equalCount = 0;
                        // Rows are compared by position on seven fields, so order matters. [A,B]
                        // against [B,A] gives equalCount 0 of 2 and forces a rebuild. Fields
                        // outside these seven, such as group or package descriptions or
                        // IsGroupBoss, are not compared, so a change made only there is not shown.
                        for (int i = 0; i < domainInfo.Count; i++)
                        {
                            if (_domainInfo[i].DomainCode == domainInfo[i].DomainCode
                                && _domainInfo[i].GroupCode == domainInfo[i].GroupCode
                                && _domainInfo[i].CustomerCode == domainInfo[i].CustomerCode
                                && _domainInfo[i].CustomerProductLicenseGUID == domainInfo[i].CustomerProductLicenseGUID
                                && _domainInfo[i].PackageCode == domainInfo[i].PackageCode
                                && _domainInfo[i].License == domainInfo[i].License
                                && _domainInfo[i].CustomerDescription == domainInfo[i].CustomerDescription)
                            {
                                equalCount++;
                            }
                        }
                        if (equalCount == domainInfo.Count)
                        {
                            isEqual = true;
                        }
                    }
                    if (!isEqual || typeViewCurrent != typeView)
                    {
                        domainInfo = value;
                        // Only the values 0 and 1 build a tree. Both build methods clear the tree
                        // first, so the previous nodes and selection are gone.
                        if (typeView == 0)
                            UpdateDomain();
                        if (typeView == 1)
                            UpdateDomain2();
                        // Recorded so that, after the toggle button flips typeView, reassigning
                        // the same list still passes the check above and rebuilds.
                        typeViewCurrent = typeView;
                        // solrotia_OnlySLB is read only here and during the build, so it has to be set
                        // before Domain is assigned. Empty group nodes are pruned first, then
                        // placeholders are added under the first root only.
                        if (solrotia_OnlySLB)
                        {
                            DeleteNodeDomain(treeViewDomain.Nodes);
                            if (treeViewDomain.Nodes.Count > 0)
                            {
                                AddEmptyPackage(treeViewDomain.Nodes[0]);
                                treeViewDomain.SelectedNode = treeViewDomain.Nodes[0];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reference check only. Reassigning the same list after a Domain rebuild does not restore
        /// the package icons.
        /// </summary>
        public List<ProductsInfo> Products
        {
            get { return productsInfo; }
            set
            {
                if (productsInfo != value)
                {
                    productsInfo = value;
                    // Icons are recomputed only when the warning span is non-zero. isEndDate is
                    // cleared first, so afterwards it is true only if some package in the current
                    // tree is expired or inside the warning window.
                    if (tsEndDateWarning.Days != 0) 
                    {
                        isEndDate = false;
                        updateProductImage(treeViewDomain.Nodes);
                    }
                }
            }
        }

        /// <summary>
        /// Changing this alone leaves the shown tree as it is. It takes effect at the next rebuild,
        /// from a new Domain list or from the toggle button.
        /// </summary>
        public bool SOLROTIA_OnlySLB
        {
            get { return solrotia_OnlySLB; }
            set { solrotia_OnlySLB = value; }
        }
        /// <summary>
        /// Set to true by getProductImage and cleared by the Products setter before it recomputes
        /// icons. The public setter lets a caller clear it as well.
        /// </summary>
        public bool IsEndDate
        {
            get { return isEndDate; }
            set { isEndDate = value; }
        }

        /// <summary>
        /// Every ImageIndex set by the build methods and by the placeholders refers to this list.
        /// </summary>
        private void InitializeTreeView()
        {
            treeViewDomain.ImageList = imageListTreeView;
        }

        /// <summary>
        /// Expands every node in either layout. The toggle button also calls ExpandAll after its
        /// rebuild.
        /// </summary>
        public void setExpandAll()
        {
            treeViewDomain.ExpandAll();
        }

        /// <summary>
        /// For each direct child of the given node that decodes as Gruppo with licence NC, adds
        /// grey placeholders to that group's C customers. In the second layout a group's children
        /// are always level-2 packages, and getDomainValues2 reports those as Pacchetto.
        /// GetPackagePrimary therefore finds no customer nodes there and adds nothing.
        /// </summary>
        private void AddEmptyPackage(TreeNode domainNode)
        {
            foreach (TreeNode nodeGroup in domainNode.Nodes)
            {
                SOLROTIA.Common.KeySearch nodeSelected = getDomainValues(nodeGroup);
                if (nodeSelected.levelType == LevelType.Gruppo && nodeSelected.license == LicenseType.NC)
                {
                    GetPackagePrimary(nodeGroup);
                }
            }
        }
        /// <summary>
        /// Entry point for a whole collection. The top-level nodes themselves are never given a
        /// package icon; only their descendants are.
        /// </summary>
        private void updateProductImage(TreeNodeCollection root) {
        
            foreach (TreeNode node in root)
                updateProductImage(node);
        }

        /// <summary>
        /// Picks a package icon by licence GUID: box_tall by default, stop once now is past
        /// EndDate, and warning when now lies between EndDate plus tsEndDateWarning.Days and
        /// EndDate. That window exists only for a negative Days: with -30, a product ending in 10
        /// days is inside it and one ending in 40 days is not. Without a Products list every
        /// package keeps box_tall.
        /// </summary>
        private int getProductImage(Guid pGUID) {
            int img = NODE_PACKAGE;
            if (productsInfo != null) {
                ProductsInfo product = productsInfo.Find(delegate(ProductsInfo sk)
                {
                    return sk.CustomerProductLicenseGUID == pGUID;
                });
                if (System.DateTime.Now > product.EndDate)
                {
                    img = NODE_PACKAGE_END_DATE;
                    isEndDate = true;
                }

                // This test and the one above cannot both hold: the first needs now after EndDate,
                // this one needs now at or before it. Either match sets isEndDate.
                if ( System.DateTime.Now >= product.EndDate.AddDays(tsEndDateWarning.Days) && System.DateTime.Now <= product.EndDate )
                {
                    img = NODE_PACKAGE_END_DATE_WARNING;
                    isEndDate = true;
                }
            }

            return img;
        }

        /// <summary>
        /// Sets the icon of each direct child that decodes as a package, then recurses into every
        /// child through the collection overload, so every node below root is checked once. Only
        /// the two image indexes change; Name and Tag stay as built.
        /// </summary>
        private void updateProductImage(TreeNode root)
        {
            if (root.Nodes != null && root.Nodes.Count > 0)
            {
                TreeNodeCollection nodes = root.Nodes;
                for (int r = 0; r < nodes.Count; r++)
                {
                    SOLROTIA.Common.KeySearch nodeSelected = getDomainValues(nodes[r]);

                    if (nodeSelected.levelType == LevelType.Pacchetto)
                    {
                        nodes[r].SelectedImageIndex = getProductImage(nodeSelected.customerProductLicenseGUID);
                        nodes[r].ImageIndex =  nodes[r].SelectedImageIndex;              
                    }
                }
                // The recursion goes through each child, including package nodes. In the second
                // layout this reaches customer nodes, which the decoder also reports as packages.
                updateProductImage(root.Nodes);
            }
        }


        /// <summary>
        /// Compares the NC packages directly under a group with the packages of each of its C
        /// customers, matching on package code. The customer gets a disabled copy of every NC
        /// package it lacks. Example: the group holds packages A and B and a customer holds only A,
        /// so the customer gains a grey child with B's text.
        /// </summary>
        private void GetPackagePrimary(TreeNode customerPrimaryNode)
        {
            List<TreeNode> pkgSlNode = new List<TreeNode>();
            List<TreeNode> pkgPrimaryNode = new List<TreeNode>();
            foreach (TreeNode pkg in customerPrimaryNode.Nodes)
            {
                SOLROTIA.Common.KeySearch nodeSelected = getDomainValues(pkg);
                if (nodeSelected.levelType == LevelType.Pacchetto && nodeSelected.license == LicenseType.NC)
                {
                    pkgPrimaryNode.Add(pkg);
                }
            }

            // Placeholders go into customerSLNode's own collection, not the one being enumerated
            // here, so this loop is undisturbed. pkgSlNode is filled before any add, so two NC
            // packages that share a code but not a GUID both produce a placeholder.
            foreach (TreeNode customerSLNode in customerPrimaryNode.Nodes)
            {
                SOLROTIA.Common.KeySearch nodeSelected = getDomainValues(customerSLNode);
                if (nodeSelected.levelType == LevelType.Gruppo && nodeSelected.license == LicenseType.C)
                {
                    pkgSlNode = new List<TreeNode>();
                    foreach (TreeNode pkg in customerSLNode.Nodes)
                    {
                        SOLROTIA.Common.KeySearch nodeS = getDomainValues(pkg);
                        if (nodeS.levelType == LevelType.Pacchetto && nodeS.license == LicenseType.C)
                        {
                            pkgSlNode.Add(pkg);
                        }
                    }
                    foreach (TreeNode pp in pkgPrimaryNode)
                    {
                        bool inSl = false;
                        SOLROTIA.Common.KeySearch pkgPnode = getDomainValues(pp);
                        foreach (TreeNode ss in pkgSlNode)
                        {
                            SOLROTIA.Common.KeySearch pkgSnode = getDomainValues(ss);
                            if (pkgPnode.packageCode == pkgSnode.packageCode)
                            {
                                inSl = true;
                                break;
                            }
                        }
                        if (!inSl)
                        {
                            // Name and Tag carry Guid.Empty in place of a licence GUID. Decoding
                            // the placeholder gives that GUID and the real package code, and
                            // export treats it as a package.
                            TreeNode tp = customerSLNode.Nodes.Add(String.Format("{0}|{1}", Guid.Empty.ToString(), pkgPnode.packageCode), String.Format("{0}", pp.Text), NODE_PACKAGE_DISABLE);
                            tp.SelectedImageIndex = NODE_PACKAGE_DISABLE;
                            tp.Tag = LevelType.Pacchetto.ToString() + "|" + String.Format("{0}|{1}", Guid.Empty.ToString(), pkgPnode.packageCode);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Visits only the top-level nodes. The TreeNode overload then inspects only their direct
        /// children, so only level-1 nodes can be pruned.
        /// </summary>
        private void DeleteNodeDomain(TreeNodeCollection root)
        {
            foreach (TreeNode node in root)
            {
                DeleteNodeDomain(node);
            }
        }
        /// <summary>
        /// Removes each direct child that decodes as Gruppo and has no children. Level-1 nodes
        /// built from non-boss rows decode as SLB and are kept even when empty. Candidates are
        /// collected first because removing inside the index loop would shift later nodes past r.
        /// </summary>
        private void DeleteNodeDomain(TreeNode root)
        {
            TreeNodeCollection nodes = root.Nodes;
            List<TreeNode> nodeForRemove = new List<TreeNode>();
            for (int r = 0; r < nodes.Count; r++)
            {
                if (getDomainValues(nodes[r]).levelType == LevelType.Gruppo && nodes[r].Nodes.Count == 0)
                {
                    nodeForRemove.Add(nodes[r]);
                }
            }
            foreach (TreeNode rn in nodeForRemove)
            {
                // These nodes belong to root, not to the top-level collection.
                // TreeNodeCollection.Remove detaches the node from whichever parent holds it, so
                // calling it on the tree's root collection still removes them.
                treeViewDomain.Nodes.Remove(rn);
            }
            nodeForRemove = null;
        }

        /// <summary>
        /// Selects the first node anywhere in the tree whose Name equals the row's
        /// "GUID|PackageCode" key. This raises AfterSelect and both selection events. In the second
        /// layout a package Name keeps the GUID of the first row that created it, so a row with
        /// another GUID for the same code finds nothing and the selection stays as it was.
        /// </summary>
        public void UpdateSelectedNodeDomain(DomainInfo updateDomainInfo)
        {
            string domainTmp = updateDomainInfo.CustomerProductLicenseGUID.ToString()
                               + "|"
                               + updateDomainInfo.PackageCode;
                
            TreeNode[] findinDomain = treeViewDomain.Nodes.Find(domainTmp, true);

            if (findinDomain.Length > 0)
            {
                treeViewDomain.SelectedNode = findinDomain[0];
            }
        }


        /// <summary>
        /// Matches on both Name and FullPath, so the argument need not belong to the current tree.
        /// Nodes sharing a Name, such as one customer code under several groups, are told apart by
        /// their text path. If nothing matches, the selection is unchanged.
        /// </summary>
        public void UpdateSelectedNodeDomain(TreeNode treeNodeSelected)
        {
            TreeNode[] foundNodes = treeViewDomain.Nodes.Find(treeNodeSelected.Name, true);
            foreach (TreeNode node in foundNodes)
            {
                if (node.FullPath == treeNodeSelected.FullPath)
                {
                    treeViewDomain.SelectedNode = node;
                    return;
                }
            }

            return;
        }

        /// <summary>
        /// Builds the first layout: one root per DomainCode, then groups keyed by GroupCode,
        /// customers keyed by CustomerCode and packages keyed by "GUID|PackageCode". Boss rows put
        /// their packages straight under the group and create no customer node; other rows go under
        /// a customer. Each level is looked up by Name among direct children before adding, so
        /// repeated codes reuse one node, and the first row to reach a group decides its icon and
        /// Tag.
        /// </summary>
        private void UpdateDomain()
        {
            
            TreeNode licenseCurrentNode = new TreeNode();
            TreeNode totalCurrentNode = new TreeNode();
            TreeNode pacchettoCurrentNode = new TreeNode();            
            TreeNode[] foundNodes = null;
            

            // Reset on every build and set by any SLB row, so the flag sent with selection and
            // export events describes only the current list.
            isPresentSLB = false;
            treeViewDomain.Nodes.Clear();
            if (Domain != null)
            {
                // The loop variable shadows the domainInfo field; inside the loop it is the
                // current row.
                foreach (DomainInfo domainInfo in Domain)
                {
                    TreeNode nodeDomain = new TreeNode();
                    TreeNode nodeGroup = new TreeNode();
                    TreeNode nodeCustomer = new TreeNode();
                    TreeNode[] nodeCurrent = null;
                    
                    nodeDomain = new TreeNode();
                    
                    foundNodes = treeViewDomain.Nodes.Find(domainInfo.DomainCode.ToString(), false);
                    if (foundNodes.Length == 0)
                    {
                        nodeDomain = treeViewDomain.Nodes.Add(domainInfo.DomainCode.ToString(), domainInfo.DomainDescription, NODE_ROOT);
                        nodeDomain.SelectedImageIndex = NODE_ROOT;
                        nodeDomain.Tag = LevelType.Dominio.ToString();
                        nodeDomain.Expand();
                    }
                    else
                    {
                        nodeDomain = foundNodes[0];
                    }
                    if (domainInfo.License == LicenseType.SLB) { isPresentSLB = true; }
                    // SLB rows add no nodes in either view. They only set isPresentSLB and, with
                    // solrotia_OnlySLB, let NC rows that share their CustomerProductLicenseGUID
                    // through.
                    if (domainInfo.License != LicenseType.SLB)
                    {
                        String groupCode = null;
                        String groupDescription = null;

                        // For a boss group the Tag becomes "Gruppo|GroupCode|License";
                        // getDomainValues reads the second field as customerCode and the third as
                        // the licence. Example: group 12 gives "Gruppo|12|" followed by the
                        // licence name.
                        groupCode = String.Format("{0}|{1}", domainInfo.GroupCode.ToString(), domainInfo.License.ToString());
                        groupDescription = String.Format("{0}", domainInfo.GroupDescription);
                        foundNodes = nodeDomain.Nodes.Find(domainInfo.GroupCode.ToString(), false);
                        if (foundNodes.Length == 0)
                        {
                            // Non-boss rows get the cubes_green icon and an "SLB|GroupCode" Tag.
                            // That Tag decodes as LevelType.SLB and has no licence field.
                            if (domainInfo.IsGroupBoss)
                            {
                                nodeGroup = nodeDomain.Nodes.Add(domainInfo.GroupCode.ToString(), groupDescription, NODE_GROUP);
                                nodeGroup.SelectedImageIndex = NODE_GROUP;
                                nodeGroup.Tag = LevelType.Gruppo.ToString() + "|" + groupCode;
                            }
                            else 
                            {
                                nodeGroup = nodeDomain.Nodes.Add(domainInfo.GroupCode.ToString(), groupDescription, NODE_GROUP_SLB);
                                nodeGroup.SelectedImageIndex = NODE_GROUP_SLB;
                                nodeGroup.Tag = LevelType.SLB.ToString() + "|" + domainInfo.GroupCode.ToString();
                            }
                            nodeGroup.Expand();
                        }
                        else
                        {
                            nodeGroup = foundNodes[0];
                        }

                        String customerCode = null;
                        string customerDescription = null;
                        customerCode = String.Format("{0}|{1}", domainInfo.CustomerCode.ToString(), domainInfo.License.ToString());
                        customerDescription = String.Format("{0} (Licenza : {1})", domainInfo.CustomerDescription, domainInfo.License.ToString());
                        // Boss rows reuse a customer if one is found but never create one.
                        // nodeCustomer then stays a detached node, and the boss branch below does
                        // not use it.
                        nodeCurrent = nodeGroup.Nodes.Find(domainInfo.CustomerCode.ToString(), false);
                        if (nodeCurrent.Length == 0)
                        {

                            if (!domainInfo.IsGroupBoss)
                            {
                                nodeCustomer = nodeGroup.Nodes.Add(domainInfo.CustomerCode.ToString(), customerDescription, NODE_CUSTOMER);
                                nodeCustomer.SelectedImageIndex = NODE_CUSTOMER;
                                nodeCustomer.Tag = LevelType.Gruppo.ToString() + "|" + customerCode;
                            }
                        }
                        else
                        {
                            nodeCustomer = nodeCurrent[0];
                        }
                        bool isComment = true;
                        // With solrotia_OnlySLB, an NC row is kept only when the search finds an SLB
                        // row with the same CustomerProductLicenseGUID. Other licence types are
                        // always kept.
                        if (solrotia_OnlySLB && domainInfo.License == LicenseType.NC)
                        {
                            isComment = false;
                            if (Domain.Find(delegate(DomainInfo skSLB) {
                            return skSLB.License == LicenseType.SLB && skSLB.CustomerProductLicenseGUID == domainInfo.CustomerProductLicenseGUID;
                            } ) is DomainInfo) {
                                isComment = true;
                                }
                        }
                        if (isComment) {
                        String packageCode = null;
                        String packageDescription = null;
                        // The key includes the licence GUID, so one PackageCode under one parent
                        // appears once per GUID. Only an exact repeat of both GUID and code is
                        // merged. The first-layout decoder reads package keys from the Name, not
                        // from the Tag.
                        packageCode = String.Format("{0}|{1}", domainInfo.CustomerProductLicenseGUID.ToString(), domainInfo.PackageCode);
                        packageDescription = String.Format("{0}", domainInfo.PackageDescription);
                        if (!domainInfo.IsGroupBoss)
                        {
                            foundNodes = nodeCustomer.Nodes.Find(packageCode, false);
                            if (foundNodes.Length == 0)
                            {
                                pacchettoCurrentNode = nodeCustomer.Nodes.Add(packageCode, packageDescription, NODE_PACKAGE);
                                pacchettoCurrentNode.SelectedImageIndex = NODE_PACKAGE;
                                pacchettoCurrentNode.Tag = LevelType.Pacchetto.ToString() + "|" + String.Format("{0}|{1}", domainInfo.CustomerProductLicenseGUID.ToString(), domainInfo.PackageCode);
                            }
                        }
                        else
                        {
                            foundNodes = nodeGroup.Nodes.Find(packageCode, false);
                            if (foundNodes.Length == 0)
                            {
                                pacchettoCurrentNode = nodeGroup.Nodes.Add(packageCode, packageDescription, NODE_PACKAGE);
                                pacchettoCurrentNode.SelectedImageIndex = NODE_PACKAGE;
                                pacchettoCurrentNode.Tag = LevelType.Pacchetto.ToString() + "|" + String.Format("{0}|{1}", domainInfo.CustomerProductLicenseGUID.ToString(), domainInfo.PackageCode);
                            }
                        }
                    }
                }
            }
        }
        }

        /// <summary>
        /// Builds the second layout in three passes over Domain: groups first, then packages under
        /// groups, then customers under packages. Only one root is made, from the first row's code
        /// and description, and every group goes under it whatever its DomainCode. Passes two and
        /// three find the group again by GroupCode, so they depend on pass one having created it.
        /// </summary>
        private void UpdateDomain2()
        {
            TreeNode nodeDomain = new TreeNode();
            TreeNode nodeGroup = new TreeNode();
            TreeNode nodeCustomer = new TreeNode();
            TreeNode nodePackage = new TreeNode();
            TreeNode[] nodeCurrent = null;
            StringBuilder groupCode = null;
            StringBuilder groupDescription = null;
            StringBuilder packageCode = null;
            StringBuilder packageDescription = null;
            StringBuilder customerCode = null;
            StringBuilder customerDescription = null;

            isPresentSLB = false;
            treeViewDomain.Nodes.Clear();
            if ((Domain != null) && (Domain.Count > 0))
            {
                nodeDomain = treeViewDomain.Nodes.Add(Domain[0].DomainCode.ToString(), Domain[0].DomainDescription, NODE_ROOT);
                nodeDomain.SelectedImageIndex = NODE_ROOT;
                nodeDomain.Tag = LevelType.Dominio.ToString();
                nodeDomain.Expand();
                foreach (DomainInfo domainInfo in Domain)
                {
                    if (domainInfo.License == LicenseType.SLB) { isPresentSLB = true; }
                    if (domainInfo.License != LicenseType.SLB)
                    {
                        groupCode = new StringBuilder();
                        groupDescription = new StringBuilder();
                        groupCode.AppendFormat("{0}|{1}", domainInfo.GroupCode.ToString(), domainInfo.License.ToString());
                        groupDescription.AppendFormat("{0}", domainInfo.GroupDescription.ToString());
                        nodeCurrent = nodeDomain.Nodes.Find(domainInfo.GroupCode.ToString(), false);
                        
                        if (nodeCurrent.Length == 0)
                        {
                            if (domainInfo.IsGroupBoss)
                            {
                                nodeGroup = nodeDomain.Nodes.Add(domainInfo.GroupCode.ToString(), groupDescription.ToString(), NODE_GROUP);
                                nodeGroup.SelectedImageIndex = NODE_GROUP;
                                nodeGroup.Tag = LevelType.Gruppo.ToString() + "|" + groupCode.ToString();
                            }
                            else
                            {
                                nodeGroup = nodeDomain.Nodes.Add(domainInfo.GroupCode.ToString(), groupDescription.ToString(), NODE_GROUP_SLB);
                                nodeGroup.SelectedImageIndex = NODE_GROUP_SLB;
                                nodeGroup.Tag = LevelType.SLB.ToString() + "|" + domainInfo.GroupCode.ToString();
                            }
                            nodeGroup.Expand();
                        }
                        
                    }
                }

                // Applies the same SLB filter as the first layout, but here it affects only
                // package creation.
                bool isComment = true;
                foreach (DomainInfo domainInfo in Domain)
                {
                    if (domainInfo.License != LicenseType.SLB)
                    {
                        isComment = true;
                        if (solrotia_OnlySLB && domainInfo.License == LicenseType.NC)
                        {
                            isComment = false;
                            if (Domain.Find(delegate(DomainInfo skSLB)
                            {
                                return skSLB.License == LicenseType.SLB && skSLB.CustomerProductLicenseGUID == domainInfo.CustomerProductLicenseGUID;
                            }) is DomainInfo)
                            {
                                isComment = true;
                            }
                        }
                        if (isComment)
                        {
                            nodeCurrent = nodeDomain.Nodes.Find(domainInfo.GroupCode.ToString(), false);
                            if (nodeCurrent.Length > 0)
                            {
                                nodeGroup = nodeCurrent[0];
                                packageCode = new StringBuilder();
                                packageDescription = new StringBuilder();
                                packageCode.AppendFormat("{0}|{1}", domainInfo.CustomerProductLicenseGUID.ToString(), domainInfo.PackageCode);
                                packageDescription.AppendFormat("{0}", domainInfo.PackageDescription.ToString());
                                nodePackage = null;

                                if (nodeGroup != null && nodeGroup.Nodes != null)
                                {
                                    // Packages are merged per group on the PackageCode part of the
                                    // Name alone, so the Name keeps the first row's GUID. Example:
                                    // rows with GUIDs g1 and g2, both for package A in group 7,
                                    // give a single node "g1|A".
                                    foreach (TreeNode node in nodeGroup.Nodes)
                                    {
                                        if (node.Name.Split(new char[] { '|' })[1] == domainInfo.PackageCode)
                                        {
                                            nodePackage = node;
                                            break;
                                        }
                                    }
                                }
                                if (nodePackage == null)
                                {
                                    nodePackage = nodeGroup.Nodes.Add(packageCode.ToString(), packageDescription.ToString(), NODE_PACKAGE);
                                    nodePackage.SelectedImageIndex = NODE_PACKAGE;
                                    nodePackage.Tag = LevelType.Pacchetto.ToString() + "|" + packageCode.ToString();
                                }

                            }
                        }
                    }
                }
                
                // Third pass: each non-boss, non-SLB row adds a customer under the package in its
                // group with the same PackageCode. The SLB filter is not checked here, so a
                // filtered NC row still gets a customer whenever another row created that package.
                // When no such package exists, the row is skipped.
                foreach (DomainInfo domainInfo in Domain)
                {
                    if (domainInfo.License != LicenseType.SLB)
                    {
                        if (!domainInfo.IsGroupBoss)
                        {
                            nodeCurrent = nodeDomain.Nodes.Find(domainInfo.GroupCode.ToString(), false);
                            if (nodeCurrent.Length > 0)
                            {
                                nodeGroup = nodeCurrent[0];
                                packageCode = new StringBuilder();
                                packageCode.AppendFormat("{0}|{1}", domainInfo.CustomerProductLicenseGUID.ToString(), domainInfo.PackageCode);
                                nodePackage = null;
                                if (nodeGroup != null && nodeGroup.Nodes != null)
                                {
                                    foreach (TreeNode node in nodeGroup.Nodes)
                                    {
                                        if (node.Name.Split(new char[] { '|' })[1] == domainInfo.PackageCode)
                                        {
                                            nodePackage = node;
                                            break;
                                        }
                                    }
                                }
                                if (nodePackage != null)
                                {
                                    customerCode = new StringBuilder();
                                    customerDescription = new StringBuilder();

                                    customerCode.AppendFormat("{0}|{1}", domainInfo.CustomerCode.ToString(), domainInfo.License.ToString());
                                    customerDescription.AppendFormat("{0} (Licenza : {1})", domainInfo.CustomerDescription.ToString(), domainInfo.License.ToString());

                                    // Added without a lookup, so a customer repeated on several
                                    // rows for the same package appears once per row.
                                    TreeNode nodeCustomerCurrent = nodePackage.Nodes.Add(domainInfo.CustomerCode.ToString(), customerDescription.ToString(), NODE_CUSTOMER);
                                    nodeCustomerCurrent.SelectedImageIndex = NODE_CUSTOMER;
                                    // The Tag is "Gruppo|CustomerCode|License|GUID|PackageCode"
                                    // with the row's own GUID. getDomainValues2 reads level-3 keys
                                    // from this Tag, so each customer keeps its own licence GUID
                                    // even when the package Name holds another.
                                    nodeCustomerCurrent.Tag = LevelType.Gruppo.ToString() + "|" + customerCode.ToString() + "|" + packageCode.ToString();

                                }
                            }
                        }
                    }
                }
            }
            groupCode = null;
            groupDescription = null;
            packageCode = null;
            packageDescription = null;
            customerCode = null;
            customerDescription = null;
            nodeDomain = null;
            nodeGroup = null;
            nodeCustomer = null;
            nodePackage = null;
            nodeCurrent = null;
        
        }

        /// <summary>
        /// Raises the KeySearch event before the node event. Both fire for clicks and for every
        /// SelectedNode assignment made in this control.
        /// </summary>
        private void treeViewDomain_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode currentNode = e.Node;
            int currentLevel = currentNode.Level;
            SOLROTIA.Common.KeySearch nodeSelected = getDomainValues(currentNode);
            nodeSelected.isPresentSLB = isPresentSLB;
            OnSOLROTIA_ucDomain_After_Select(new ucDomain_After_Select_EventArgs(nodeSelected));
            OnSOLROTIA_ucDomain_After_Select_Node(new ucDomain_After_Select_Node_EventArgs(currentNode));
        }

        /// <summary>
        /// Rebuilds a KeySearch from a node's Level, Name and Tag for the first layout, and hands
        /// other layouts to getDomainValues2. Codes come from Names through Convert.ToInt32, so a
        /// non-numeric code throws FormatException. Fields a level does not set keep their
        /// KeySearch defaults.
        /// </summary>
        private SOLROTIA.Common.KeySearch getDomainValues(TreeNode currentNode)
        {
            // Uses typeView, not typeViewCurrent. The toggle button rebuilds right after flipping
            // it, so the two agree once the Domain setter returns.
            if (typeView != 0)
                return getDomainValues2(currentNode);

            string[] tagValues = null;
            string[] tagValuesCurrentNode = null;
            SOLROTIA.Common.KeySearch nodeSelected = new SOLROTIA.Common.KeySearch();
            int currentLevel = currentNode.Level;

            if (currentLevel == 0)
            {
                nodeSelected.domainCode = Convert.ToInt32(currentNode.Name);
                nodeSelected.levelType = LevelType.Dominio;
            }
            
            if (currentLevel == 1)
            {
                nodeSelected.domainCode = Convert.ToInt32(currentNode.Parent.Name);
                // A level-1 Tag is either "SLB|GroupCode" or "Gruppo|GroupCode|License". In the
                // Gruppo case the group code also ends up as customerCode.
                tagValuesCurrentNode = currentNode.Tag.ToString().Split(new char[] { '|' });
                if (tagValuesCurrentNode[0] == LevelType.SLB.ToString())
                {
                    nodeSelected.levelType = LevelType.SLB;
                    nodeSelected.groupCode = Convert.ToInt32(currentNode.Name);
                }
                if (tagValuesCurrentNode[0] == LevelType.Gruppo.ToString())
                {
                    nodeSelected.levelType = LevelType.Gruppo;
                    nodeSelected.groupCode = Convert.ToInt32(currentNode.Name);
                    nodeSelected.customerCode = Convert.ToInt32(tagValuesCurrentNode[1]);
                    // Only the texts "P", "SL" and "SLB" map to a licence. Any other third field
                    // leaves license at its default.
                    switch (tagValuesCurrentNode[2])
                    {
                        case "P": nodeSelected.license = LicenseType.NC; break;
                        case "SL": nodeSelected.license = LicenseType.C; break;
                        case "SLB": nodeSelected.license = LicenseType.SLB; break;
                    }

                }
            }

            if (currentLevel == 2)
            {
                nodeSelected.domainCode = Convert.ToInt32(currentNode.Parent.Parent.Name);
                tagValuesCurrentNode = currentNode.Tag.ToString().Split(new char[] { '|' });
                if (tagValuesCurrentNode[0] == LevelType.Gruppo.ToString())
                {
                    nodeSelected.levelType = LevelType.Gruppo;
                    nodeSelected.groupCode = Convert.ToInt32(currentNode.Parent.Name);
                    nodeSelected.customerCode = Convert.ToInt32(tagValuesCurrentNode[1]);
                    switch (tagValuesCurrentNode[2])
                    {
                        case "P": nodeSelected.license = LicenseType.NC; break;
                        case "SL": nodeSelected.license = LicenseType.C; break;
                        case "SLB": nodeSelected.license = LicenseType.SLB; break;
                    }
                }

                // Boss packages sit at level 2 under the group. groupCode and customerCode both
                // come from the group's Name, and the licence from the third field of the group's
                // Tag.
                if (tagValuesCurrentNode[0] == LevelType.Pacchetto.ToString())
                {
                    nodeSelected.levelType = LevelType.Pacchetto;
                    nodeSelected.groupCode = Convert.ToInt32(currentNode.Parent.Name);
                    nodeSelected.customerCode = Convert.ToInt32(currentNode.Parent.Name);
                    tagValues = currentNode.Parent.Tag.ToString().Split(new char[] { '|' });
                    nodeSelected.customerProductLicenseGUID = new Guid(currentNode.Name.Split(new char[] { '|' })[0]);
                    nodeSelected.packageCode = currentNode.Name.Split(new char[] { '|' })[1];
                    switch (tagValues[2])
                    {
                        case "P": nodeSelected.license = LicenseType.NC; break;
                        case "SL": nodeSelected.license = LicenseType.C; break;
                        case "SLB": nodeSelected.license = LicenseType.SLB; break;
                    }
                }
            }
            // Level 3 is always a package under a customer. Domain, group and customer codes come
            // from the three ancestors' Names, and the licence from the customer's Tag. Example:
            // Name "g|A" under customer 40, group 12 and domain 1 gives codes 1, 12 and 40 and
            // package A.
            if (currentLevel == 3)
            {
                nodeSelected.levelType = LevelType.Pacchetto;
                nodeSelected.domainCode = Convert.ToInt32(currentNode.Parent.Parent.Parent.Name);
                nodeSelected.groupCode = Convert.ToInt32(currentNode.Parent.Parent.Name);
                nodeSelected.customerCode = Convert.ToInt32(currentNode.Parent.Name);
                nodeSelected.customerProductLicenseGUID = new Guid(currentNode.Name.Split(new char[] { '|' })[0]);
                nodeSelected.packageCode = currentNode.Name.Split(new char[] { '|' })[1];
                tagValues = currentNode.Parent.Tag.ToString().Split(new char[] { '|' });
                switch (tagValues[2])
                {
                    case "P": nodeSelected.license = LicenseType.NC; break;
                    case "SL": nodeSelected.license = LicenseType.C; break;
                    case "SLB": nodeSelected.license = LicenseType.SLB; break;
                }

            }
            return nodeSelected;
        }


        /// <summary>
        /// Decoder for the second layout. Level 2 is always a package and level 3 always a
        /// customer, but both report LevelType.Pacchetto, so icon updates and export treat customer
        /// nodes as packages too.
        /// </summary>
        private SOLROTIA.Common.KeySearch getDomainValues2(TreeNode currentNode)
        {
            string[] tagValues = null;
            string[] tagValuesCurrentNode = null;
            SOLROTIA.Common.KeySearch nodeSelected = new SOLROTIA.Common.KeySearch();
            int currentLevel = currentNode.Level;

            if (currentLevel == 0)
            {
                nodeSelected.domainCode = Convert.ToInt32(currentNode.Name);
                nodeSelected.levelType = LevelType.Dominio;
            }
            if (currentLevel == 1)
            {
                nodeSelected.domainCode = Convert.ToInt32(currentNode.Parent.Name);
                tagValuesCurrentNode = currentNode.Tag.ToString().Split(new char[] { '|' });
                if (tagValuesCurrentNode[0] == LevelType.SLB.ToString())
                {
                    nodeSelected.levelType = LevelType.SLB;
                    nodeSelected.groupCode = Convert.ToInt32(currentNode.Name);
                }
                if (tagValuesCurrentNode[0] == LevelType.Gruppo.ToString())
                {
                    nodeSelected.levelType = LevelType.Gruppo;
                    nodeSelected.groupCode = Convert.ToInt32(currentNode.Name);
                    nodeSelected.customerCode = Convert.ToInt32(tagValuesCurrentNode[1]);
                    switch (tagValuesCurrentNode[2])
                    {
                        case "P": nodeSelected.license = LicenseType.NC; break;
                        case "SL": nodeSelected.license = LicenseType.C; break;
                        case "SLB": nodeSelected.license = LicenseType.SLB; break;
                    }

                }
            }
            // The parent is the group, so groupCode and customerCode both take the group's code,
            // and the licence comes from the group's Tag.
            if (currentLevel == 2)
            {
                nodeSelected.domainCode = Convert.ToInt32(currentNode.Parent.Parent.Name);
                nodeSelected.levelType = LevelType.Pacchetto;
                nodeSelected.groupCode = Convert.ToInt32(currentNode.Parent.Name);
                nodeSelected.customerCode = Convert.ToInt32(currentNode.Parent.Name);
                tagValues = currentNode.Parent.Tag.ToString().Split(new char[] { '|' });
                nodeSelected.customerProductLicenseGUID = new Guid(currentNode.Name.Split(new char[] { '|' })[0]);
                nodeSelected.packageCode = currentNode.Name.Split(new char[] { '|' })[1];
                switch (tagValues[2])
                {
                    case "P": nodeSelected.license = LicenseType.NC; break;
                    case "SL": nodeSelected.license = LicenseType.C; break;
                    case "SLB": nodeSelected.license = LicenseType.SLB; break;
                }
            }
            if (currentLevel == 3)
            {
                tagValuesCurrentNode = currentNode.Tag.ToString().Split(new char[] { '|' });
                nodeSelected.levelType = LevelType.Pacchetto;
                nodeSelected.domainCode = Convert.ToInt32(currentNode.Parent.Parent.Parent.Name);
                nodeSelected.groupCode = Convert.ToInt32(currentNode.Parent.Parent.Name);
                nodeSelected.customerCode = Convert.ToInt32(tagValuesCurrentNode[1]);
                switch (tagValuesCurrentNode[2])
                {
                    case "P": nodeSelected.license = LicenseType.NC; break;
                    case "SL": nodeSelected.license = LicenseType.C; break;
                    case "SLB": nodeSelected.license = LicenseType.SLB; break;
                }
                // GUID and package code come from the customer's own Tag, so they reflect this
                // customer's licence rather than the GUID kept in the package Name.
                nodeSelected.customerProductLicenseGUID = new Guid(tagValuesCurrentNode[3]);
                nodeSelected.packageCode = tagValuesCurrentNode[4];
            }
            return nodeSelected;
        }


        /// <summary>
        /// Flips between the two layouts and reassigns the same list. The setter sees
        /// typeViewCurrent differ and rebuilds, including the SLB pruning. Package icons set from
        /// Products are not reapplied by this rebuild.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {

            if (typeView == 0)
            { typeView = 1; }
            else { typeView = 0; }
            this.Domain = this.Domain;
            treeViewDomain.ExpandAll();

        }

        private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }
        private void cmdExportDetails_Click(object sender, EventArgs e)
        {
            // Selecting the first root here raises AfterSelect and both selection events before
            // the dialog opens.
            if (treeViewDomain.SelectedNode == null && treeViewDomain.Nodes.Count > 0)
                treeViewDomain.SelectedNode = treeViewDomain.Nodes[0];

            if (treeViewDomain.SelectedNode != null)
            {
                TreeNode currentNode = treeViewDomain.SelectedNode;
                int currentLevel = currentNode.Level;
                SOLROTIA.Common.KeySearch nodeSelected = getDomainValues(currentNode);
                nodeSelected.isPresentSLB = isPresentSLB;
                FolderBrowserDialog fbd = new FolderBrowserDialog();
                fbd.Description = "Esportazione dei dati di licenza";
                fbd.ShowNewFolderButton = true;
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(fbd.SelectedPath);
                    if (directoryInfo.Exists)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        try
                        {
                            string fullNameExport = System.IO.Path.Combine(fbd.SelectedPath, "Licenza.txt");
                            // With any earlier file deleted, the existence check below means a
                            // subscriber wrote the file during this export.
                            if (System.IO.File.Exists(fullNameExport))
                            {
                                System.IO.File.Delete(fullNameExport);
                            }
                            // A package node exports alone. Any other node exports every
                            // package-level node in its subtree, and each event receives the same
                            // path.
                            if (nodeSelected.levelType == LevelType.Pacchetto)
                                OnSOLROTIA_ucDomain_After_Export(new ucDomain_After_Export_EventArgs(nodeSelected, fullNameExport));
                            else
                                PrintNodesNodesRecursive(treeViewDomain.SelectedNode, fullNameExport);

                            // Waits a fixed 1.5 seconds on the UI thread before checking for the
                            // file.
                            System.Threading.Thread.Sleep(1500);
                            Cursor.Current = Cursors.Default;
                            if (System.IO.File.Exists(fullNameExport))
                            {
                                // Process.Start with a file path opens the file in the program the
                                // shell associates with it.
                                System.Diagnostics.Process.Start(fullNameExport);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures from the delete, from subscribers or from opening the file
                            // are shown with Resources.String30 as the caption.
                            MessageBox.Show(this, ex.Message, Resources.String30, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            else
            {
                // Reached only when the tree has no nodes at all, since an empty selection was
                // filled above.
                MessageBox.Show(this, TelnoTia.View.Properties.Resources.String31, "");
            }

        }

        /// <summary>
        /// Pre-order walk: raises the export event for this node when it decodes as a package, then
        /// visits each descendant the same way. In the first layout the grey placeholders also
        /// decode as packages and are exported with an empty GUID.
        /// </summary>
        public void PrintNodesNodesRecursive(TreeNode currentNode, string fullNameExport)
        {

            SOLROTIA.Common.KeySearch nodeSelected = getDomainValues(currentNode);
            nodeSelected.isPresentSLB = isPresentSLB;
            int currentLevel = currentNode.Level;
            nodeSelected = getDomainValues(currentNode);
            nodeSelected.isPresentSLB = isPresentSLB;
            if (nodeSelected.levelType == LevelType.Pacchetto)
                OnSOLROTIA_ucDomain_After_Export(new ucDomain_After_Export_EventArgs(nodeSelected, fullNameExport));

            foreach (TreeNode n in currentNode.Nodes)
            {
                PrintNodesNodesRecursive(n, fullNameExport);
            }
        }

        /// <summary>
        /// Routes through cmdExportDetails_Click, so the menu and the toolbar button share one
        /// export path.
        /// </summary>
        private void esportazioneDettagliToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cmdExportDetails.PerformClick();
        }

        /// <summary>
        /// Only fills an empty selection. It does not move the selection to the node under the
        /// mouse, so the menu exports the node that was already selected.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            if (treeViewDomain.SelectedNode == null && treeViewDomain.Nodes.Count > 0)
                treeViewDomain.SelectedNode = treeViewDomain.Nodes[0];
        }



    }
}
