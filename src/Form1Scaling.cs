/*
 * Configures a panel meter over a serial port using one of two framings. One is a text protocol:
 * an optional one-byte unit address, a command letter, fields separated by underscores, and a
 * closing '^'. The other is Modbus function 6 register writes sent through F6_cmd and checked with
 * validate_check_chars. The four scaling entry boxes are key-filtered, and any edit enables
 * Calculate and disables Send. buttonCalculate_Click must therefore validate the entries, and
 * compute_meter_factors must fill the scale, preoffset and postoffset boxes, before Send can be
 * pressed. Send writes those factors, reads them back to compare, and may also write the four user
 * entries, depending on protocol and the NV checkbox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using System.Globalization;
using System.Runtime.Remoting;

namespace CDPM_CFG
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Treats the last two chars of scrc as the received CRC, low byte first, and compares them
        /// with getCRC16 over everything before them. For example, a frame ending in chars 0x34
        /// then 0x12 gives crc 0x1234. A string shorter than two chars makes Substring throw, which
        /// shows a message box and returns false.
        /// </summary>
        private bool check_modbus_crc(string scrc)
        {
            bool b = false;
            // Each char is cast to byte before use, so only its low 8 bits enter the comparison.
            ushort crc = 0;

            try
            {
                ushort newcrc = getCRC16(scrc.Substring(0, scrc.Length - 2));
                crc = (byte)scrc[scrc.Length - 1];
                // The high byte is the last char and is shifted up 8; the low byte, which sits
                // just before it, is added.
                crc = (ushort)((crc << 8) + (byte)scrc[scrc.Length - 2]);
                if (newcrc == crc)
                    b = true;
                return b;
            }
            catch (Exception err)
            {
                MessageBox.Show("Error check modbus crc/lrc " + err.Message);
                return b;
            }
        }

        /// <summary>
        /// Reads the exception code at index 2 of a Modbus exception reply (address, function with
        /// bit 7 set, code) and logs the text for codes 1 to 4. Any other code logs nothing. The
        /// char is compared with an int, so its raw value is what is tested.
        /// </summary>
        private void show_modbus_error(string s)
        {
            if (s[2] == 1)
                Add2Status("MODBUS ERROR: ILLEGAL FUNCTION");
            if (s[2] == 2)
                Add2Status("MODBUS ERROR: ILLEGAL REGISTER");
            if (s[2] == 3)
                Add2Status("MODBUS ERROR: ILLEGAL DATA VALUE");
            if (s[2] == 4)
                Add2Status("MODBUS ERROR: DEVICE FAILURE");
        }

        /// <summary>
        /// Writes the brightness with function 6 (write single register). reg is the
        /// register number. The register value is two bytes, a high byte of 0 and then the
        /// brightness as the low byte, so only 0 to 255 is carried as intended.
        /// </summary>
        private void set_brightness_modbus(int bright)
        {
            string readstring = "";
            byte adr = 0;
            byte reg = 3;
            byte func = 6;

            try
            {
                Add2Status("------ Set CDPM Brightness ------");
                // A result of 0 means the address text could not be used; bad_address reports it
                // and nothing is sent.
                adr = get_address(tbAddress.Text);
                if(adr == 0)
                {
                    bad_address();
                    return;
                }
                string payload = "";
                payload += '\0';
                payload += ((char)bright).ToString();
                // The reply comes back as a string of raw byte values: index 0 is the address, and
                // index 1 is the function code or the exception code with bit 7 set.
                readstring = F6_cmd(adr, reg, payload, 10);
                // Two chars or fewer cannot hold an address, a function and data, so such a reply
                // counts as no response.
                if (readstring.Length > 2)
                {
                    if ((validate_check_chars(readstring)))
                    {
                        // A normal reply echoes function 6; an exception reply sets bit 7, giving
                        // 0x86, and its code is logged by show_modbus_error.
                        if (readstring[1] == func)
                        {
                            this.labelsuccess.Text = "Success";
                            // labelp3 takes the trackbar value, not bright, so the two agree only
                            // when the caller passes the trackbar value.
                            this.labelp3.Text = trackBarBrightness.Value.ToString();
                        }
                        else
                        {
                            //error
                            if (readstring[1] == (func | 0x80))
                            {
                                this.labelsuccess.Text = "FAILED ... MODBUS error";
                                this.show_modbus_error(readstring);
                            }
                            else
                                this.labelsuccess.Text = "FAILED .. unknown reason";
                        }
                    }
                    else
                    {
                        this.labelsuccess.Text = "FAILED to valicate CRC/LRC";
                    }
                }
                else
                    this.labelsuccess.Text = "FAILED .. no response";

                // Each path past the address check that does not throw ends here, so the outcome
                // is both logged and left visible on labelsuccess.
                this.Add2Status(this.labelsuccess.Text);
                this.labelsuccess.Visible = true;
            }
            catch (Exception err)
            {
                Add2Status("Set brightess failed " + err.Message);
            }

        }

        /// <summary>
        /// Writes register 5 with a high byte of 0 and prot as the low byte, and applies the same
        /// reply checks as the brightness write.
        /// </summary>
        private void set_modbus_type(int prot)
        {
            string readstring = "";
            byte adr = 0;
            byte reg = 5;  //register 5 sets the new modbus protocol mode
            byte func = 6;

            try
            {
                Add2Status("------ Set CDPM Modbus Type ------");
                adr = get_address(tbAddress.Text);
                if (adr == 0)
                {
                    bad_address();
                    return;
                }
                string payload = "";
                //first byte is 0
                payload += '\0';
                //second byte is 0 for modbus rtu and a 1 for modbus ascii
                payload += ((char)prot).ToString();
                // As with brightness, the reply must pass validate_check_chars before its function
                // byte is trusted.
                readstring = F6_cmd(adr, reg, payload, 10);
                if (readstring.Length > 2)
                {
                    if ((validate_check_chars(readstring)))
                    {
                        if (readstring[1] == func)
                        {
                            this.labelsuccess.Text = "Success";
                            // The combo is moved prot entries past MODBUSRTU, so the list must
                            // keep the modes in prot order starting at that entry; prot 0 selects
                            // MODBUSRTU itself.
                            this.cboProtocol.SelectedIndex = prot + (int)protocol.MODBUSRTU;
                        }
                        else
                        {
                            //error
                            if (readstring[1] == (func | 0x80))
                            {
                                this.labelsuccess.Text = "FAILED ... MODBUS error";
                                this.show_modbus_error(readstring);
                            }
                            else
                                this.labelsuccess.Text = "FAILED .. unknown reason";
                        }
                    }
                    else
                        this.labelsuccess.Text = "FAILED to valicate CRC/LRC";
                }
                else
                    this.labelsuccess.Text = "FAILED .. no response";

                this.Add2Status(this.labelsuccess.Text);
                this.labelsuccess.Visible = true;
            }
            catch (Exception err)
            {
                Add2Status("Set brightess failed " + err.Message);
            }

        }

        /// <summary>
        /// Sends b_&lt;brightness&gt;^ with the unit address byte in front when the address is 247
        /// or less, and expects A^ back. For example, address 5 and brightness 128 send char 5 and
        /// then b_128^. When CDPM_connected is false nothing is sent and nothing is shown.
        /// </summary>
        private void set_brightness_prinovan(int brightness)
        {
            try
            {
                string sendstring = "";
                string readstring = "";
                bool bMultiDrop = false;
                byte adr = 0;

                if (CDPM_connected)
                {
                    adr = get_address(tbAddress.Text);
                    if (adr == 0)
                    {
                        bad_address();
                        return;
                    }
                    // Addresses up to 247 are sent as one leading raw byte and checked again in
                    // the reply. Larger values send the bare command, and bMultiDrop stays false.
                    if (adr <= 247)
                    {
                        sendstring += ((char)adr).ToString();
                        bMultiDrop = true;
                    }

                    Add2Status("------ Set CDPM Brightness ------");
                    sendstring += "b_" + brightness.ToString() + "^";
                    if (!serialPort1.IsOpen)
                    {
                        // The port is opened on demand because setup_serial leaves it closed after
                        // changing settings.
                        serialPort1.Open();
                    }
                    // Discarding unread input first keeps stale bytes from an earlier exchange out
                    // of the reply read below.
                    serialPort1.ReadExisting();
                    serialPort1.Write(sendstring);
                    if (bMultiDrop)
                    {
                        // In multidrop mode the first char is a raw address byte that may not be
                        // printable, so it is logged through addressAsHex.
                        this.Add2Status("Sent " + addressAsHex(sendstring));
                    }
                    else
                    {
                        this.Add2Status("Sent " + sendstring);
                    }

                    //msec <== see communication manual for what the retun time should be
                    delayms(10);
                    readstring = ReadString(8);
                    if (bMultiDrop)
                    {
                        this.Add2Status("Received " + addressAsHex(readstring));
                    }
                    else
                    {
                        this.Add2Status("Received " + readstring);
                    }
                    // A reply of one char or less is reported as no response; in multidrop mode
                    // that includes a lone address byte.
                    if (readstring.Length > 1)
                    {
                        if (bMultiDrop)
                        {
                            // The first reply char must echo the address sent, and it is stripped
                            // so the rest can be compared with A^ on its own.
                            adr = (byte)readstring[0];
                            readstring = readstring.Substring(1);
                            if (adr != sendstring[0])
                            {
                                this.labelsuccess.Text = "Failed to match address";
                                labelsuccess.Visible = true;
                                this.Add2Status(this.labelsuccess.Text);
                                return;
                            }
                        }
                        // The reply must be exactly A^, so any extra trailing bytes count as no
                        // acknowledge.
                        if (readstring == "A^")
                        {
                            this.labelsuccess.Text = "Success";
                            labelp3.Text = trackBarBrightness.Value.ToString();
                        }
                        else
                        {
                            this.labelsuccess.Text = "Failed .. no acknowledge";
                        }
                    }

                    else
                    {
                        this.labelsuccess.Text = "Failed .. no response";
                    }

                    this.labelsuccess.Visible = true;
                    this.Add2Status(this.labelsuccess.Text);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Error setting brightness " + err.Message);
            }
        }

        /// <summary>
        /// Linear search that returns true at the first char equal to c. An empty list gives false,
        /// and a null list lands in the catch, shows a message and returns false.
        /// </summary>
        private bool is_in_list(char c, char[] charlist)
        {
            bool b = false;
            int i = 0;

            try
            {
                for (i=0; i < charlist.Length; i++)
                {
                    if (c == charlist[i])
                    {
                        b = true;
                        break;
                    }
                }
                return b ;
            }
            catch (Exception err)
            {
                MessageBox.Show("Error is_in_list " + err.Message);
                return b;
            }
        }

        /// <summary>
        /// Sends a_, then the new address as one raw byte, then ^, with the current address byte in
        /// front when that is 247 or less. The new address is checked only against 0 and 0x5E;
        /// every other byte value is sent as it is.
        /// </summary>
        private void change_unit_address_prinovan(byte newadr)
        {
            string sendstring;
            string readstring;
            bool bMultiDrop = false;
            string str_address;
            byte adr;

            try
            {
                this.Add2Status("------ Change CDPM Address ------");
                adr = this.get_address(tbAddress.Text);
                if (adr == 0)
                {
                    bad_address();
                    return;
                }
                sendstring = "";
                // The multidrop prefix uses the current address, so the unit answers under its old
                // address.
                if (adr <= 247)
                {
                    sendstring += ((char)adr).ToString();
                    bMultiDrop = true;
                }

                // An address of 0 is refused before the port is touched.
                if (newadr == 0)
                {
                    this.labelsuccess.Text = "FAILED .. 0 is an invalid address";
                    this.Add2Status(this.labelsuccess.Text);
                    labelsuccess.Visible = true;
                    return;
                }
                else if(newadr == 0x5E)
                {
                    // 0x5E is the '^' char, so sending it as the address byte would end the frame
                    // early.
                    this.labelsuccess.Text = "FAILED .. 0x5E is command terminator (invalid address)";
                    this.Add2Status(this.labelsuccess.Text);
                    labelsuccess.Visible = true;
                    return;
                }
                    if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }
                serialPort1.ReadExisting();
                sendstring = sendstring + "a_";
                sendstring += ((char)newadr).ToString();
                sendstring = sendstring + "^";
                serialPort1.Write(sendstring);
                if (bMultiDrop)
                {
                    // The new address byte may be non-printable, so everything after the leading
                    // address byte is logged through hex2ASCII.
                    this.Add2Status("Sent " + addressAsHex(sendstring.Substring(0, 1) + hex2ASCII(sendstring.Substring(1), hex_style.SHOW_PRINTABLE)));
                }
                else
                {
                    this.Add2Status("Sent " + hex2ASCII(sendstring, hex_style.SHOW_PRINTABLE));
                }

                //msec
                delayms(10);
                readstring = ReadString(10);
                // The length test keeps Substring(1) from running on an empty reply.
                if (bMultiDrop && readstring.Length > 0)
                {
                    this.Add2Status("Received " + addressAsHex(readstring.Substring(0, 1) + hex2ASCII(readstring.Substring(1), hex_style.SHOW_PRINTABLE)));
                }
                else
                {
                    this.Add2Status("Received " + hex2ASCII(readstring, hex_style.SHOW_PRINTABLE));
                }
                // Only a reply of two chars or more reaches the address check and the A^
                // comparison.
                if (readstring.Length > 1)
                {
                    if (bMultiDrop)
                    {
                        adr = (byte)readstring[0];
                        readstring = readstring.Substring(1);
                        // The reply address is compared with tbAddress re-read, which still holds
                        // the old address at this point.
                        if (adr != get_address(tbAddress.Text))
                        {
                            this.labelsuccess.Text = "Failed .. no address match";
                            labelsuccess.Visible = true;
                            return;
                        }
                    }
                    if (readstring == "A^")
                    {
                        // The unit now answers at the new address, so the connection has to be
                        // made again.
                        this.labelsuccess.Text = "Success .. (must re-connect)";
                        radHex.Checked = true;
                        // Shows the new address as hex with a leading zero dropped: 10 gives 0A
                        // and then A, while 0x1F stays 1F. radHex is checked first because the
                        // text written is hex.
                        str_address = newadr.ToString("X2");
                        if (str_address[0] == '0')
                        {
                            tbAddress.Text = str_address.Substring(1, 1);
                        }
                        else
                        {
                            tbAddress.Text = str_address;
                        }
                    }
                    else
                    {
                        this.labelsuccess.Text = "FAILED .. no acknowledge";
                    }

                    this.labelsuccess.Visible = true;
                    this.Add2Status(this.labelsuccess.Text);
                }   
                else
                    MessageBox.Show("Error - Address must be 2 hex characters, but not 00");
                return;
            }
            catch (Exception err)
            {
                MessageBox.Show("Error changing address " + err.Message);
            }


        }

        /// <summary>
        /// Writes new_adr into register 1 with function 6 and reports the result through
        /// labelsuccess, using the same reply checks as the other register writes.
        /// </summary>
        public void change_unit_address_modbus(byte new_adr)
        {
            string readstring = "";
            byte func = 6;  //write single register
            byte rAdr = 1;  //unit address register
            byte cur_adr = 0;

            try
            {
                // A new address outside 1 to 247 is refused before anything is sent; that is the
                // range of single-unit addresses in Modbus.
                if (new_adr == 0 || new_adr > 247)
                {
                    this.labelsuccess.Text = "Invalid new address";
                    this.Add2Status(this.labelsuccess.Text);
                    labelsuccess.Visible = true;
                    return;
                }
                cur_adr = this.get_address(tbAddress.Text);
                if (cur_adr == 0)
                {
                    bad_address();
                    return;
                }
                string payload = "";
                // The register value is a high byte of 0 and a low byte of new_adr; for new_adr 17
                // the two data chars are 0x00 and 0x11.
                payload += '\0';
                payload += ((char)new_adr).ToString();

                this.Add2Status("------ Set CDPM Unit Address ------");
                // The write goes to cur_adr, the address the unit has before the change.
                readstring = F6_cmd(cur_adr, rAdr, payload, 10);
                if (readstring.Length > 2)
                {
                    if ((validate_check_chars(readstring)))
                    {
                        if (readstring[1] == func)
                        {
                            this.labelsuccess.Text = "Success ..(must re-connect)";

                            // After success the address box shows new_adr, in hex or decimal as
                            // the radio buttons choose.
                            if (this.radHex.Checked)
                            {
                                // X2 keeps the leading zero, so 10 shows as 0A, unlike the
                                // text-protocol path, which drops it.
                                tbAddress.Text = new_adr.ToString("X2");
                            }
                            else
                            {
                                tbAddress.Text = new_adr.ToString();
                            }
                        }
                        else
                        {
                            //error
                            if (readstring[1] == (func | 0x80))
                            {
                                // Code 0x86 (function 6 with bit 7 set) marks an exception reply,
                                // and its code byte is logged.
                                this.labelsuccess.Text = "FAILED ... MODBUS error";
                                this.show_modbus_error(readstring);
                            }
                            else
                                this.labelsuccess.Text = "FAILED .. unknown reason";
                        }
                    }
                    else
                        this.labelsuccess.Text = "FAILED to valicate CRC/LRC";
                }
                else
                    this.labelsuccess.Text = "FAILED .. no response";

                this.labelsuccess.Visible = true;
                this.Add2Status(this.labelsuccess.Text);
            }
            catch (Exception err)
            {
                this.Add2Status("Set changing address " + err.Message);
            }

        }


        private void Form1_Activated(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Any range change makes computed factors stale, so Calculate is enabled and Send disabled
        /// until Calculate succeeds again. When no meter is connected, load_default_range_limits
        /// runs first.
        /// </summary>
        private void comboBoxHWrange_SelectedIndexChanged(object sender, EventArgs e)
        {
            buttonCalculate.Enabled = true;
            buttonSendCDPM.Enabled = false;

            try
            {
                if(!CDPM_connected)
                    this.load_default_range_limits();

                // Index 20 is the mA range: the applied values are fixed at 4 and 20 and made
                // read-only. Indexes below 6 are labelled mv and the others volts.
                if (comboBoxHWrange.SelectedIndex == 20)
                {
                    lblLowestAppliedUnits.Text = "mA";
                    lblHighestAppliedUnits.Text = "mA";
                    textBoxLowApplied.Text = "4";
                    textBoxHighApplied.Text = "20";
                    textBoxLowApplied.ReadOnly = true;
                    textBoxHighApplied.ReadOnly = true;
                }
                else
                {
                    // Every range other than 20 lets the user type the applied values again.
                    textBoxLowApplied.ReadOnly = false;
                    textBoxHighApplied.ReadOnly = false;
                    if (comboBoxHWrange.SelectedIndex < 6)
                    {
                        lblLowestAppliedUnits.Text = "mv";
                        lblHighestAppliedUnits.Text = "mv";
                    }
                    else
                    {
                        lblLowestAppliedUnits.Text = "volts";
                        lblHighestAppliedUnits.Text = "volts";
                    }
                }
            }
            catch(Exception err)
            {
                MessageBox.Show("Error selecting index " + err.Message);
            }
        }

        /// <summary>
        /// Copies port name, baud and parity from the combos into serialPort1 and leaves the port
        /// closed; each command opens it when it next runs. It also sets character_time, the time
        /// for one character in whole milliseconds.
        /// </summary>
        private void setup_serial()
        {
            try {

                //Byte replacement for parity errors, just use a '?' in the string if there is a parity error on an incoming character
                // (Mono's SerialPort does not implement ParityReplace and throws.)
                try { serialPort1.ParityReplace = (Byte)63; } catch (NotImplementedException) { }

                //Close the port if it is open, so we can change parameters
                if (serialPort1.IsOpen)
                    serialPort1.Close();

                // Code page 28591 is ISO-8859-1, which maps each byte 0 to 255 to the char of the
                // same value. This lets raw address and CRC bytes survive the casts between char
                // and byte.
                serialPort1.Encoding = System.Text.Encoding.GetEncoding(28591);

                // A null selection in either combo throws here, and the message box below reports
                // it; the baud item is cast straight to int.
                serialPort1.PortName = comboPort.SelectedItem.ToString();
                serialPort1.BaudRate = (int)comboBaud.SelectedItem;
                // 11000 / baud is 11 bit times in milliseconds, divided as integers: 9600 gives 1,
                // 1200 gives 9, and 19200 gives 0, which the clamp raises to 1.
                character_time = 11000 / serialPort1.BaudRate;
                if (character_time < 1)
                    character_time = 1;

                // Indexes 0 to 4 map to None, Even, Odd, Mark and Space; any other index leaves
                // the parity as it was.
                if (cboParity.SelectedIndex == 0)
                    serialPort1.Parity = Parity.None;

                if (cboParity.SelectedIndex == 1)
                    serialPort1.Parity = Parity.Even;
                if (cboParity.SelectedIndex == 2)
                    serialPort1.Parity = Parity.Odd;
                if (cboParity.SelectedIndex == 3)
                    serialPort1.Parity = Parity.Mark;
                if (cboParity.SelectedIndex == 4)
                    serialPort1.Parity = Parity.Space;

                //Now just leave the port for whatever command is up next to open


            }
            catch(Exception err)
            {
                MessageBox.Show("Error setting up serial port " + err.Message);
            }
        }

        private void comboBaud_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While startup is set the port is not reconfigured. In every case the meter is marked
            // disconnected, so the user must reconnect with the new settings.
            if (!startup)
            {
                setup_serial();
            }
            set_connected(false);
        }

        private void comboPort_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Same rule as the baud combo: reconfigure the port unless starting up, then mark the
            // meter disconnected.
            if (!startup)
            {
                setup_serial();
            }
            set_connected(false);
        }

        private void textBoxLowApplied_TextChanged(object sender, EventArgs e)
        {
            // Any edit makes the current factors stale, so Send stays disabled until Calculate
            // runs again.
            buttonCalculate.Enabled = true;
            buttonSendCDPM.Enabled = false;
        }

        private void textBoxLowApplied_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Lets through only digits, '.', '-' and backspace (char 8); setting Handled drops every
        /// other key. A '-' is dropped unless the caret is at position 0, and an accepted key makes
        /// Calculate the next required step.
        /// </summary>
        private void textBoxLowApplied_KeyPress(object sender, KeyPressEventArgs e)
        {

            try
            {
                //if negative sign, check for positions other than 0
                if ((e.KeyChar >= '0' && e.KeyChar <= '9') || (e.KeyChar == '.') ||  (e.KeyChar == '-') || (e.KeyChar == 8))
                {
                    if(e.KeyChar == '-' && textBoxLowApplied.SelectionStart != 0)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        buttonCalculate.Enabled = true;
                        buttonSendCDPM.Enabled = false;
                    }
                }
                else
                    e.Handled = true;
            }
            catch (Exception err)
            {
                MessageBox.Show("Error in Keypress Low Applied " + err.Message);
            }
        }

        private void textBoxHighApplied_TextChanged(object sender, EventArgs e)
        {
            // Same rule as the low applied box: editing disables Send until Calculate succeeds.
            buttonCalculate.Enabled = true;
            buttonSendCDPM.Enabled = false;
        }

        /// <summary>
        /// Same key filter as textBoxLowApplied_KeyPress; the '-' position is checked against this
        /// box's caret.
        /// </summary>
        private void textBoxHighApplied_KeyPress(object sender, KeyPressEventArgs e)
        {

            try
            {
                //if negative sign, check for positions other than 0
                if ((e.KeyChar >= '0' && e.KeyChar <= '9') || (e.KeyChar == '.') || (e.KeyChar == '-') || (e.KeyChar == 8))
                {
                    if (e.KeyChar == '-' && textBoxHighApplied.SelectionStart != 0)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        buttonCalculate.Enabled = true;
                        buttonSendCDPM.Enabled = false;
                    }
                }
                else
                    e.Handled = true;
            }
            catch (Exception err)
            {
                MessageBox.Show("Error in Keypress High Applied " + err.Message);
            }
        }

        private void textBoxDisplayLow_TextChanged(object sender, EventArgs e)
        {
            // Editing a display value also forces a new Calculate before Send.
            buttonCalculate.Enabled = true;
            buttonSendCDPM.Enabled = false;
        }

        /// <summary>
        /// Same key filter as the applied boxes, applied to the low display value.
        /// </summary>
        private void textBoxDisplayLow_KeyPress(object sender, KeyPressEventArgs e)
        {

            try
            {
                //if negative sign, check for positions other than 0
                if ((e.KeyChar >= '0' && e.KeyChar <= '9') || (e.KeyChar == '.') || (e.KeyChar == '-') || (e.KeyChar == 8))
                {
                    if (e.KeyChar == '-' && textBoxDisplayLow.SelectionStart != 0)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        buttonCalculate.Enabled = true;
                        buttonSendCDPM.Enabled = false;
                    }
                }
                else
                    e.Handled = true;
            }
            catch (Exception err)
            {
                MessageBox.Show("Error in Keypress Display Low " + err.Message);
            }
        }

        private void textBoxDisplayHigh_TextChanged(object sender, EventArgs e)
        {
            // Editing the high display value forces a new Calculate before Send.
            buttonCalculate.Enabled = true;
            buttonSendCDPM.Enabled = false;
        }

        /// <summary>
        /// Same key filter as the other entry boxes, applied to the high display value.
        /// </summary>
        private void textBoxDisplayHigh_KeyPress(object sender, KeyPressEventArgs e)
        {

            try
            {
                //if negative sign, check for positions other than 0
                if ((e.KeyChar >= '0' && e.KeyChar <= '9') || (e.KeyChar == '.') || (e.KeyChar == '-') || (e.KeyChar == 8))
                {
                    if (e.KeyChar == '-' && textBoxDisplayHigh.SelectionStart != 0)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        buttonCalculate.Enabled = true;
                        buttonSendCDPM.Enabled = false;
                    }
                }
                else
                    e.Handled = true;

            }
            catch (Exception err)
            {
                MessageBox.Show("Error in Keypress Display high " + err.Message);
            }
        }

        /// <summary>
        /// Sends the four entry boxes as N_lowApplied_highApplied_displayLow_displayHigh^, with the
        /// address byte in front when it is 247 or less. The reply is logged as success on A^, as
        /// an error looked up by lookup_error on E_, or as unrecognized. The text is sent as typed,
        /// and the outcome reaches only the status log.
        /// </summary>
        private void set_user_entries_prinovan()
        {
            string sendstring;
            string readstring;
            bool bMultiDrop = false;
            byte adr;

            try
            {
                adr = get_address(tbAddress.Text);
                if (adr == 0)
                {
                    bad_address();
                    return;
                }
                else if (adr > 247)
                {
                    sendstring = "";
                }
                else
                {
                    sendstring = "";
                    sendstring += ((char)adr).ToString();
                    bMultiDrop = true;
                }
//N_-24.4567_65.4568_156.23_160.09
//"N_-41.7482_65.6465_-999.99_1697.24"
                sendstring = sendstring + "N_" + textBoxLowApplied.Text + "_" + textBoxHighApplied.Text 
                                        + "_" + textBoxDisplayLow.Text + "_" + textBoxDisplayHigh.Text + "^";
                if(!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }
                // Unread input is discarded before the write so only this command's reply is read.
                serialPort1.ReadExisting();
                serialPort1.Write(sendstring);
                if (bMultiDrop)
                {
                    this.Add2Status("Sent " + addressAsHex(sendstring));
                }
                else
                {
                    this.Add2Status("Sent " + sendstring);
                }

                //currently ~outlined to be between 105 and 114mS for time to get all 4 user entry fields back
                delayms(120);

                readstring = ReadString(74);
                if (bMultiDrop)
                {
                    this.Add2Status("Received " + addressAsHex(readstring));
                }
                else
                {
                    this.Add2Status("Received " + readstring);
                }
                // A reply of one char or less logs nothing beyond the Received line.
                if (readstring.Length > 1)
                {
                    if (bMultiDrop)
                    {
                        adr = (byte)readstring[0];
                        readstring = readstring.Substring(1);
                        // sendstring[0] is the address byte sent, so the reply must echo it
                        // exactly.
                        if (adr != sendstring[0])
                        {
                            this.Add2Status("FAILED .. no address match");
                            return;
                        }
                    }
                    if (readstring == "A^")
                    {
                        this.Add2Status("Success");
                    }
                    else if (readstring.StartsWith("E_"))  //if starts with "E_" it is an error message
                    {
                        this.Add2Status("Error .. " + lookup_error(readstring));
                    }
                    else
                        this.Add2Status("Unrecognized response)");
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Error updating user entry fields " + err.Message);
            }

        }

       

        /// <summary>
        /// Fills the scale, preoffset and postoffset boxes from the applied and display ranges and
        /// the selected range's hardware limits. Each value is formatted with seven decimals and
        /// cut, not rounded, to its first 9 chars; for example, 1234.5678912 becomes 1234.5678.
        /// Returns false, after a message, only if an exception is thrown.
        /// </summary>
        private bool compute_meter_factors(double low_applied, double high_applied, double display_low, double display_high)
        {
            try
            {
                double scale, preoffset;
                double low_range = 0;
                double high_range = 0;
                string sDisplayvalue = "";

                // rlim supplies the low and high limits for the selected range index; the span
                // between them scales both factors.
                low_range = rlim.GetLowLimit(this.comboBoxHWrange.SelectedIndex);
                high_range = rlim.GetHighLimit(this.comboBoxHWrange.SelectedIndex);

                // The postoffset is display_low itself, written to textBoxPostscale.
                sDisplayvalue = display_low.ToString("###0.0000000");
                if (sDisplayvalue.Length > 9)
                    this.textBoxPostscale.Text = sDisplayvalue.Substring(0, 9);
                else
                    this.textBoxPostscale.Text = sDisplayvalue;

                /* calculate the scale factor */
                scale = ((high_range - low_range) * (display_high - display_low)) / (4000.0 * (high_applied - low_applied));

                // Example: limits 0 to 100, applied 4 to 20 and display 0 to 1000 give scale
                // 100*1000/(4000*16) = 1.5625, shown as 1.5625000. buttonCalculate_Click refuses
                // equal applied values, so this divisor is non-zero when called from there.
                sDisplayvalue = scale.ToString("###0.0000000");
                if (sDisplayvalue.Length > 9)
                    this.textBoxScale.Text = sDisplayvalue.Substring(0, 9);
                else
                    this.textBoxScale.Text = sDisplayvalue;

                /* calculate the preoffset */
                preoffset = (low_range - low_applied) * 4000.0 / ((high_range - low_range));
                // Same example: preoffset is (0 - 4)*4000/100 = -160, formatted as -160.0000000
                // and cut to -160.0000.
                sDisplayvalue = preoffset.ToString("###0.0000000");
                if (sDisplayvalue.Length > 9)
                    this.textBoxPrescale.Text = sDisplayvalue.Substring(0, 9);
                else
                    this.textBoxPrescale.Text = sDisplayvalue;

                return (true);
            }
            catch (Exception err)
            {
                MessageBox.Show("Error computing meter factors " + err.Message);
                return (false);
            }
        }

        /// <summary>
        /// Checks the four entries in a fixed order and shows a message for the first failure only.
        /// Each must parse; both applied values must lie within rlim's limits for the selected
        /// range and differ; both display values must lie within -9999 to 9999 and differ.
        /// </summary>
        private void buttonCalculate_Click(object sender, EventArgs e)
        {
            double user_low_applied = 0;
            double user_high_applied = 0;
            double user_display_low = 0;
            double user_display_high = 0;
            bool userEntries_valid = false;
            int index;

            try
            {
                // The selected range index chooses which hardware limits the applied values are
                // tested against.
                index = comboBoxHWrange.SelectedIndex;
                if (double.TryParse(this.textBoxLowApplied.Text, out user_low_applied))
                {
                    if (double.TryParse(this.textBoxHighApplied.Text, out user_high_applied))
                    {
                        if (double.TryParse(this.textBoxDisplayLow.Text, out user_display_low))
                        {
                            if (double.TryParse(this.textBoxDisplayHigh.Text, out user_display_high))
                            {
                                if (user_low_applied >= rlim.GetLowLimit(index) && user_low_applied <= rlim.GetHighLimit(index))
                                {
                                    if (user_high_applied >= rlim.GetLowLimit(index) && user_high_applied <= rlim.GetHighLimit(index))
                                    {
                                        // Equal applied values would make the scale divisor zero.
                                        if (user_high_applied != user_low_applied)
                                        {
                                            if (user_display_low >= -9999.0 && user_display_low <= 9999.0)
                                            {
                                                if (user_display_high >= -9999.0 && user_display_high <= 9999.0)
                                                {
                                                    // Equal display values would give a scale of 0, so
                                                    // the display could not move.
                                                    if (user_display_high != user_display_low)
                                                        userEntries_valid = true;
                                                    else
                                                        MessageBox.Show("Error .. Low Display = High Display .. DISPLAY WILL NEVER CHANGE!");
                                                }
                                                else
                                                    MessageBox.Show("Error High Display out of -9999 to 9999 range");
                                            }
                                            else
                                                MessageBox.Show("Error Low Display out of -9999 to 9999 range");
                                        }
                                        else
                                            MessageBox.Show("Error .. Low Applied = High Applied .. METER MEASURES NOTHING!");
                                    }
                                    else
                                        MessageBox.Show("Error Highest Applied Input beyond hardware range");
                                }
                                else
                                    MessageBox.Show("Error Lowest Applied Input beyond hardware range");
                            }
                            else
                                MessageBox.Show("Error High Display Value is not a number");
                        }
                        else
                            MessageBox.Show("Error Low Display Value is not a number");
                    }
                    else
                        MessageBox.Show("Error Highest Applied Input is not a number");
                }
                else
                    MessageBox.Show("Error Lowest Applied Input is not a number");

                // The factors are computed only when every check passed.
                if (userEntries_valid)
                {
                    if (compute_meter_factors(user_low_applied, user_high_applied, user_display_low, user_display_high))
                    {
                        // Send is enabled only while connected. Calculate is disabled until an
                        // edit or range change enables it again.
                        if(CDPM_connected)
                            buttonSendCDPM.Enabled = true;
                        buttonCalculate.Enabled = false;
                    }
                }

                return;
            }
            catch(Exception err)
            {
                MessageBox.Show("Error validating user meter entries " + err.Message);
            }

        }

        /// <summary>
        /// Draws a 2-pixel black border one pixel inside groupBoxAccess on every paint; the pen is
        /// created and disposed in each call.
        /// </summary>
        private void groupBoxAccess_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics graphicsObj;
                Pen p = new Pen(Color.Black, 2);
                graphicsObj = e.Graphics;
                graphicsObj.DrawLine(p, 1, 1, 1, (this.groupBoxAccess.Height - 2));  //y
                graphicsObj.DrawLine(p, 1, 1, (this.groupBoxAccess.Width - 2), 1);   //top of x
                graphicsObj.DrawLine(p, (this.groupBoxAccess.Width - 2), 1, (this.groupBoxAccess.Width - 2), (this.groupBoxAccess.Height - 2));
                graphicsObj.DrawLine(p, 1, (this.groupBoxAccess.Height - 2), (this.groupBoxAccess.Width - 2), (this.groupBoxAccess.Height - 2));
                p.Dispose();
            }
            catch (Exception err)
            {
                MessageBox.Show("Error painting access box " + err.Message);
            }
        }

        //The only parameters (Factor Table) we can really check are the three meter factors from command "C" (scale, preoffset and postoffset)
        private bool check_readback(string scale, string preoffset, string postoffset)
        {
            // Sends c^ (with the address byte first when it is 247 or less), expects a reply
            // containing A_, and splits it with ParseParameters, requiring exactly three values.
            // Each value is compared with the string that was sent: a value that fails to parse or
            // differs by more than 0.0001 is a mismatch. Returns true only when none of the three
            // mismatch.
            bool bRet = false;
            string sendstring;
            string readstring = "";
            bool bMultiDrop = false;
            byte adr;

            // Slots 0, 1 and 2 hold scale, preoffset and postoffset, in the order the parameters
            // are returned.
            bool[] mismatch = new bool[3];

            try
            {
                adr = get_address(tbAddress.Text);
                if (adr == 0)
                {
                    bad_address();
                    return (false);
                }
                sendstring = "";
                if (adr <= 247)
                {
                    sendstring += ((char)adr).ToString();
                    bMultiDrop = true;
                }
                sendstring += "c^";
                if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }
                serialPort1.ReadExisting();

                serialPort1.Write(sendstring);
                if (bMultiDrop)
                {
                    this.Add2Status("Sent " + addressAsHex(sendstring));
                }
                else
                {
                    this.Add2Status("Sent " + sendstring);
                }

                // The reply is read straight after the write, with no delayms call here.
                readstring = ReadString(250);
                if (bMultiDrop)
                {
                    this.Add2Status("Received " + addressAsHex(readstring));
                }
                else
                {
                    this.Add2Status("Received " + readstring);
                }
                if (readstring.Length > 1)
                {
                    if (bMultiDrop)
                    {
                        adr = (byte)readstring[0];
                        readstring = readstring.Substring(1);
                        // The echoed address must equal the address byte sent; otherwise the
                        // method returns false.
                        if (adr != sendstring[0])
                        {
                            this.Add2Status("FAILED .. no address match");
                            return (false);
                        }
                    }
                    // IndexOf accepts A_ anywhere in the reply, not only at its start.
                    if(readstring.IndexOf("A_")>=0)
                    {
                        List<string> parameters_returned = ParseParameters(readstring);
                        if(parameters_returned.Count == 3)
                        {
                            //compare values
                            double send, returned;

                            // A failed TryParse sets its output to 0, but the flag set here stays
                            // true whatever the difference test below finds.
                            if(!double.TryParse(scale, out send))
                                mismatch[0] = true;
                            if (!double.TryParse(parameters_returned[0], out returned))
                                mismatch[0] = true;
                            if (Math.Abs(send - returned) > 0.0001)
                                mismatch[0] = true;

                            if (!double.TryParse(preoffset, out send))
                                mismatch[1] = true;
                            if (!double.TryParse(parameters_returned[1], out returned))
                                mismatch[1] = true;
                            if (Math.Abs(send - returned) > 0.0001)
                                mismatch[1] = true;

                            if (!double.TryParse(postoffset, out send))
                                mismatch[2] = true;
                            if (!double.TryParse(parameters_returned[2], out returned))
                                mismatch[2] = true;
                            if (Math.Abs(send - returned) > 0.0001)
                                mismatch[2] = true;

                            // bRet starts true and is cleared by the first set flag. The loop
                            // breaks there, so only that first mismatch is logged.
                            bRet = true;
                            for(int i=0; i<3; i++)
                            {
                                if(mismatch[i])
                                {
                                    bRet = false;
                                    if(i==0)
                                        this.Add2Status("Scale parameter returned did not match" );
                                    if (i == 1)
                                        this.Add2Status("Preoffset parameter returned did not match");
                                    if (i == 2)
                                        this.Add2Status("Postoffset parameter returned did not match");
                                    break;
                                }
                            }
                        }
                        else
                            this.Add2Status("Failed, received " + parameters_returned.Count.ToString() + " parameters instead of 3");
                    }
                    else
                    {
                        this.Add2Status("ERROR .. invalid validation response");
                        // An E_ reply is also translated through lookup_error after the generic
                        // message.
                        if (readstring.StartsWith("E_"))
                            this.Add2Status(lookup_error(readstring));
                    }
                }
                else
                    this.Add2Status("ERROR .. no response to validation command");


                return (bRet);
            }
            catch
            {
                // Any exception during the exchange is logged and counts as a failed readback.
                this.Add2Status("FAILED to validate meter parameters");
                return (false);
            }

        }

        private void buttonSendCDPM_Click(object sender, EventArgs e)
        {
            // Sending needs a live connection; the protocol combo then chooses the text path or
            // the Modbus path.
            if (!this.CDPM_connected)
            {
                MessageBox.Show("Error - Must be connected to send to CDPM");
                return;
            }
            if (this.cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                sendbtn_prinovan();
            else
                sendbtn_modbus();
        }

        /// <summary>
        /// Writes the three factors, reads them back and compares each within 0.001. Only if all
        /// three match does it write the four user entries and compare them as trimmed strings.
        /// test_result counts failures, and the check mark appears only when it is still 0 at the
        /// end. Any failure shows the red X, and a failed factor comparison skips the user-entry
        /// write.
        /// </summary>
        private void sendbtn_modbus()
        {
            int test_result = 0;
            try
            {
                Modbus mfactors = new Modbus();
                if (this.set_user_factors_modbus())
                {
                    this.Add2Status(" *** Scale Factors Successfully Written ***");
                    // The true argument is passed through; the returned object's status says
                    // whether the read succeeded.
                    mfactors = this.get_user_factors_modbus(true);
                    if (mfactors.status)
                    {
                        // Convert.ToSingle throws on text it cannot parse; the catch then sets
                        // only lblSendSuccess, leaving the check mark as it was.
                        if (Math.Abs(Convert.ToSingle(this.textBoxScale.Text) - mfactors.scale_factor) > 0.001)
                            test_result++;
                        if (Math.Abs(Convert.ToSingle(this.textBoxPrescale.Text) - mfactors.preoffset) > 0.001)
                            test_result++;
                        if (Math.Abs(Convert.ToSingle(this.textBoxPostscale.Text) - mfactors.postoffset) > 0.001)
                            test_result++;
                        if (test_result == 0)
                        {
                            this.Add2Status(" *** Scale Factors Successfully Verified ***");
                            if (this.set_user_entries_modbus())
                            {
                                this.Add2Status(" *** User Entries Successfully Written ***");
                                mfactors = this.get_user_entries_modbus(true);
                                if (mfactors.status)
                                {
                                    // The entries are compared as text, so 4 and 4.0 count as
                                    // different even though they are equal in value.
                                    if (this.textBoxLowApplied.Text.Trim() == mfactors.lowApplied.Trim() &&
                                        this.textBoxHighApplied.Text.Trim() == mfactors.highApplied.Trim() &&
                                        this.textBoxDisplayLow.Text.Trim() == mfactors.displayLow.Trim() &&
                                        this.textBoxDisplayHigh.Text.Trim() == mfactors.displayHigh.Trim())
                                    {
                                        this.Add2Status(" *** User Entries Successfully Verified ***");
                                    }
                                    else
                                        test_result++;
                                }
                                else
                                {
                                    this.Add2Status("Error retrieving User Entry Fields");
                                    test_result++;
                                }
                            }
                            else
                                test_result++;

                            // The check mark is loaded from the application folder only when
                            // neither write nor readback recorded a failure.
                            if (test_result == 0)
                            {
                                /* Good send .. show green check mark */
                                pbcheckmark.Load(System.IO.Path.Combine(Application.StartupPath, "checkmark.gif"));
                                this.lblSendSuccess.Text = "Success";
                            }
                        }
                    }
                    else
                    {
                        test_result++;
                    }
                }
                else
                    test_result++;

                // Each failure branch above only increments test_result, so the red X is set in
                // one place.
                if (test_result > 0)
                {
                    /* Bad send .. show X */
                    pbcheckmark.Load(System.IO.Path.Combine(Application.StartupPath, "redx.gif"));
                    this.lblSendSuccess.Text = "FAILED .. see messages";
                }
                pbcheckmark.Visible = true;
            }
            catch(Exception err)
            {
                this.lblSendSuccess.Text = "FAILED to send " + err.Message;
            }
        }

        /// <summary>
        /// Sends C_scale_preoffset_postoffset, with _n before the ^ when checkBoxNV is ticked, and
        /// on an A^ reply reads the factors back with check_readback. Example: address 3, factors
        /// 1.5625000, -160.0000 and 0.0000000 with NV ticked send char 3 and then
        /// C_1.5625000_-160.0000_0.0000000_n^. Only after a matching readback with NV ticked are
        /// the user entries also sent.
        /// </summary>
        private void sendbtn_prinovan()
        {
            string sendstring;
            string readstring;
            bool bMultiDrop = false;
            byte adr;

            try
            {
                if (this.CDPM_connected)
                {
                    //trim off any spaces;
                    textBoxScale.Text = textBoxScale.Text.Trim();
                    // Trimming writes back into the boxes, so the strings sent and the strings
                    // later passed to check_readback are the same.
                    textBoxPrescale.Text = textBoxPrescale.Text.Trim();
                    textBoxPostscale.Text = textBoxPostscale.Text.Trim();

                    // An unusable address is shown as a failed send with the red X, rather than
                    // through bad_address as in the other commands.
                    adr = get_address(tbAddress.Text);
                    if (adr == 0)
                    {
                        pbcheckmark.Load(System.IO.Path.Combine(Application.StartupPath, "redx.gif"));
                        pbcheckmark.Visible = true;
                        lblSendSuccess.Visible = true;
                        lblSendSuccess.Text = "Failed .. invalid address";
                        this.Add2Status(lblSendSuccess.Text);
                        return;
                    }
                    if (adr > 247)
                    {
                        sendstring = "";
                    }
                    else
                    {
                        sendstring = "";
                        sendstring += ((char)adr).ToString();
                        bMultiDrop = true;
                    }

                    sendstring = sendstring + "C_" + textBoxScale.Text + "_" + textBoxPrescale.Text + "_" + textBoxPostscale.Text;
                    // With NV ticked the frame carries the extra _n field before the terminator,
                    // and the user entries follow after a good readback.
                    if (checkBoxNV.Checked)
                        sendstring = sendstring + "_n^";
                    else
                        sendstring = sendstring + "^";

                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.Open();
                    }
                    // Stale input is discarded so the A^ test sees only this command's reply.
                    serialPort1.ReadExisting();
                    serialPort1.Write(sendstring);
                    if (bMultiDrop)
                    {
                        this.Add2Status("Sent " + addressAsHex(sendstring));
                    }
                    else
                    {
                        this.Add2Status("Sent " + sendstring);
                    }

                    //100 msec <== see communication manual for what the retun time should be
                    delayms(100);
                    readstring = ReadString(50);
                    if (bMultiDrop)
                    {
                        this.Add2Status("Received " + addressAsHex(readstring));
                    }
                    else
                    {
                        this.Add2Status("Received " + readstring);
                    }
                    if (readstring.Length > 1)
                    {
                        if (bMultiDrop)
                        {
                            adr = (byte)readstring[0];
                            readstring = readstring.Substring(1);
                            // The reply must begin with the same address byte that was sent.
                            if (adr != sendstring[0])
                            {
                                this.Add2Status("FAILED .. no address match");
                                pbcheckmark.Load("redx.gif");
                                this.lblSendSuccess.Text = "Failed";
                                this.lblSendSuccess.Visible = true;
                                return;
                            }
                        }
                        if (readstring == "A^")
                        {
                        //Now do a readback/compare to make sure it accepted the values
                        if(check_readback(textBoxScale.Text, textBoxPrescale.Text, textBoxPostscale.Text))
                            {
                                // Readback matched, so the send is reported as a success before
                                // the optional user-entry write.
                                pbcheckmark.Load(System.IO.Path.Combine(Application.StartupPath, "checkmark.gif"));
                                this.lblSendSuccess.Text = "Success";
                                // The user entries go out only with the NV option; their outcome
                                // is logged and does not change the success label.
                                if (this.checkBoxNV.Checked)
                                    set_user_entries_prinovan();
                            }
                            else
                            {
                                pbcheckmark.Load("redx.gif");
                                this.lblSendSuccess.Text = "Failed";
                                this.Add2Status("Error -- Readback DOES NOT MATCH!");
                            }
                        }
                        else
                        {
                            pbcheckmark.Load("redx.gif");
                            this.lblSendSuccess.Text = "Failed";
                            // Any reply other than A^ is passed to lookup_error for the status
                            // log.
                            this.Add2Status("Error = " + lookup_error(readstring));
                        }

                        pbcheckmark.Visible = true;
                        this.lblSendSuccess.Visible = true;

                    }
                    else
                    {
                        // A reply of one char or less leaves the check mark and label unchanged
                        // and shows only this message.
                        MessageBox.Show("Error .. no response");
                    }
               }
                else
                    MessageBox.Show("Error .. not connected to CDPM");

            }
            catch (Exception err)
            {
                MessageBox.Show("Error sending meter scaling .." + err.Message);
            }
        }

        private void textBoxAccessPassword_TextChanged(object sender, EventArgs e)
        {

        }
    }

        


}
