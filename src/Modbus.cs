/*
 * Carries one Modbus exchange and its decoded results between the form and the code that talks to
 * the meter: a command buffer and a response buffer, each with a count of bytes in use, plus
 * properties for connection outcome, response text, scale and offsets, status and the applied and
 * display range strings. Every property is a plain get/set over a private field with no checks, so
 * values are only as valid as whatever last set them. The class does no I/O itself.
 */
using System.IO.Ports;
using System.Windows.Forms;

namespace CDPM_CFG
{
    class Modbus
    {
        /// <summary>
        /// Fixed at 20 bytes; cmd_count says how many of them form the current command, and writing
        /// past index 19 throws.
        /// </summary>
        public byte[] cmd_bytes = new byte[20];
        public int cmd_count;
        /// <summary>
        /// Fixed at 50 bytes; resp_count marks how many of them hold the latest reply.
        /// </summary>
        public byte[] resp_bytes = new byte[50];
        public int resp_count;
        private bool _connection_result;
        private string _response_string = "";
        /// <summary>
        /// Public link back to the form; the constructor leaves it unset, so it is null until
        /// assigned.
        /// </summary>
        public Form1 f;
        private float _scale;
        private float _preoff;
        private float _postoff;
        private bool _status;
        /// <summary>
        /// The four range strings start empty rather than null.
        /// </summary>
        private string _lowApplied = "";
        private string _highApplied = "";
        private string _displayLow = "";
        private string _displayHigh = "";

        public Modbus()
        {
        }

        public bool connection_result
        {
            get
            {
                return _connection_result;
            }
            set
            {
                _connection_result = value;
            }
        }

        public string response_string
        {
            get
            {
                return _response_string;
            }
            set
            {
                _response_string = value;
            }
        }

        public float scale_factor
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
            }
        }

        public float preoffset
        {
            get
            {
                return _preoff;
            }
            set
            {
                _preoff = value;
            }
        }

        public float postoffset
        {
            get
            {
                return _postoff;
            }
            set
            {
                _postoff = value;
            }
        }

        public bool status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        public string lowApplied
        {
            get
            {
                return _lowApplied;
            }
            set
            {
                _lowApplied = value;
            }
        }
        public string highApplied
        {
            get
            {
                return _highApplied;
            }
            set
            {
                _highApplied = value;
            }
        }

        public string displayLow
        {
            get
            {
                return _displayLow;
            }
            set
            {
                _displayLow = value;
            }
        }

        public string displayHigh
        {
            get
            {
                return _displayHigh;
            }
            set
            {
                _displayHigh = value;
            }
        }
    }
}
