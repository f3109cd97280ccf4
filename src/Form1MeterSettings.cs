/*
 * Configures a meter over the serial port. Each setting has a Modbus variant and a variant for a
 * text protocol that the code calls prinovan. The Modbus variants put a payload behind ADMIN_KEY
 * and pass it to F16_cmd or F6_cmd, then check the reply in a fixed order: length, check
 * characters, echoed address, then the normal or exception function code. The prinovan variants
 * build a text command that ends in '^', prefix the raw address byte for addresses 1–247, and
 * expect "A^" or an "E_" error reply. Every variant reports its outcome through labelsuccess and
 * Add2Status, and set_command_labels arranges which input controls are shown.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace CDPM_CFG
{
    public partial class Form1 : Form
    {
        #region Button Handlers

        /// <summary>
        /// Asks the device for its factory scale with the text query "f^". Returns the value text
        /// on success, "" on any protocol failure and "?" if an exception is thrown. The caller can
        /// tell the two failure kinds apart only by this return value.
        /// </summary>
        private string get_factory_scale_prinovan()
        {
            string send_data = "";
            string temp = "";
            bool send_addr = false;
            byte temp_adr = 0;
            string retVal = "";

            try
            {
                // get_address returns 0 for an entry it rejects, so 0 is never sent as a
                // destination.
                temp_adr = get_address(tbAddress.Text);
                if (temp_adr == 0)
                {
                    bad_address();
                    return "";
                }
                // Addresses 1–247 go first as one raw byte, and the reply must echo that byte.
                // Addresses 248–255 are sent without a prefix, and the reply is then parsed from
                // its first character.
                if (temp_adr <= 247)
                {
                    send_data += ((char)(temp_adr)).ToString();
                    send_addr = true;
                }

                send_data += "f^";

                if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }

                // Discards anything left in the receive buffer so that the reply read below is not
                // mixed with older bytes.
                serialPort1.ReadExisting();
                serialPort1.Write(send_data);
                if (send_addr)
                {
                    // With an address prefix the first character is not printable, so addressAsHex
                    // is used for logging in place of the raw string.
                    Add2Status("Sent " + addressAsHex(send_data));
                }
                else
                {
                    Add2Status("Sent " + send_data);
                }
                // The value read back may carry a fractional number, so this read allows a longer
                // reply than the set commands, which read 8 to 15.
                temp = ReadString(40);
                if (send_addr)
                {
                    Add2Status("Received " + addressAsHex(temp));
                }
                else
                {
                    Add2Status("Received " + temp);
                }
                // Replies of 8 characters or fewer, counting the address byte, are treated as no
                // response, because an acknowledged value needs at least "A_", some digits and a
                // closing underscore.
                if (temp.Length > 8)
                {
                    if (send_addr)
                    {
                        // Takes the echoed address from the front of the reply and compares it
                        // with the byte that was sent. temp is shortened so that the checks below
                        // see the protocol text only.
                        temp_adr = (byte)(temp[0]);
                        temp = temp.Substring(1);
                        if (temp_adr != (byte)(send_data[0]))
                        {
                            labelsuccess.Text = "FAILED .. no address match";
                            Add2Status(labelsuccess.Text);
                            labelsuccess.Visible = true;
                            return "";
                        }
                    }
                    // Strips "A_" and keeps the text up to the next underscore. For example,
                    // "A_1.25_^" yields "1.25". If no underscore follows, IndexOf returns -1,
                    // Substring throws, and the catch returns "?".
                    if (temp.Substring(0, 2) == "A_")
                    {
                        temp = temp.Substring(2);
                        temp = temp.Substring(0, temp.IndexOf('_'));
                        retVal = temp;
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. no acknowledge";
                        // lookup_error turns an "E_" reply into readable text. Any other reply
                        // logs only the generic failure.
                        if (temp.Substring(0, 2) == "E_")
                        {
                            Add2Status(lookup_error(temp));
                        }
                        else
                        {
                            Add2Status(labelsuccess.Text);
                        }
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. no response";
                    Add2Status(labelsuccess.Text);
                }
                return retVal;

            }
            catch (Exception e)
            {
                // Any exception is shown in a message box, for example a port that cannot be
                // opened or a reply too short to parse.
                MessageBox.Show("Error getting factory scale " + e.Message);
                return "?";
            }
        }
        /// <summary>
        /// Shows or hides the shared parameter controls for the selected command and puts them at
        /// fixed positions. Flags p1–p3 control the three text boxes, p4–p7 control
        /// labelp1–labelp4, p8 the brightness track bar, p9 the send button, and p10 and p11 the
        /// two combo boxes.
        /// </summary>
        private void set_command_labels(bool p1_en, bool p2_en, bool p3_en, bool p4_en,
            bool p5_en, bool p6_en, bool p7_en, bool p8_en, bool p9_en, bool p10_en, bool p11_en)
        {
            try
            {
                // The list view and the counter and listen buttons are hidden whatever flags are
                // passed, so a command that needs them has to show them again after this call.
                listView1.Visible = false;
                btnClearCounters.Visible = false;
                btnListen.Visible = false;
                btnUnListen.Visible = false;

                // textBoxParam1 is also made editable again and limited to 12 characters, which
                // undoes any read-only or length setting left by an earlier command.
                textBoxParam1.Visible = p1_en;
                textBoxParam1.MaxLength = 12;
                textBoxParam1.ReadOnly = false;
                textBoxParam1.Width = 102;
                // All three text boxes get the same width, but only the first two are moved.
                // textBoxParam3 keeps its designer position.
                textBoxParam2.Width = 102;
                textBoxParam3.Width = 102;
                textBoxParam1.Left = 177;
                textBoxParam1.Top = 86;

                textBoxParam2.Visible = p2_en;
                textBoxParam2.MaxLength = 12;
                textBoxParam2.Left = 177;
                textBoxParam2.Top = 131;

                textBoxParam3.Visible = p3_en;
                textBoxParam3.MaxLength = 12;

                // The label flags shift by three against the text-box flags: p4 shows labelp1 and
                // p7 shows labelp4. labelp4 is not moved here.
                labelp1.Visible = p4_en;
                labelp2.Visible = p5_en;
                labelp3.Visible = p6_en;
                labelp4.Visible = p7_en;
                labelp1.Left = 80;
                labelp1.Top = 90;
                labelp2.Left = 80;
                labelp2.Top = 133;
                labelp3.Left = 80;
                labelp3.Top = 174;

                trackBarBrightness.Visible = p8_en;
                buttonSendCmd.Visible = p9_en;
                comboParam.Visible = p10_en;
                comboParam1.Visible = p11_en;
                // Clears the previous result, so a stale "Success" or failure message is not left
                // beside a new command.
                labelsuccess.Visible = false;
            }
            catch(Exception e)
            {
                MessageBox.Show("Error setting parameter labels " + e.Message);
            }
        }

        /// <summary>
        /// Sends a Modbus function 16 (write multiple registers) request to the address in
        /// tbAddress and returns the reply as one character per byte. Returns "" on a bad address
        /// or an exception. The framing is RTU or ASCII, following cboProtocol. reg_values must
        /// already hold 2 × num_regs bytes, most significant byte first.
        /// </summary>
        private string F16_cmd(byte start_adr, byte num_regs, string reg_values, int eep_delay)
        {
            string send_data = "";
            string resp_data = "";
            string ascii_data = "";
            byte lrc = 0;
            ushort crc = 0;
            byte local_addr = 0; // the local address is the destination
            // A normal function 16 reply has 8 bytes: address, function code, two bytes of start
            // address, two bytes of register count and two bytes of CRC.
            int MODBUS_ADDR_CMD_SIZE = 8;

            try
            {
                // get the address entered into the address entry box - convert to a byte integer
                local_addr = get_address(tbAddress.Text);
                // An address of 0 is rejected here, before anything is opened or written.
                if (local_addr==0)
                {
                    bad_address();
                    return "";
                }

                // Builds the binary frame one byte per char. For address 1, start 0x20 and 2
                // registers it is 01 10 00 20 00 02 04, followed by the 4 value bytes and the
                // check bytes: 13 bytes in RTU.
                send_data += ((char)local_addr).ToString(); // 1 byte
                send_data += ((char)0x10).ToString(); // function code 1byte
                // start_adr and num_regs are bytes, so shifting them right by 8 always gives 0.
                // The high bytes on the wire are always zero, and only addresses and counts up to
                // 255 can be expressed.
                send_data += ((char)(start_adr >> 8)).ToString(); // high byte of 16-bit address
                send_data += ((char)(start_adr)).ToString();
                send_data += ((char)(num_regs >> 8)).ToString(); // 2 bytes
                send_data += ((char)(num_regs)).ToString();
                // The byte count is twice the register count, truncated to one byte. For example,
                // 2 registers give 4 and 3 registers give 6.
                send_data += ((char)(num_regs << 1)).ToString(); // byte count = 2 bytes/word
                send_data += reg_values; // send the values - MSB LSB

                if (cboProtocol.SelectedIndex == (int)protocol.MODBUSRTU)
                {
                    // The RTU CRC goes low byte first, the opposite of the register values, which
                    // go high byte first.
                    crc = getCRC16(send_data);
                    send_data += ((char)(crc & 0xFF)).ToString();
                    send_data += ((char)(crc >> 8)).ToString();
                }
                else
                {
                    // In ASCII mode the LRC is appended to the binary frame first, and the whole
                    // frame, LRC included, is then converted to text by modbus_cmd2ASCII.
                    lrc = getLRC(send_data);
                    send_data += ((char)lrc).ToString();
                    ascii_data = modbus_cmd2ASCII(send_data);
                }

                if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }
                // Clears the receive buffer before writing, so the reply read next belongs to this
                // request.
                serialPort1.ReadExisting();
                if (cboProtocol.SelectedIndex == (int)protocol.MODBUSRTU)
                {
                    serialPort1.Write(send_data);
                    Add2Status("Sent " + hex2ASCII(send_data, hex_style.SHOW_ALL_HEX));

                    // The extra wait before reading gives the device time to store the new values.
                    // eep_delay is also passed to ReadStringModbus.
                    if (eep_delay > 0)
                    {
                        delayms(eep_delay); // wait for eeprom write
                    }
                    resp_data = ReadStringModbus(MODBUS_ADDR_CMD_SIZE, eep_delay);
                    Add2Status("Received " + hex2ASCII(resp_data, hex_style.SHOW_ALL_HEX));
                    // delay_3P5 runs after every RTU exchange, and also in the catch block, so the
                    // next request never follows this one straight away.
                    delay_3P5();
                }
                else
                {
                    serialPort1.Write(ascii_data);
                    Add2Status("Sent " + ascii_data);

                    // The ASCII reply is converted back to binary, so callers see the same layout
                    // in both modes: address at index 0 and function code at index 1.
                    ascii_data = ReadStringModbusASCII();
                    resp_data = modbus_ASCII2cmd(ascii_data);
                    Add2Status("Received " + ascii_data);
                }
                return resp_data;
            }
            catch (Exception e)
            {
                // The exception message is shown to the user. The "" return makes the caller's
                // length check report a short response.
                MessageBox.Show("Error sending F16 command " + e.Message);
                delay_3P5();
                return "";
            }
        }

        #region modbus
        /// <summary>
        /// Writes two registers at UNIT_VOLTAGE_ADR: ADMIN_KEY first, then the chosen voltage code.
        /// On success it reads the model back through get_model_modbus(true), so the displayed unit
        /// details match the device.
        /// </summary>
        private void set_unit_voltage_modbus()
        {
            string send_data = "";
            string temp = "";
            byte func_code = 0x10;
            byte adr = UNIT_VOLTAGE_ADR;
            byte num_regs = 2;
            bool success = false;

            try
            {
                Add2Status("------ Set CDPMB Voltage ------");
                // ADMIN_KEY takes the first register, high byte first. The setting itself is the
                // second register.
                send_data += ((char)(ADMIN_KEY >> 8)).ToString();
                send_data += ((char)(ADMIN_KEY & 0xFF)).ToString();
                send_data += (char)(0); // msb 0
                // Combo index 0 sends 5, and any other index, including -1 when nothing is
                // selected, sends 12.
                if (comboParam.SelectedIndex == 0)
                {
                    send_data += ((char)(5)).ToString();
                }
                else
                {
                    send_data += ((char)(12)).ToString();
                }

                // Waits 10 ms for the device to store the value before the reply is read.
                temp = F16_cmd(adr, num_regs, send_data, 10);
                // A reply must be longer than 4 characters to be checked. An empty string from
                // F16_cmd after a failure lands in the short-response branch.
                if (temp.Length > 4)
                {
                    if (validate_check_chars(temp))
                    {
                        // The reply character is compared with the byte from get_address by
                        // numeric value. tbAddress is read again here, so the check uses the
                        // address as it reads now.
                        if (temp[0] == get_address(tbAddress.Text))
                        {
                            // The normal reply echoes 0x10. An exception reply sets the top bit,
                            // 0x10 | 0x80 = 0x90, and show_modbus_error decodes it.
                            if (temp[1] == func_code)
                            {
                                labelsuccess.Text = "Success";
                                success = true;
                            }
                            else if (temp[1] == (func_code | 0x80))
                            {
                                labelsuccess.Text = "FAILED ... MODBUS error";
                                show_modbus_error(temp);
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED .. unknown reason";
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. returned address incorrect";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. crc error";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. short response";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);

                // The model is read again only after a confirmed write, so a failed write leaves
                // the displayed model unchanged.
                if (success)
                {
                    get_model_modbus(true);
                }
                return;

            }
            catch (Exception e)
            {
                Add2Status("Set voltage failed " + e.Message);
            }
        }

        /// <summary>
        /// Writes ADMIN_KEY and an interface code to two registers at INTERFACE_ADR. The reply is
        /// checked in the same order as for the voltage setting, and a success also refreshes the
        /// model display.
        /// </summary>
        private void set_interface_modbus()
        {
            string send_data = "";
            string temp = "";
            byte func_code = 0x10;
            byte adr = INTERFACE_ADR;
            byte num_regs = 2;
            bool success = false;
            try
            {
                Add2Status("------ Set CDPMB Interface ------");
                send_data += ((char)(ADMIN_KEY >> 8)).ToString();
                send_data += ((char)(ADMIN_KEY & 0xFF)).ToString();
                send_data += (char)(0); // msb 0
                // Combo index 0 sends 2, and any other index sends 4. The most significant byte of
                // the register is always 0.
                if (comboParam.SelectedIndex == 0)
                {
                    send_data += ((char)(2)).ToString();
                }
                else
                {
                    send_data += ((char)(4)).ToString();
                }

                // Uses the same 10 ms store delay as the voltage setting.
                temp = F16_cmd(adr, num_regs, send_data, 10);
                if (temp.Length > 4)
                {
                    if (validate_check_chars(temp))
                    {
                        if (temp[0] == get_address(tbAddress.Text))
                        {
                            if (temp[1] == func_code)
                            {
                                labelsuccess.Text = "Success";
                                success = true;
                            }
                            else if (temp[1] == (func_code | 0x80))
                            {
                                labelsuccess.Text = "FAILED .. MODBUS error reported..";
                                show_modbus_error(temp);
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED .. unknown reason";
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. returned address incorrect";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED to valicate CRC/LRC";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. short response";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);

                if (success)
                {
                    // The model is read back after success, as in set_unit_voltage_modbus.
                    get_model_modbus(true);
                }
            }
            catch (Exception e)
            {
                Add2Status("Set interface failed " + e.Message);
            }
        }
        #endregion //modbus

        

        #region prinovan
        
        // Set Unit Voltage
        private void set_unit_voltage_prinovan()
        {
            // Sets the unit voltage with the text protocol. Unlike the other prinovan commands it
            // takes the destination from CDPM_address, not from tbAddress, and it has no check for
            // address 0.
            string send_data = "";
            string resp_string = "";
            bool send_addr = false;
            bool success = false;

            try
            {
                // Prefixes the raw address byte for values below 248, the same rule as the 1–247
                // check in the other commands.
                if (CDPM_address < 248)
                {
                    send_data += ((char)(CDPM_address)).ToString();
                    send_addr = true;
                }
                // The frame is "F", COMMAND_KEY, "Y_", a raw code byte (5 for combo index 0, 12
                // otherwise) and "^". hex2ASCII with SHOW_PRINTABLE is used for the log because
                // the code byte is not printable.
                send_data += "F";
                send_data += COMMAND_KEY;
                send_data += "Y";
                send_data += "_";
                if (comboParam.SelectedIndex == 0)
                {
                    send_data += ((char)(5)).ToString();
                }
                else
                {
                    send_data += ((char)(12)).ToString();
                }
                send_data += "^";

                if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }
                serialPort1.ReadExisting();
                serialPort1.Write(send_data);
                if (send_addr)
                {
                    Add2Status("Sent " + hex2ASCII(send_data, hex_style.SHOW_PRINTABLE));
                }
                else
                {
                    Add2Status("Sent " + hex2ASCII(send_data, hex_style.SHOW_PRINTABLE));
                }
                // Waits 10 ms before reading, so the device can store the value before it replies.
                delayms(10); // time to have a command word saved
                resp_string = ReadString(8);
                if (send_addr)
                {
                    Add2Status("Received " + addressAsHex(resp_string));
                }
                else
                {
                    Add2Status("Received " + resp_string);
                }
                // Any reply longer than one character is checked. The address byte, if one was
                // sent, is stripped before the text is compared.
                if (resp_string.Length > 1)
                {
                    if (send_addr)
                    {
                        byte addr = (byte)(resp_string[0]);
                        resp_string = resp_string.Substring(1);
                        if (addr != (byte)(send_data[0]))
                        {
                            labelsuccess.Text = "Failed .. address mismatch";
                            Add2Status(labelsuccess.Text);
                            labelsuccess.Visible = true;
                            return;
                        }
                    }
                    // Only the exact reply "A^" counts as success. An "E_" anywhere in the reply
                    // is decoded and logged, but the label still reports no acknowledge.
                    if (resp_string == "A^")
                    {
                        labelsuccess.Text = "Success";
                        success = true;
                    }
                    else
                    {
                        labelsuccess.Text = "Failed -- no acknowledge received";
                        if (resp_string.IndexOf("E_") >= 0)
                        {
                            Add2Status(lookup_error(resp_string));
                        }
                    }
                }
                else
                {
                    labelsuccess.Text = "Failed .. no response";
                }
                Add2Status(labelsuccess.Text);
                labelsuccess.Visible = true;
                if (success)
                {
                    // A confirmed change refreshes the model display through
                    // get_model_prinovan(true).
                    get_model_prinovan(true);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error setting unit voltage " + e.Message);
            }
        }

        /// <summary>
        /// Writes register 4 with function 6. The register holds the text style in its top four
        /// bits and a count of seconds, 0–3600, in the low twelve. The value is parsed from
        /// num_secs, and F6_cmd is called with no store delay.
        /// </summary>
        private void show_text_msg_modbus(int style, string num_secs)
        {
            string send_data = "";
            string temp = "";
            byte func_code = 0x06; // single write
            byte reg = 4; // high byte text style - 0 normal, 1 reverse
                          // low 12 bits - number of seconds to save config (0 don't save config)

            ushort write_val = 0;
            int ivalue = -1;
            byte local_addr = 0; // the local address is the destination

            try
            {
                local_addr = get_address(tbAddress.Text);
                if (local_addr == 0)
                {
                    bad_address();
                    return;
                }
                // Builds the register value. For example, style 1 with num_secs "30" gives 0x1000
                // | 0x01E = 0x101E, sent as the bytes 0x10 and 0x1E. A style above 15 would spill
                // out of the 16-bit value when it is cast.
                write_val = (ushort)(style << 12);
                // Text that is not an integer, and values outside 0–3600, both end as "invalid
                // value" and send nothing.
                if (int.TryParse(num_secs, out ivalue))
                {
                    if ((ivalue >= 0) && (ivalue <= 3600))
                    {
                        // The & 0xFFF mask cannot change a value that is already within 0–3600,
                        // because 3600 is below 4096.
                        write_val |= (ushort)(ivalue & 0xFFF);
                        send_data += ((char)(write_val >> 8)).ToString();
                        send_data += ((char)(write_val & 0xFF)).ToString();

                        temp = F6_cmd(local_addr, reg, send_data, 0); // no eep_delay - eep written by config write
                        // A reply of 2 characters or fewer counts as no response. Longer replies
                        // are logged in hex before they are checked.
                        if (temp.Length > 2)
                        {
                            Add2Status("Received " + hex2ASCII(temp, hex_style.SHOW_ALL_HEX));
                            if (validate_check_chars(temp))
                            {
                                // Success needs both the echoed address and function code 6. The
                                // exception branch tests only the function code, 0x86.
                                if ((temp[0] == local_addr) && (temp[1] == func_code))
                                {
                                    labelsuccess.Text = "Success";
                                }
                                else if (temp[1] == (func_code | 0x80))
                                {
                                    labelsuccess.Text = "FAILED ... MODBUS error";
                                    show_modbus_error(temp);
                                }
                                else
                                {
                                    labelsuccess.Text = "FAILED .. unknown reason";
                                }
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED to valicate CRC/LRC";
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. no response";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. invalid value";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. invalid value";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);

            }
            catch (Exception e)
            {
                Add2Status("Set text style failed " + e.Message);
            }
        }


        /// <summary>
        /// Text-protocol version of the text message command. It sends "S_", a style letter taken
        /// from comboParam and the seconds from textBoxParam2, then waits for "A^".
        /// </summary>
        private void show_text_msg_prinovan()
        {
            string send_data = "";
            string temp = "";
            bool send_addr = false;
            byte temp_adr = 0;
            int ivalue = 0;

            try
            {
                temp_adr = get_address(tbAddress.Text);
                if (temp_adr == 0)
                {
                    bad_address();
                    return;
                }
                // Addresses 1–247 are prefixed as a raw byte and must be echoed in the reply, as
                // in the other text commands.
                if (temp_adr <= 247)
                {
                    send_data += ((char)(temp_adr)).ToString();
                    send_addr = true;
                }
                send_data += "S_";
                // Indexes 0, 1 and 2 append "S_", "F_" and "O_". Any other index appends nothing,
                // so the frame goes straight from "S_" to the number.
                if (comboParam.SelectedIndex == 0)
                {
                    send_data += "S_";
                }
                if (comboParam.SelectedIndex == 1)
                {
                    send_data += "F_";
                }
                if (comboParam.SelectedIndex == 2)
                {
                    send_data += "O_";
                }
                // The range is checked on the parsed integer, but the original text is what gets
                // sent. For example, "+30" passes and is sent as "+30".
                if (int.TryParse(textBoxParam2.Text, out ivalue))
                {
                    if ((ivalue >= 0) && (ivalue <= 3600))
                    {
                        // For address 5, index 1 and "30", the frame is byte 0x05 followed by
                        // "S_F_30^".
                        send_data += textBoxParam2.Text + "^";

                        if (!serialPort1.IsOpen)
                        {
                            serialPort1.Open();
                        }

                        serialPort1.ReadExisting();
                        serialPort1.Write(send_data);
                        if (send_addr)
                        {
                            Add2Status("Sent " + addressAsHex(send_data));
                        }
                        else
                        {
                            Add2Status("Sent " + send_data);
                        }
                        temp = ReadString(8);
                        if (send_addr)
                        {
                            Add2Status("Received " + addressAsHex(temp));
                        }
                        else
                        {
                            Add2Status("Received " + temp);
                        }
                        if (temp.Length > 1)
                        {
                            if (send_addr)
                            {
                                temp_adr = (byte)(temp[0]);
                                temp = temp.Substring(1);
                                if (temp_adr != (byte)(send_data[0]))
                                {
                                    labelsuccess.Text = "FAILED .. no address match";
                                    Add2Status(labelsuccess.Text);
                                    labelsuccess.Visible = true;
                                    return;
                                }
                            }
                            // Any reply other than "A^" is passed to lookup_error, even when it
                            // does not start with "E_".
                            if (temp == "A^")
                            {
                                labelsuccess.Text = "Success";
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED .. no acknowledge";
                                Add2Status("FAILED " + lookup_error(temp));
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. no response";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. Number of seconds must be 0-3600";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. Number of seconds must be 0-3600";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
            }
            catch (Exception e)
            {
                MessageBox.Show("Error showing text msg " + e.Message);
            }
        }
        #endregion // prinovan

        #region set baud/parity
        /// <summary>
        /// Writes parity as the high byte and baud as the low byte of one register. The arguments
        /// are the values the device expects, and the UI combos are set to them on success.
        /// </summary>
        private void set_baud_modbus(int baud, int parity)
        {
            string send_data = "";
            string temp = "";
            byte local_addr=0;
            // Register 0 holds the baud and parity setting.
            byte reg=0;
            byte func_code = 6;

            try
            {
                Add2Status("------ Set CDPM Baud/Parity ------");
                local_addr = get_address(tbAddress.Text);
                if (local_addr == 0)
                {
                    bad_address();
                    return;
                }
                // Parity goes in the high byte and baud in the low byte. For example, baud 3 with
                // parity 1 is sent as the bytes 0x01 and 0x03.
                send_data += ((char)(parity)).ToString();
                send_data += ((char)(baud)).ToString();

                // F6_cmd gets a 15 ms store delay before the reply is read.
                temp = F6_cmd(local_addr, reg, send_data, 15);
                if (temp.Length > 2)
                {
                    if (validate_check_chars(temp))
                    {
                        // The combo boxes are updated only after the device has echoed both the
                        // address and function 6. set_connected(false) then drops the link, which
                        // was opened at the old settings.
                        if ((temp[0] == local_addr) && (temp[1] == func_code))
                        {
                            labelsuccess.Text = "Success";
                            // set the values in the box
                            comboBaud.SelectedIndex = baud;
                            cboParity.SelectedIndex = parity;
                            // requires disconnect and reconnect
                            set_connected(false);
                        }
                        else if (temp[1] == (func_code | 0x80))
                        {
                            labelsuccess.Text = "FAILED ... MODBUS error";
                            show_modbus_error(temp);
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. Modbus unknown reason";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED to valicate CRC/LRC";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. no response";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
            }
            catch (Exception e)
            {
                Add2Status("Set baud failed " + e.Message);
            }
        }

        /// <summary>
        /// Sets baud and parity with the text command "B_&lt;baud&gt;_&lt;parity&gt;^". Returns
        /// true only when the device replies "A^". On success it closes the serial port and sets
        /// the combo boxes to the new indexes, so the next connection uses the new settings.
        /// </summary>
        private bool set_baud_prinovan(int baud, int parity)
        {
            string send_data = "";
            string temp = "";
            bool send_addr = false;
            byte temp_adr = 0;
            bool ret = false;

            try
            {
                temp_adr = get_address(tbAddress.Text);
                if (temp_adr == 0)
                {
                    bad_address();
                    return ret;
                }
                if (temp_adr <= 247)
                {
                    send_data += ((char)(temp_adr)).ToString();
                    send_addr = true;
                }
                // For address 5, baud 3 and parity 1, the frame is byte 0x05 followed by "B_3_1^".
                // The numbers are sent as decimal text, not as raw bytes.
                send_data = send_data + "B_" + baud.ToString() + "_" + parity.ToString() + "^";

                if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }

                serialPort1.ReadExisting();
                serialPort1.Write(send_data);
                if (send_addr)
                {
                    Add2Status("Sent " + addressAsHex(send_data));
                }
                else
                {
                    Add2Status("Sent " + send_data);
                }
                // This command reads back with a larger argument to ReadString than the other set
                // commands do.
                temp = ReadString(56);
                if (send_addr)
                {
                    Add2Status("Received " + addressAsHex(temp));
                }
                else
                {
                    Add2Status("Received " + temp);
                }
                if (temp.Length > 1)
                {
                    if (send_addr)
                    {
                        temp_adr = (byte)(temp[0]);
                        temp = temp.Substring(1);
                        if (temp_adr != (byte)(send_data[0]))
                        {
                            labelsuccess.Text = "FAILED .. no address match";
                            labelsuccess.Visible = true;
                            Add2Status(labelsuccess.Text);
                            return ret;
                        }
                    }
                    // The port is closed before the combo boxes change. Any later command reopens
                    // it through the IsOpen check.
                    if (temp == "A^")
                    {
                        labelsuccess.Text = "Success .. (must re-connect)";
                        labelsuccess.Visible = true;
                        serialPort1.Close();
                        comboBaud.SelectedIndex = baud;
                        cboParity.SelectedIndex = parity;
                        ret = true;
                    }
                    else
                    {
                        labelsuccess.Text = "Error .. no acknowledge";
                        // Only replies that start with "E_" are decoded. Any other non-acknowledge
                        // leaves only the generic label text.
                        if (temp.StartsWith("E_"))
                        {
                            Add2Status("Error - " + lookup_error(temp));
                        }

                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. no response";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);

                // Returns false on every path except an acknowledged change, including a bad
                // address and an address mismatch.
                return ret;

            }
            catch (Exception e)
            {
                MessageBox.Show("Error setting baud rate " + e.Message);
                return false;
            }
        }
        #endregion // set baud/parity

        
        #region set factory scale

        /// <summary>
        /// Writes the factory scale to three registers at FACTORY_SCALE: ADMIN_KEY followed by the
        /// four bytes of a 32-bit float parsed from textBoxParam1.
        /// </summary>
        private void set_factory_scale_modbus()
        {
            string send_data = "";
            string temp = "";
            byte func_code = 0x10;
            byte adr = FACTORY_SCALE;
            // Three registers hold six bytes: two for the key and four for the float.
            byte num_regs = 3;
            byte[] temp_float_bytes = new byte[4];

            try
            {
                Add2Status("------ Set CDPMB Factory Scale ------");

                send_data += ((char)(ADMIN_KEY >> 8)).ToString();
                send_data += ((char)(ADMIN_KEY & 0xFF)).ToString();
                temp = textBoxParam1.Text;
                // Convert.ToSingle parses with the current culture and throws on text that is not
                // a number, which ends in the catch. BitConverter uses the machine byte order, so
                // on a little-endian PC 1.0 is sent as 00 00 80 3F, least significant byte first.
                temp_float_bytes = BitConverter.GetBytes(Convert.ToSingle(textBoxParam1.Text));
                for (int i = 0; i < 4; i++)
                {
                    send_data += ((char)(temp_float_bytes[i])).ToString();
                }

                // The larger 40 ms delay allows the float write to be stored before the reply is
                // read.
                temp = F16_cmd(adr, num_regs, send_data, 40); // 40ms eeprom write delay
                if (temp.Length > 4)
                {
                    if (validate_check_chars(temp))
                    {
                        if (temp[0] == get_address(tbAddress.Text))
                        {
                            if (temp[1] == func_code)
                            {
                                labelsuccess.Text = "Success";
                            }
                            else if (temp[1] == (func_code | 0x80))
                            {
                                labelsuccess.Text = "FAILED ... MODBUS error";
                                show_modbus_error(temp);
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED .. unknown reason";
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. returned address incorrect";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. crc/lrc error";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. short response";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
            }
            catch (Exception e)
            {
                Add2Status("Set Factory Scale failed " + e.Message);
            }
        }

        /// <summary>
        /// Sets the factory scale with the text command "F" + COMMAND_KEY + "S_" + value + "^". The
        /// value is sent as the text typed into textBoxParam1, after check_for_number accepts it.
        /// </summary>
        private void set_factory_scale_prinovan()
        {
            string send_data = "";
            string temp = "";
            bool send_addr = false;
            byte temp_adr = 0;
            try
            {
                // Non-numeric input is rejected before the address is read or the port is touched.
                if (check_for_number(textBoxParam1.Text, "d"))
                {
                    temp_adr = get_address(tbAddress.Text);
                    if (temp_adr == 0)
                    {
                        bad_address();
                        return;
                    }
                    if (temp_adr <= 247)
                    {
                        send_data += ((char)(temp_adr)).ToString();
                        send_addr = true;
                    }
                    // For address 5 and the entry "1.25", the frame is byte 0x05, then "F",
                    // COMMAND_KEY, "S_1.25^".
                    send_data = send_data + "F" + COMMAND_KEY + "S_" + textBoxParam1.Text + "^";

                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.Open();
                    }
                    serialPort1.ReadExisting();
                    serialPort1.Write(send_data);
                    if (send_addr)
                    {
                        Add2Status("Sent " + addressAsHex(send_data));
                    }
                    else
                    {
                        Add2Status("Sent " + send_data);
                    }
                    temp = ReadString(10);
                    if (send_addr)
                    {
                        Add2Status("Recieved " + addressAsHex(temp));
                    }
                    else
                    {
                        Add2Status("Received " + temp);
                    }
                    if (temp.Length > 1)
                    {
                        if (send_addr)
                        {
                            temp_adr = (byte)(temp[0]);
                            temp = temp.Substring(1);
                            if (temp_adr != (byte)(send_data[0]))
                            {
                                // On an address mismatch this method only logs the failure and
                                // returns, without changing labelsuccess.
                                Add2Status("FAILED .. no address match");
                                return;
                            }
                        }

                        // "A^" is the only success reply. An "E_" reply is decoded into the log,
                        // and any other reply logs the generic failure.
                        if (temp =="A^")
                        {
                            labelsuccess.Text = "Success";
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. no acknowledge";
                            if (temp.StartsWith("E_"))
                            {
                                Add2Status("Error - " + lookup_error(temp));
                            }
                            else
                            {
                                Add2Status(labelsuccess.Text);
                            }
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. no response";
                    }
                }
                else
                {
                    labelsuccess.Text = "The entry is not a valid number";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);

            }
            catch (Exception e)
            {
                labelsuccess.Text = "Error setting factory scale";
                labelsuccess.Visible = true;
                MessageBox.Show("Error setting factory scale - " + e.Message);
            }
        }
        #endregion // set factory scale

        #region set factory zero
        /// <summary>
        /// Writes the factory zero exactly as set_factory_scale_modbus writes the scale: ADMIN_KEY
        /// plus a four-byte float from textBoxParam1, to three registers at FACTORY_ZERO, with a 40
        /// ms store delay.
        /// </summary>
        private void set_factory_zero_modbus()
        {
            string send_data = "";
            string temp = "";
            byte func_code = 0x10;
            byte adr = FACTORY_ZERO;
            byte num_regs = 3;
            byte[] temp_float_bytes = new byte[4];

            try
            {
                Add2Status("------ Set CDPMB Factory Zero ------");
                send_data += ((char)(ADMIN_KEY >> 8)).ToString();
                send_data += ((char)(ADMIN_KEY & 0xFF)).ToString();
                temp = textBoxParam1.Text;
                // The float bytes are in machine byte order, as with the scale. An entry that
                // Convert.ToSingle cannot parse throws and is reported through Add2Status.
                temp_float_bytes = BitConverter.GetBytes(Convert.ToSingle(textBoxParam1.Text));
                for (int i = 0; i < 4; i++)
                {
                    send_data += ((char)(temp_float_bytes[i])).ToString();
                }

                temp = F16_cmd(adr, num_regs, send_data, 40); // 40ms eeprom write delay
                if (temp.Length > 4)
                {
                    if (validate_check_chars(temp))
                    {
                        if (temp[0] == get_address(tbAddress.Text))
                        {
                            if (temp[1] == func_code)
                            {
                                labelsuccess.Text = "Success";
                            }
                            else if (temp[1] == (func_code | 0x80))
                            {
                                labelsuccess.Text = "FAILED ... MODBUS error";
                                show_modbus_error(temp);
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED .. unknown reason";
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. returned address incorrect";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. crc/lrc error";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. short response";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
            }
            catch (Exception e)
            {
                Add2Status("Set Factory Zero failed " + e.Message);
            }
        }
        /// <summary>
        /// Sets the factory zero with the text command "F" + COMMAND_KEY + "Z_" + value + "^",
        /// after check_for_number accepts textBoxParam1.
        /// </summary>
        private void set_factory_zero_prinovan()
        {
            string send_data = "";
            string temp = "";
            bool send_addr = false;
            byte temp_adr = 0;
            try
            {
                if (check_for_number(textBoxParam1.Text, "d"))
                {
                    temp_adr = get_address(tbAddress.Text);
                    if (temp_adr == 0)
                    {
                        bad_address();
                        return;
                    }
                    if (temp_adr <= 247)
                    {
                        send_data += ((char)(temp_adr)).ToString();
                        send_addr = true;
                    }
                    // The number is sent as typed, after the optional raw address byte.
                    send_data = send_data + "F" + COMMAND_KEY + "Z_" + textBoxParam1.Text + "^";

                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.Open();
                    }
                    serialPort1.ReadExisting();
                    serialPort1.Write(send_data);
                    if (send_addr)
                    {
                        Add2Status("Sent " + addressAsHex(send_data));
                    }
                    else
                    {
                        Add2Status("Sent " + send_data);
                    }
                    delayms(30); // wait for eeprom write
                    // Reads only after the 30 ms wait above, which is longer than the wait used
                    // for the voltage command.
                    temp = ReadString(15);
                    if (send_addr)
                    {
                        Add2Status("Recieved " + addressAsHex(temp));
                    }
                    else
                    {
                        Add2Status("Received " + temp);
                    }
                    if (temp.Length > 1)
                    {
                        if (send_addr)
                        {
                            temp_adr = (byte)(temp[0]);
                            temp = temp.Substring(1);
                            if (temp_adr != (byte)(send_data[0]))
                            {
                                labelsuccess.Text = "FAILED .. no address match";
                                Add2Status(labelsuccess.Text);
                                return;
                            }
                        }

                        if (temp == "A^")
                        {
                            labelsuccess.Text = "Success";
                        }
                        else if (temp.StartsWith("E_"))
                        {
                            // Unlike the scale command, an "E_" reply puts the decoded error into
                            // labelsuccess itself, so the user sees the reason on the form.
                            labelsuccess.Text = lookup_error(temp);

                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. no acknowledge";
                        }
                        labelsuccess.Visible = true;
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. no response";
                    }
                }
                else
                {
                    labelsuccess.Text = "The entry is not a valid number";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
            }
            catch (Exception e)
            {
                labelsuccess.Text = "Error setting factory zero";
                labelsuccess.Visible = true;
                MessageBox.Show("Error setting factory zero - " + e.Message);
            }
        }
        #endregion // set factory zero

        #region set hw range
        /// <summary>
        /// Writes the hardware range index from comboParam to two registers at HW_RANGE_ADR, after
        /// ADMIN_KEY. On success it refreshes the model with get_model_modbus(true).
        /// </summary>
        private void set_hw_range_modbus()
        {
            string send_data = "";
            string temp = "";
            byte func_code = 0x10;
            byte adr = HW_RANGE_ADR;
            byte num_regs = 2;
            bool success = false;

            try
            {
                Add2Status("------ Set CDPMB HW Range ------");
                send_data += ((char)(ADMIN_KEY >> 8)).ToString();
                send_data += ((char)(ADMIN_KEY & 0xFF)).ToString();
                send_data += ((char)(0x00)).ToString(); // msb 0
                // The combo index is the value sent, in the low byte of the second register.
                int index = comboParam.SelectedIndex;
                send_data += ((char)(index)).ToString();
                // Only indexes 0–20 are sent. An empty selection (-1) is rejected here, even
                // though its byte has already been added to send_data.
                if ((index >= 0) && (index <= 20))
                {
                    temp = F16_cmd(adr, num_regs, send_data, 10); // 10ms eep write delay
                    if (temp.Length > 4)
                    {
                        if (validate_check_chars(temp))
                        {
                            if (temp[0] == get_address(tbAddress.Text))
                            {
                                if (temp[1] == func_code)
                                {
                                    labelsuccess.Text = "Success";
                                    success = true;
                                }
                                else if (temp[1] == (func_code | 0x80))
                                {
                                    labelsuccess.Text = "FAILED ... MODBUS error";
                                    show_modbus_error(temp);
                                }
                                else
                                {
                                    labelsuccess.Text = "FAILED .. unknown reason";
                                }
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED .. returned address incorrect";
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED to valicate CRC/LRC";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. short response";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. value out of range";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);

                // The model is refreshed only after a confirmed write.
                if (success)
                {
                    get_model_modbus(true);
                }
            }
            catch (Exception e)
            {
                Add2Status("Set HW Range failed " + e.Message);
                labelsuccess.Text = "FAILED .. ";
                labelsuccess.Visible = true;
            }
        }

        /// <summary>
        /// Sets the hardware range with the text protocol. The combo index goes as one raw byte
        /// between "R_" and "^", and nothing checks its range.
        /// </summary>
        private void set_hw_range_prinovan()
        {
            string send_data = "";
            string temp = "";
            bool send_addr = false;
            byte temp_adr = 0;
            try
            {
                temp_adr = get_address(tbAddress.Text);
                if (temp_adr == 0)
                {
                    bad_address();
                    return;
                }

                if (temp_adr <= 247)
                {
                    send_data += ((char)(temp_adr)).ToString();
                    send_addr = true;
                }
                send_data += "F" + COMMAND_KEY + "R_";
                // For index 3 the payload ends with byte 0x03 followed by '^'. That byte is not
                // printable, which is why the frame is logged through hex2ASCII or addressAsHex.
                send_data = send_data + ((char)(comboParam.SelectedIndex)).ToString() + "^";
                if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }
                serialPort1.ReadExisting();
                serialPort1.Write(send_data);
                if (send_addr)
                {
                    Add2Status("Sent " + addressAsHex(send_data));
                }
                else
                {
                    Add2Status("Sent " + hex2ASCII(send_data, hex_style.SHOW_PRINTABLE));
                }
                temp = ReadString(12);
                if (send_addr)
                {
                    Add2Status("Recieved " + addressAsHex(temp));
                }
                else
                {
                    Add2Status("Received " + temp);
                }
                // Replies of one character or less fall through without changing the label or
                // adding a status line.
                if (temp.Length > 1)
                {
                    if (send_addr)
                    {
                        temp_adr = (byte)(temp[0]);
                        temp = temp.Substring(1);
                        if (temp_adr != (byte)(send_data[0]))
                        {
                            labelsuccess.Text = "FAILED .. no address match";
                            Add2Status(labelsuccess.Text);
                            return;
                        }
                    }

                    // On success the main hardware range combo is set to the index just sent, and
                    // the model is read back with get_model_prinovan(false).
                    if (temp == "A^")
                    {
                        labelsuccess.Text = "Success";
                        comboBoxHWrange.SelectedIndex = comboParam.SelectedIndex;
                        // update model no
                        get_model_prinovan(false);
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. no acknowledge";
                        if (temp.StartsWith("E_"))
                        {
                            Add2Status("Error - " + lookup_error(temp));

                        }
                    }
                    labelsuccess.Visible = true;
                    Add2Status(labelsuccess.Text);

                }
            }
            catch (Exception e)
            {
                labelsuccess.Text = "Error setting hw range";
                labelsuccess.Visible = true;
                MessageBox.Show("Error setting hw range - " + e.Message);
            }
        }
        #endregion // set hw range

        /// <summary>
        /// Writes a DAC index, 0–31, from textBoxParam1 to two registers at DAC_ADR, after
        /// ADMIN_KEY, with a 10 ms store delay.
        /// </summary>
        private void set_dac_modbus()
        {
            string send_data = "";
            string temp = "";
            byte func_code = 0x10;
            byte adr = DAC_ADR;
            byte num_regs = 2;
            int index = 0;
            try
            {
                send_data += ((char)(ADMIN_KEY >> 8)).ToString();
                send_data += ((char)(ADMIN_KEY & 0xFF)).ToString();
                // Text that is not an integer and values outside 0–31 both report "value out of
                // range" and send nothing.
                if (int.TryParse(textBoxParam1.Text, out index))
                {
                    if ((index >= 0) && (index <= 31))
                    {
                        // The status header is logged only after the input has passed validation,
                        // so rejected entries leave no header in the log.
                        Add2Status("------ Set CDPMB DAC ------");
                        send_data += ((char)(0)).ToString();
                        send_data += ((char)(index)).ToString();

                        // The reply goes through the same checks as the other function 16 writes:
                        // length over 4, check characters, echoed address, then 0x10 or the 0x90
                        // exception code.
                        temp = F16_cmd(adr, num_regs, send_data, 10);
                        if (temp.Length > 4)
                        {
                            if (validate_check_chars(temp))
                            {
                                if (temp[0] == get_address(tbAddress.Text))
                                {
                                    if (temp[1] == func_code)
                                    {
                                        labelsuccess.Text = "Success";
                                    }
                                    else if (temp[1] == (func_code | 0x80))
                                    {
                                        labelsuccess.Text = "FAILED ... MODBUS error";
                                        show_modbus_error(temp);
                                    }
                                    else
                                    {
                                        labelsuccess.Text = "FAILED .. unknown reason";
                                    }
                                }
                                else
                                {
                                    labelsuccess.Text = "FAILED .. returned address incorrect";
                                }
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED to valicate CRC/LRC";
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. short response";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. value out of range";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. value out of range";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
            }
            catch (Exception e)
            {
                Add2Status("Set DAC failed " + e.Message);
                labelsuccess.Text = "FAILED .. ";
                labelsuccess.Visible = true;
            }
        }
        #endregion // buttonHandlers
    }
}
