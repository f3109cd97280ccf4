/*
 * Holds the shared state of the main form: enums for access level, hex display style, protocol and
 * Modbus diagnostic sub-function, constants for diagnostic counter codes and register addresses,
 * flags and counters that the form's other parts read and set, and lookup tables for hex digits,
 * LED characters and meter error text. AllowedChars carries the outcome of a character check back
 * to its caller.
 */
using System.IO.Ports;
using System.Windows.Forms;

namespace CDPM_CFG
{
    public partial class Form1 : Form
    {
        private enum access_type { NORMAL, ADMIN };
        private enum hex_style { SHOW_PRINTABLE, SHOW_ALL_HEX };
        /// <summary>
        /// Protocol chosen in cboProtocol; the values are its item indexes.
        /// </summary>
        private enum protocol { NONE, PRINOVAN, MODBUSRTU, MODBUSASCII };
        /// <summary>
        /// Modbus diagnostic (function 8) sub-functions.
        /// </summary>
        private enum diag_cmd { RETURN_QUERY_REG = 0 };

        /// <summary>
        /// Both keys hold the same digits, one as text and one as an integer.
        /// </summary>
        private const string COMMAND_KEY = "6475";
        private const int ADMIN_KEY = 6475;

        // Modbus diagnostic counters (function 8 sub-function codes)
        private const int BUS_MSG_COUNT = 11;
        private const int COMM_ERROR_COUNT = 12;
        private const int SERVER_MSG_COUNT = 14;
        private const int COMM_OVERRUN_COUNT = 18;

        // Modbus register addresses
        private const int SCALE_PRE_POST_ADR = 36;
        private const int FIRMWARE_VERS_ADR = 48;
        private const int MODEL_NO_ADR = 56;
        private const int SERIAL_NO_ADR = 64;
        private const int FACTORY_SCALE = 70;
        private const int FACTORY_ZERO = 72;
        private const int HW_RANGE_ADR = 74;
        private const int DAC_ADR = 75;
        private const int UNIT_VOLTAGE_ADR = 76;
        private const int INTERFACE_ADR = 77;

        /// <summary>
        /// A session starts at NORMAL access, disconnected, with meter address 0 and the startup
        /// flag set.
        /// </summary>
        private access_type access = access_type.NORMAL;
        private bool CDPM_connected = false;
        private byte CDPM_address = 0;
        private bool startup = true;
        private bool block_disconnect = false;
        private bool stop_test = false;
        private bool stop_searching = false;
        private bool stop_nuclear = false;
        private int test_error_count = 0;
        private int flash_counter = 0;
        private int previous_command_selection = 0;
        private int character_time = 1;
        private double RangeLimitLow = 0;
        private double RangeLimitHigh = 0;
        /// <summary>
        /// Built together with the form, so the range table is already filled before any lookup.
        /// </summary>
        private RangeLimits rlim = new RangeLimits();
        /// <summary>
        /// Indexed by a nibble value 0 to 15; for example 10 gives 'A' and 15 gives 'F'.
        /// </summary>
        private char[] hexchars = "0123456789ABCDEF".ToCharArray();
        /// <summary>
        /// Characters the 4-digit LED display can show.
        /// </summary>
        private char[] special_chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz -?".ToCharArray();
        /// <summary>
        /// Text for the meter's E_n^ error codes.
        /// </summary>
        private string[] cdpm_errors = { "No error", "Unknown command", "Invalid value", "Invalid command key" };
    }

    /// <summary>
    /// Result of check_special_chars.
    /// </summary>
    class AllowedChars
    {
        public bool all_match;
        public int failed_position;
        public int period_count;
        public int char_count;
    }
}
