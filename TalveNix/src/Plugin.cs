/*
 * Holds one public, writable string field, preset at construction; the empty constructor does no
 * other setup.
 */
using System.Windows.Forms;
using TalveNix;
using SOLROTIA.Core.ProxyWS;

namespace TalveNix
{
    class Plugin
    {
        public string FormText = "DP Attiva";

        public Plugin()
        {
        }

    }
}
