using System.IO.Ports;
using System.Windows.Forms;

namespace CDPM_CFG
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Access level chosen for the session.
        /// </summary>
        private enum access_type { NORMAL, ADMIN };
        /// <summary>
        /// Selects how hex data is rendered.
        /// </summary>
        private enum hex_style { SHOW_PRINTABLE, SHOW_ALL_HEX };
    }
}
