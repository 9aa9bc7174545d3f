using System.Drawing;
using System.Text;
using System.Windows.Forms;

using SOLROTIA.Common;

namespace TelnoTia.View
{
    /// <summary>
    /// Pieces the added controls and dialogs share: the message box of a service answer and the
    /// toolbar buttons.
    /// </summary>
    internal static class ViewTools
    {
        /// <summary>
        /// Shows the answer's lines; the icon follows the status when none is given.
        /// </summary>
        public static void ShowResponse(IWin32Window owner, ResponseMessage responseMessage, string caption, MessageBoxIcon? icon = null)
        {
            StringBuilder text = new StringBuilder();
            foreach (string message in responseMessage.message)
                text.AppendLine(message);
            MessageBox.Show(owner, text.ToString(), caption, MessageBoxButtons.OK, icon ?? (responseMessage.Status >= 0 ? MessageBoxIcon.Information : MessageBoxIcon.Error));
        }

        public static ToolStripButton NewButton(string name, string text, Image image)
        {
            ToolStripButton button = new ToolStripButton();
            button.Name = name;
            button.Text = text;
            button.ToolTipText = text;
            button.Image = image;
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            return button;
        }
    }
}
