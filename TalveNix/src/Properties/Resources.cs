using System.Drawing;
using System.Resources;

namespace TalveNix.Properties
{
    /// <summary>
    /// Strings and images of Resources.resx, looked up by the UI culture.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name must match the embedded Resources.resx name in this assembly, or the
        /// getters below fail at run time.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager("TalveNix.Properties.Resources", typeof(Resources).Assembly);

        internal static string FILEIN_NOTFOUND { get { return resourceManager.GetString("FILEIN_NOTFOUND"); } }
        internal static string PATHOUT_NOTFOUND { get { return resourceManager.GetString("PATHOUT_NOTFOUND"); } }
        /// <summary>
        /// The cast throws if the resource stored under this name is not a Bitmap.
        /// </summary>
        internal static Bitmap earth2 { get { return (Bitmap)resourceManager.GetObject("earth2"); } }
        internal static Bitmap document_new { get { return (Bitmap)resourceManager.GetObject("document_new"); } }
        internal static Bitmap mail_server { get { return (Bitmap)resourceManager.GetObject("mail_server"); } }
        internal static Bitmap shield1 { get { return (Bitmap)resourceManager.GetObject("shield1"); } }
    }
}
