using System;
using System.Windows.Forms;
using SOLROTIA.Common;

namespace TelnoTia.View
{
    #region Delegate

    public delegate void SOLROTIA_ToolStripItemClicked_Handler(object sender, SOLROTIA_ToolStripItemClicked_EventArgs e);
    public delegate void SOLROTIA_MethodExecute_Handler(object sender, SOLROTIA_MethodExecute_EventArgs e);
    public delegate void SOLROTIAMessageChangedHandler(object sender, SOLROTIAMessageChangedEventArgs e);
    public delegate void ucDomain_After_Select_Handler(object sender, ucDomain_After_Select_EventArgs e);
    public delegate void ucDomain_After_Select_Node_Handler(object sender, ucDomain_After_Select_Node_EventArgs e);
    public delegate void ucDomain_After_Export_Handler(object sender, ucDomain_After_Export_EventArgs e);

    #endregion

    /// <summary>
    /// A command of a view: the clicked tool-strip item, the view that raised it and the value it
    /// carries (a folder, a Settings object, certificate bytes, ... or null).
    /// </summary>
    public class SOLROTIA_ToolStripItemClicked_EventArgs : EventArgs
    {
        public SOLROTIA_ToolStripItemClicked_EventArgs(ToolStripItemClickedEventArgs solrotiaToolStripItem, object senderClass, object value)
        {
            this.SOLROTIAToolStripItem = solrotiaToolStripItem;
            this.SenderClass = senderClass;
            this.Value = value;
        }
        public ToolStripItemClickedEventArgs SOLROTIAToolStripItem { get; set; }
        public object SenderClass { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// Set instead of SOLROTIAToolStripItem when the command comes from another control; Value
        /// then holds "name|value".
        /// </summary>
        public EventArgs EArgs { get; set; }
    }

    /// <summary>
    /// A request of a view or form that the presenter carries out, named by Command.
    /// </summary>
    public class SOLROTIA_MethodExecute_EventArgs : EventArgs
    {
        public SOLROTIA_MethodExecute_EventArgs(object senderClass, string command, object value)
        {
            this.SenderClass = senderClass;
            this.Command = command;
            this.Value = value;
        }
        public object SenderClass { get; set; }
        public string Command { get; set; }
        public object Value { get; set; }
    }

    public class SOLROTIAMessageChangedEventArgs : EventArgs
    {
        public SOLROTIAMessageChangedEventArgs(string message)
        {
            this.Message = message;
        }
        public string Message { get; set; }
    }

    public class ucDomain_After_Select_EventArgs : EventArgs
    {
        public ucDomain_After_Select_EventArgs(KeySearch solrotiaKeySearch)
        {
            this.SOLROTIAKeySearch = solrotiaKeySearch;
        }
        public KeySearch SOLROTIAKeySearch { get; set; }
    }

    public class ucDomain_After_Select_Node_EventArgs : EventArgs
    {
        public ucDomain_After_Select_Node_EventArgs(TreeNode solrotiaTreeNodeSelect)
        {
            this.SOLROTIATreeNodeSelect = solrotiaTreeNodeSelect;
        }
        public TreeNode SOLROTIATreeNodeSelect { get; set; }
    }

    public class ucDomain_After_Export_EventArgs : EventArgs
    {
        public ucDomain_After_Export_EventArgs(KeySearch solrotiaKeySearch, string fullNameExport)
        {
            this.SOLROTIAKeySearch = solrotiaKeySearch;
            this.FullNameExport = fullNameExport;
        }
        public KeySearch SOLROTIAKeySearch { get; set; }
        public string FullNameExport { get; set; }
    }

    /// <summary>
    /// The settings that ucSettings hands to the console with cmdSaveSettings.
    /// </summary>
    public class Settings
    {
        public ProxySetup ProxySetupLocal { get; set; }
        public ProxySetup ProxySetupService { get; set; }
        public int TimeoutConnSeconds { get; set; }
        public int TimeoutStartServiceSeconds { get; set; }
        public bool AutoUpdate { get; set; }
    }
}
