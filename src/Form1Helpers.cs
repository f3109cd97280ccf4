using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

namespace CDPM_CFG
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Settings file and log file, both kept next to the exe.
        /// </summary>
        private const string CONFIG_FILE = "CDPM_CFG.cfg";
        private const string LOG_FILE = "CDPM_CFG.log";

        public Form1()
        {
            InitializeComponent();
            comboPort.Items.AddRange(SerialPort.GetPortNames());
            load_commands(access);
        }

        /// <summary>
        /// Adds a line to the message list and, while logging is on, to the log file.
        /// </summary>
        public void Add2Status(string s)
        {
            try
            {
                listStatus.Items.Add(s);

                //Dont' let the listBox get bigger than 500 items
                while (listStatus.Items.Count > 500)
                {
                    listStatus.Items.RemoveAt(0);
                }
                listStatus.TopIndex = listStatus.Items.Count - 1;

                if (loggingToolStripMenuItem.Checked)
                {
                    File.AppendAllText(Path.Combine(Application.StartupPath, LOG_FILE), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + s + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error adding to Messages " + ex.Message);
            }
        }

        /// <summary>
        /// Waits for the first byte of a reply, then reads until the line goes quiet or the stop
        /// test is met. Each byte becomes one char of the same value.
        /// </summary>
        private string read_reply(int first_ms, Func<string, bool> complete)
        {
            string s = "";
            System.Diagnostics.Stopwatch quiet = System.Diagnostics.Stopwatch.StartNew();
            int gap_ms = 20 + 3 * character_time;

            if (!serialPort1.IsOpen)
                serialPort1.Open();
            while (!complete(s))
            {
                if (serialPort1.BytesToRead > 0)
                {
                    s += (char)serialPort1.ReadByte();
                    quiet.Restart();
                }
                else if (quiet.ElapsedMilliseconds > ((s.Length == 0) ? first_ms : gap_ms))
                {
                    break;
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            return s;
        }

        /// <summary>
        /// Reads up to max chars of a text-protocol reply.
        /// </summary>
        private string ReadString(int max)
        {
            try
            {
                return read_reply(300, s => s.Length >= max);
            }
            catch (Exception ex)
            {
                Add2Status("Error reading reply " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Reads a Modbus RTU reply of len bytes; extra_ms is added to the wait for the first byte.
        /// </summary>
        private string ReadStringModbus(int len, int extra_ms)
        {
            try
            {
                return read_reply(300 + extra_ms, s => s.Length >= len);
            }
            catch (Exception ex)
            {
                Add2Status("Error reading Modbus reply " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Reads a Modbus ASCII reply up to and including its CR LF.
        /// </summary>
        private string ReadStringModbusASCII()
        {
            try
            {
                return read_reply(300, s => s.EndsWith("\r\n"));
            }
            catch (Exception ex)
            {
                Add2Status("Error reading Modbus ASCII reply " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Drives the LED: after the link changes it blinks for 6 ticks while connected and then
        /// stays lit; while not connected it stays hidden. Either way the timer then stops.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                flash_counter++;
                if (CDPM_connected && flash_counter <= 6)
                {
                    pictureBox1.Visible = !pictureBox1.Visible;
                }
                else
                {
                    pictureBox1.Visible = CDPM_connected;
                    timer1.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error flashing LED " + ex.Message);
            }
        }

        /// <summary>
        /// Waits ms milliseconds while the form keeps handling its events.
        /// </summary>
        private void delayms(int ms)
        {
            System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();
            while (stopWatch.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// CRC-16 of a frame held as byte-valued chars.
        /// </summary>
        private ushort getCRC16(string s)
        {
            byte[] data = new byte[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                data[i] = (byte)s[i];
            }
            return getCRC16(data, data.Length);
        }

        private ushort getCRC16(byte[] data, int len)
        {
            return new modbus_crc().GetCRC16(data, len);
        }

        private void bad_address()
        {
            labelsuccess.Text = "FAILED .. invalid address";
            labelsuccess.Visible = true;
            Add2Status(labelsuccess.Text);
        }

        /// <summary>
        /// Draws a frame around a control on the form's surface.
        /// </summary>
        private void DrawBorder(Control c, Graphics g, Pen p)
        {
            g.DrawRectangle(p, c.Left - 2, c.Top - 2, c.Width + 3, c.Height + 3);
        }

        /// <summary>
        /// A byte as bracketed hex, e.g. [0A].
        /// </summary>
        private string hexit(byte b)
        {
            return "[" + hexchars[b / 16] + hexchars[b % 16] + "]";
        }

        /// <summary>
        /// Parity for a cboParity index.
        /// </summary>
        private Parity lookup_parity(int index)
        {
            if (index == 1)
                return Parity.Even;
            if (index == 2)
                return Parity.Odd;
            return Parity.None;
        }

        /// <summary>
        /// The fields of a reply "A_f1_f2_..^", e.g. "A_1.5_0_2^" gives 1.5, 0 and 2.
        /// </summary>
        private List<string> ParseParameters(string reply)
        {
            string s = reply.Substring(reply.IndexOf("A_") + 2);
            if (s.IndexOf('^') >= 0)
            {
                s = s.Substring(0, s.IndexOf('^'));
            }
            return new List<string>(s.Split('_'));
        }

        /// <summary>
        /// The two chars before the closing '^' are the CRC-16, low byte first, of everything
        /// before them.
        /// </summary>
        private bool validate_checksum(string reply)
        {
            if ((reply.Length < 4) || (reply[reply.Length - 1] != '^'))
                return false;
            ushort crc = getCRC16(reply.Substring(0, reply.Length - 3));
            return ((byte)reply[reply.Length - 3] == (crc & 0xFF)) && ((byte)reply[reply.Length - 2] == (crc >> 8));
        }

        /// <summary>
        /// Selects and locks the hardware range named by chars 7-8 of the model number, e.g.
        /// CDPMV4-12-05 is range 12.
        /// </summary>
        private void set_range(string model)
        {
            int range = -1;
            try
            {
                if ((model.Length > 8) && int.TryParse(model.Substring(7, 2), out range) && (range >= 0) && (range < comboBoxHWrange.Items.Count))
                {
                    comboBoxHWrange.SelectedIndex = range;
                    comboBoxHWrange.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error setting range " + ex.Message);
            }
        }

        /// <summary>
        /// Restores port, baud, parity, protocol, address and hex/decimal from the settings file;
        /// a missing file leaves the defaults.
        /// </summary>
        private void read_config_file()
        {
            try
            {
                string path = Path.Combine(Application.StartupPath, CONFIG_FILE);
                string[] cfg = { "", "4", "0", "0", "01", "hex" };
                if (File.Exists(path))
                {
                    cfg = File.ReadAllLines(path);
                }
                comboPort.SelectedIndex = Math.Max(comboPort.Items.IndexOf(cfg[0]), (comboPort.Items.Count > 0) ? 0 : -1);
                comboBaud.SelectedIndex = int.Parse(cfg[1]);
                cboParity.SelectedIndex = int.Parse(cfg[2]);
                cboProtocol.SelectedIndex = int.Parse(cfg[3]);
                radDecimal.Checked = (cfg[5] == "dec");
                radHex.Checked = !radDecimal.Checked;
                tbAddress.Text = cfg[4];
                if (comboPort.SelectedIndex >= 0)
                    setup_serial();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error reading settings " + ex.Message);
            }
        }

        private void save_config_file()
        {
            try
            {
                File.WriteAllLines(Path.Combine(Application.StartupPath, CONFIG_FILE), new string[] {
                    (comboPort.SelectedItem ?? "").ToString(), comboBaud.SelectedIndex.ToString(), cboParity.SelectedIndex.ToString(),
                    cboProtocol.SelectedIndex.ToString(), tbAddress.Text, radDecimal.Checked ? "dec" : "hex" });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving settings " + ex.Message);
            }
        }
    }
}
