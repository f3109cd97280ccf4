/*
 * Builds the command list for the chosen access level and lays out the parameter controls for
 * whichever command is picked in comboCommand. For a "get" command while connected, runit reads
 * from the meter over one of two protocols: a text protocol wrapped by send_prinovan, or Modbus
 * wrapped by read_regs_modbus and the F4/F6 helpers. Both paths report through labelsuccess and
 * the status log. comboCommand's index is the shared key, so command_names, load_commands and the
 * switch in runit must keep the same order. The low-level senders expect the caller to have a
 * valid address in tbAddress; if it is 0 they stop after bad_address.
 */
using System;
using System.Windows.Forms;

namespace CDPM_CFG
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Command names in the order buttonSendCmd_Click and runit switch on. The first 12 are for
        /// every user; 12 to 21 need administrator access.
        /// </summary>
        private string[] command_names = {
            "Get Version", "Get Model No", "Get Serial No", "Set Text Message", "Show Text Message",
            "Get Meter Value", "Set Baud/Parity", "Change Unit Address", "Set Annunciator",
            "Set Modbus Protocol", "Get Scale Factors", "Get User Entries",
            "Set Unit Voltage", "Set Serial No", "Set Factory Scale", "Set Factory Zero", "Set HW Range",
            "Set DAC Output", "Set Interface", "Get Factory Parameters", "Get Factory Scale/Zero", "Get DAC Value" };

        private void load_commands(access_type level)
        {
            try
            {
                // The index is saved before Clear, because clearing the items also clears the
                // selection.
                int selected = comboCommand.SelectedIndex;
                comboCommand.Items.Clear();
                // ADMIN shows all 22 names, which is the whole array; any other level shows only
                // the first 12. Raising the count above the array length would throw and end up in
                // the catch below.
                for (int i = 0; i < ((level == access_type.ADMIN) ? 22 : 12); i++)
                {
                    comboCommand.Items.Add(command_names[i]);
                }
                // The selection stays when the new list still holds it.
                if (selected < comboCommand.Items.Count)
                {
                    // Example: an admin has index 15 selected and drops to user level. 15 is not
                    // below 12, so nothing is set and the box is left with no selection. With
                    // nothing selected before, selected is -1, which is below Count, so -1 is
                    // written back and the box stays empty.
                    comboCommand.SelectedIndex = selected;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading commands " + ex.Message);
            }
        }

        /// <summary>
        /// Lays out the parameter area for the selected command and, for a "get" command while
        /// connected, shows what the meter answers.
        /// </summary>
        private void runit()
        {
            // This test relies on every Modbus variant in the protocol enum coming at or after
            // MODBUSRTU. Any index from there upward takes the Modbus branches below.
            bool modbus = (cboProtocol.SelectedIndex >= (int)protocol.MODBUSRTU);
            // Without a connection the layout is still built, but every meter read is skipped.
            bool get_it = CDPM_connected;

            try
            {
                // Everything is cleared and hidden first, so values and labels left over from the
                // previous command never show under the new one.
                comboParam.Items.Clear();
                comboParam1.Items.Clear();
                textBoxParam1.Text = "";
                textBoxParam2.Text = "";
                textBoxParam3.Text = "";
                labelp1.Text = "";
                labelp2.Text = "";
                labelp3.Text = "";
                // All eleven flags set to false hide every optional control. Each case then
                // switches on only the ones it needs, and the cases that make no such call leave
                // them all hidden.
                set_command_labels(false, false, false, false, false, false, false, false, false, false, false);

                switch (comboCommand.SelectedIndex)
                {
                    case 0: // get version
                        set_command_labels(true, false, false, true, false, false, false, false, false, false, false);
                        labelp1.Text = "Version";
                        if (get_it)
                            textBoxParam1.Text = modbus ? get_version_modbus() : get_version_versalent();
                        break;

                    case 1: // get model
                        set_command_labels(true, false, false, true, false, false, false, false, false, false, false);
                        labelp1.Text = "Model No";
                        if (get_it)
                            textBoxParam1.Text = modbus ? get_model_modbus(true) : get_model_prinovan(true);
                        break;

                    case 2: // get serial
                        set_command_labels(true, false, false, true, false, false, false, false, false, false, false);
                        labelp1.Text = "Serial No";
                        if (get_it)
                        {
                            // The text-protocol getter returns only a bool. On success it has
                            // already written the serial into labelSerialConnected, so the text is
                            // copied from that label.
                            if (modbus)
                                textBoxParam1.Text = get_serial_modbus(true);
                            else if (get_serial_prinovan(true))
                                textBoxParam1.Text = labelSerialConnected.Text;
                        }
                        break;

                    case 3: // set text message
                        set_command_labels(true, false, false, true, false, false, false, false, true, false, false);
                        labelp1.Text = "Message";
                        break;

                    case 4: // show text message
                        set_command_labels(false, true, false, true, true, false, false, false, true, true, false);
                        labelp1.Text = "Mode";
                        labelp2.Text = "Seconds";
                        comboParam.Items.AddRange(new object[] { "Show", "Flash", "Off" });
                        comboParam.SelectedIndex = 0;
                        break;

                    case 5: // get meter value
                        set_command_labels(true, false, false, true, false, false, false, false, false, false, false);
                        labelp1.Text = "Meter Value";
                        // Only the text protocol reads a meter value here. Under Modbus the box
                        // stays empty.
                        if (get_it && !modbus)
                            textBoxParam1.Text = get_meter_value_versalent();
                        break;

                    case 6: // set baud and parity
                        set_command_labels(false, false, false, true, true, false, false, false, true, true, true);
                        labelp1.Text = "Baud";
                        labelp2.Text = "Parity";
                        // The choices are copied from the main baud and parity boxes, so the new
                        // settings are picked from the same lists. The copied index keeps the
                        // current setting preselected, and -1 leaves the box blank.
                        foreach (object baud in comboBaud.Items)
                            comboParam.Items.Add(baud);
                        foreach (object parity in cboParity.Items)
                            comboParam1.Items.Add(parity);
                        comboParam.SelectedIndex = comboBaud.SelectedIndex;
                        comboParam1.SelectedIndex = cboParity.SelectedIndex;
                        break;

                    case 7: // change unit address
                        set_command_labels(true, false, false, true, false, false, false, false, true, false, false);
                        labelp1.Text = "New Address 0x";
                        textBoxParam1.MaxLength = 2;
                        break;

                    case 8: // set annunciator
                        set_command_labels(false, false, false, true, false, false, false, false, true, true, false);
                        labelp1.Text = "Annunciator";
                        comboParam.Items.AddRange(new object[] { "Off", "Continuous", "Flash" });
                        comboParam.SelectedIndex = 0;
                        break;

                    case 9: // set modbus protocol
                        set_command_labels(false, false, false, true, false, false, false, false, true, true, false);
                        labelp1.Text = "Modbus Type";
                        comboParam.Items.AddRange(new object[] { "RTU", "ASCII" });
                        comboParam.SelectedIndex = 0;
                        // The diagnostic counter list and its buttons appear only under Modbus.
                        // They stay visible after this case, because the reset at the top does not
                        // hide them.
                        if (modbus)
                        {
                            listView1.Items.Clear();
                            listView1.Visible = true;
                            btnClearCounters.Visible = true;
                            btnListen.Visible = true;
                            btnUnListen.Visible = true;
                            if (get_it)
                            {
                                // Each counter is a separate read through get_diag_register, one
                                // after another, so a meter that does not answer costs four round
                                // trips.
                                listView1.Items.Add(new ListViewItem(new string[] { "Bus Messages", get_diag_register(BUS_MSG_COUNT, 0) }));
                                listView1.Items.Add(new ListViewItem(new string[] { "Comm Errors", get_diag_register(COMM_ERROR_COUNT, 0) }));
                                listView1.Items.Add(new ListViewItem(new string[] { "Server Messages", get_diag_register(SERVER_MSG_COUNT, 0) }));
                                listView1.Items.Add(new ListViewItem(new string[] { "Overruns", get_diag_register(COMM_OVERRUN_COUNT, 0) }));
                            }
                        }
                        break;

                    case 10: // get scale factors
                        // No set_command_labels call is made here, so the parameter controls stay
                        // hidden. The populate methods fill their own fields.
                        if (get_it)
                        {
                            if (modbus)
                                populate_parameters_modbus(true);
                            else
                                populate_parameters_versalent(true);
                        }
                        break;

                    case 11: // get user entries
                        if (get_it)
                        {
                            if (modbus)
                                populate_entry_fields_modbus(true);
                            else
                                populate_entry_fields_versalent(true);
                        }
                        break;

                    case 12: // set unit voltage
                        set_command_labels(false, false, false, true, false, false, false, false, true, true, false);
                        labelp1.Text = "Unit Voltage";
                        comboParam.Items.AddRange(new object[] { "5 V", "12 V" });
                        comboParam.SelectedIndex = 0;
                        break;

                    case 13: // set serial no
                    case 14: // set factory scale
                    case 15: // set factory zero
                    case 17: // set dac output
                        set_command_labels(true, false, false, true, false, false, false, false, true, false, false);
                        // Substring(4) drops the leading "Set ". For example, "Set Factory Scale"
                        // becomes "Factory Scale" and "Set DAC Output" becomes "DAC Output". This
                        // depends on every name in this group starting with those four characters.
                        labelp1.Text = command_names[comboCommand.SelectedIndex].Substring(4);
                        break;

                    case 16: // set hw range
                        set_command_labels(false, false, false, true, false, false, false, false, true, true, false);
                        labelp1.Text = "HW Range";
                        foreach (object range in comboBoxHWrange.Items)
                            comboParam.Items.Add(range);
                        // The preset comes from the main HW range box, the same way the baud and
                        // parity case does it.
                        comboParam.SelectedIndex = comboBoxHWrange.SelectedIndex;
                        break;

                    case 18: // set interface
                        set_command_labels(false, false, false, true, false, false, false, false, true, true, false);
                        labelp1.Text = "Interface";
                        comboParam.Items.AddRange(new object[] { "RS-232", "RS-485" });
                        comboParam.SelectedIndex = 0;
                        break;

                    case 19: // get factory parameters
                        // This is the only case that shows three text fields and labelp4. The
                        // getters fill them directly.
                        set_command_labels(true, true, true, true, true, true, true, false, false, false, false);
                        labelp1.Text = "Factory Scale";
                        labelp2.Text = "Factory Zero";
                        labelp3.Text = "HW Range";
                        labelp4.Text = "DAC: ";
                        if (get_it)
                        {
                            if (modbus)
                                get_factory_params_modbus();
                            else
                                get_factory_params_prinovan();
                        }
                        break;

                    case 20: // get factory scale and zero
                        set_command_labels(true, true, false, true, true, false, false, false, false, false, false);
                        labelp1.Text = "Factory Scale";
                        labelp2.Text = "Factory Zero";
                        if (get_it)
                        {
                            // Scale and zero are two separate requests. If the first fails, the
                            // second still runs, and labelsuccess ends up showing only the second
                            // result.
                            textBoxParam1.Text = modbus ? get_factory_scale_modbus() : get_factory_scale_prinovan();
                            textBoxParam2.Text = modbus ? get_factory_zero_modbus() : get_factory_zero_versalent();
                        }
                        break;

                    case 21: // get dac value
                        set_command_labels(true, false, false, true, false, false, false, false, false, false, false);
                        labelp1.Text = "DAC Value";
                        // As with the meter value, the DAC value is read only over the text
                        // protocol.
                        if (get_it && !modbus)
                            textBoxParam1.Text = get_dac_value_versalent();
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error laying out command " + ex.Message);
            }
        }

        #region prinovan
        /// <summary>
        /// Sends a text-protocol command, with the unit address in front for addresses 1-247, and
        /// returns the reply without its address byte. Returns "" when the address is bad, the
        /// reply comes from another address or nothing comes back.
        /// </summary>
        private string send_prinovan(string cmd, int max)
        {
            // Frame layout: one raw byte holding the unit address, followed by the command text.
            // For example, address 5 with "p^" sends the char 0x05 and then "p^".
            string send_data = "";
            string temp = "";
            bool send_addr = false;
            byte temp_adr = get_address(tbAddress.Text);

            // get_address returns 0 for an unusable entry. Nothing is sent in that case.
            if (temp_adr == 0)
            {
                bad_address();
                return "";
            }
            // The range 1 to 247 is the Modbus unit-address range. Above 247 the command goes out
            // with no address byte, and the reply is passed back without an address check.
            if (temp_adr <= 247)
            {
                send_data += ((char)(temp_adr)).ToString();
                send_addr = true;
            }
            send_data += cmd;

            if (!serialPort1.IsOpen)
            {
                // The port is opened on demand and left open for later calls.
                serialPort1.Open();
            }
            // Bytes already waiting on the port are discarded, so an old or unsolicited reply is
            // not read as the answer to this command.
            serialPort1.ReadExisting();
            serialPort1.Write(send_data);
            // The address byte is not printable, so addressAsHex is used to log a readable form
            // when an address was sent.
            Add2Status("Sent " + (send_addr ? addressAsHex(send_data) : send_data));
            temp = ReadString(max);
            Add2Status("Received " + (send_addr ? addressAsHex(temp) : temp));
            // This failure text is the default. It stays in place unless the address check below
            // or the caller replaces it, so an empty reply is reported as no response.
            labelsuccess.Text = "FAILED .. no response";
            if (send_addr && (temp.Length > 0))
            {
                // The reply must echo the sent address. For example, sending 0x05 and getting back
                // "\x05A_abc^" passes and returns "A_abc^". A first byte of 0x06 fails with the
                // address-match message.
                if ((byte)(temp[0]) != temp_adr)
                {
                    labelsuccess.Text = "FAILED .. no address match";
                    return "";
                }
                temp = temp.Substring(1);
            }
            return temp;
        }

        /// <summary>
        /// The text of a one-field reply "A_text^", or "" with the reason in labelsuccess.
        /// </summary>
        private string get_field_prinovan(string cmd)
        {
            // 30 is passed as the max read length for the reply.
            string temp = send_prinovan(cmd, 30);
            string field = "";

            // For "A_1234^" the length is 7, so Substring(2, 4) gives "1234". "A_^" gives "",
            // which callers cannot tell apart from a failure.
            if (temp.StartsWith("A_") && temp.EndsWith("^"))
            {
                field = temp.Substring(2, temp.Length - 3);
                labelsuccess.Text = "Success";
            }
            else if (temp.StartsWith("E_"))
            {
                // An "E_" reply is turned into readable text by lookup_error.
                labelsuccess.Text = lookup_error(temp);
            }
            else if (temp.Length > 0)
            {
                // When temp is empty, labelsuccess keeps whatever send_prinovan set there, either
                // no response or no address match.
                labelsuccess.Text = "FAILED .. no acknowledge";
            }
            labelsuccess.Visible = true;
            Add2Status(labelsuccess.Text);
            return field;
        }

        private string get_model_prinovan(bool show_label)
        {
            string model = "";
            try
            {
                if (show_label) Add2Status("------ Get CDPM Model No ------");
                // An empty field means failure, and labelModelConnected keeps its previous text.
                model = get_field_prinovan("p^");
                if (model != "")
                    labelModelConnected.Text = model;
                return model;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error getting model number " + ex.Message);
                return model;
            }
        }

        private bool get_serial_prinovan(bool show_label)
        {
            string serial = "";
            try
            {
                if (show_label) Add2Status("------ Get CDPM Serial No ------");
                // The connected-serial label is the real output here. Callers read it back when
                // this returns true.
                serial = get_field_prinovan("z^");
                if (serial != "")
                    labelSerialConnected.Text = serial;
                return (serial != "");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error getting serial number " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets the annunciator: 0 off, 1 continuous, 2 flash.
        /// </summary>
        private void set_annunciator_prinovan(int mode)
        {
            string temp = "";
            try
            {
                Add2Status("------ Set CDPM Annunciator ------");
                // For example, mode 2 sends "L_2^". A plain "A^" is the acknowledgement, and the
                // max read is 8.
                temp = send_prinovan("L_" + mode.ToString() + "^", 8);
                if (temp == "A^")
                {
                    labelsuccess.Text = "Success";
                }
                else if (temp.StartsWith("E_"))
                {
                    // This adds a "FAILED .. " prefix that get_field_prinovan does not add for the
                    // same kind of error reply.
                    labelsuccess.Text = "FAILED .. " + lookup_error(temp);
                }
                else if (temp.Length > 0)
                {
                    labelsuccess.Text = "FAILED .. no acknowledge";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error setting annunciator " + ex.Message);
            }
        }
        #endregion // prinovan

        #region modbus
        /// <summary>
        /// Reads count registers from reg with function 4 and returns the checked reply, or "" with
        /// the reason in labelsuccess.
        /// </summary>
        private string read_regs_modbus(byte reg, byte count, string title)
        {
            string s = "";
            string result = "";
            // Function 4 is the standard Modbus "read input registers" code.
            byte func = 4;
            byte addr = 0;

            Add2Status("------ Get CDPMB " + title + " ------");
            addr = get_address(tbAddress.Text);
            if (addr == 0)
            {
                bad_address();
                return "";
            }
            // F4_cmd does the send and receive. Its reply is then checked in order: enough length,
            // matching check characters, and only then the function byte.
            s = F4_cmd(addr, reg, count, true);
            // A reply of 4 characters or fewer is treated as no reply at all.
            if (s.Length > 4)
            {
                if (validate_check_chars(s))
                {
                    // In reply frames, byte 0 is the address, byte 1 the function and byte 2 the
                    // byte count. The data starts at index 3.
                    if (s[1] == func)
                    {
                        // header (3), data and at least one check char
                        if (s.Length > 3 + 2 * count)
                        {
                            labelsuccess.Text = "Success";
                            result = s;
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. short response";
                        }
                    }
                    else if (s[1] == (func | 0x80))
                    {
                        labelsuccess.Text = "FAILED ... MODBUS error";
                        show_modbus_error(s);
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. unknown reason";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. crc/lrc does not match";
                }
            }
            else
            {
                labelsuccess.Text = "FAILED .. no response";
            }
            labelsuccess.Visible = true;
            Add2Status(labelsuccess.Text);
            return result;
        }

        /// <summary>
        /// The text held in count registers from reg, without padding.
        /// </summary>
        private string read_text_modbus(byte reg, byte count, string title)
        {
            // Each char in the reply holds one byte, so it is copied into a byte array for
            // get_modbus_str.
            string s = read_regs_modbus(reg, count, title);
            byte[] bytes = new byte[s.Length];

            for (int i = 0; i < s.Length; i++)
            {
                bytes[i] = (byte)s[i];
            }
            // address, function and byte count, the data, then two places that get_modbus_str drops
            return (s == "") ? "" : get_modbus_str(bytes, 5 + 2 * count);
        }

        /// <summary>
        /// One register as a number, or -1 on failure.
        /// </summary>
        private int read_value_modbus(byte reg, string title)
        {
            string s = read_regs_modbus(reg, 1, title);
            // Registers are big-endian. For example, s[3]=0x01 and s[4]=0x2C give 300. -1 works as
            // the failure value because a register value is never negative.
            return (s == "") ? -1 : (((byte)s[3] << 8) | (byte)s[4]);
        }

        private string get_model_modbus(bool show_label)
        {
            try
            {
                // 6 registers hold 12 characters of model text. The label is updated only on
                // success.
                string model = read_text_modbus(MODEL_NO_ADR, 6, "Model No");
                if (model != "")
                    labelModelConnected.Text = model;
                return model;
            }
            catch (Exception ex)
            {
                Add2Status("Error getting model " + ex.Message);
                return "";
            }
        }

        private string get_serial_modbus(bool show_label)
        {
            try
            {
                // 4 registers hold 8 characters of serial text.
                string serial = read_text_modbus(SERIAL_NO_ADR, 4, "Serial No");
                if (serial != "")
                    labelSerialConnected.Text = serial;
                return serial;
            }
            catch (Exception ex)
            {
                Add2Status("Error getting serial " + ex.Message);
                return "";
            }
        }

        private int get_brightness_modbus()
        {
            try
            {
                // This is register 3, read as a single value. -1 means the read failed.
                return read_value_modbus(3, "Brightness");
            }
            catch (Exception ex)
            {
                Add2Status("Error getting brightness " + ex.Message);
                return -1;
            }
        }

        private int get_hw_range_modbus()
        {
            try
            {
                return read_value_modbus(HW_RANGE_ADR, "HW Range");
            }
            catch (Exception ex)
            {
                Add2Status("Error getting hw range " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// The four user entries, 6 chars each in 12 registers from 17.
        /// </summary>
        private Modbus get_user_entries_modbus(bool show_label)
        {
            // status stays false unless the read succeeds, so callers should check it before using
            // the four strings.
            Modbus param = new Modbus();
            try
            {
                string s = read_regs_modbus(17, 12, "User Entries");
                if (s != "")
                {
                    // The 24 data bytes start after the 3-byte header. They are split into four
                    // 6-char fields at offsets 3, 9, 15 and 21, and each is trimmed of padding.
                    param.lowApplied = s.Substring(3, 6).Trim();
                    param.highApplied = s.Substring(9, 6).Trim();
                    param.displayLow = s.Substring(15, 6).Trim();
                    param.displayHigh = s.Substring(21, 6).Trim();
                    param.status = true;
                }
                return param;
            }
            catch (Exception ex)
            {
                Add2Status("Error getting user entries " + ex.Message);
                return param;
            }
        }

        /// <summary>
        /// Writes the annunciator mode (0 off, 1 continuous, 2 flash) to register 2.
        /// </summary>
        private void set_annunciator_modbus(int mode)
        {
            string readstring = "";
            byte adr = 0;
            // Function 6 is the standard Modbus "write single register" code, and a correct reply
            // echoes it.
            byte func = 6;

            try
            {
                Add2Status("------ Set CDPM Annunciator ------");
                adr = get_address(tbAddress.Text);
                if (adr == 0)
                {
                    bad_address();
                    return;
                }
                // The register value is sent as two raw bytes, high byte zero and low byte the
                // mode. For example, mode 2 becomes 0x00 0x02, so only modes 0 to 255 fit in the
                // low byte.
                readstring = F6_cmd(adr, 2, "\0" + (char)mode, 10);
                // Any reply longer than two characters has its check characters verified before
                // the function byte is read.
                if (readstring.Length > 2)
                {
                    if (!validate_check_chars(readstring))
                        labelsuccess.Text = "FAILED to valicate CRC/LRC";
                    else if (readstring[1] == func)
                        labelsuccess.Text = "Success";
                    else if (readstring[1] == (func | 0x80))
                    {
                        labelsuccess.Text = "FAILED ... MODBUS error";
                        show_modbus_error(readstring);
                    }
                    else
                        labelsuccess.Text = "FAILED .. unknown reason";
                }
                else
                    labelsuccess.Text = "FAILED .. no response";

                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
            }
            catch (Exception ex)
            {
                // Modbus errors are written to the status log instead of a message box, unlike the
                // text-protocol methods.
                Add2Status("Set annunciator failed " + ex.Message);
            }
        }
        #endregion // modbus
    }
}
