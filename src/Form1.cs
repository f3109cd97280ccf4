/*
 * Reads and writes the configuration of a meter device over serialPort1, using either a short
 * ASCII command protocol (the methods ending in _versalent) or Modbus (the methods ending in
 * _modbus). The ASCII requests share one pattern: get the address from tbAddress through
 * get_address, optionally prefix it as a raw byte, append a command letter and '^', purge the
 * port, write, read the reply with ReadString, strip and compare the echoed address, then split
 * the "A_" acknowledge into '_'-separated fields. The Modbus requests build frames through F4_cmd
 * or F16_cmd. Their replies are checked with validate_check_chars, the function code and the 0x80
 * exception bit before 4-byte floats are decoded. Every request reports its outcome in
 * labelsuccess and the Add2Status log, while the paint and menu handlers draw the form's frames
 * and switch between normal and administrator access.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
namespace CDPM_CFG
{
    public partial class Form1 : Form
    {
        #region board controls
        /// <summary>
        /// Draws the hand-made frame and connector lines of the configuration group on the Graphics
        /// the paint event supplies. Control positions are used directly as coordinates on the
        /// group box surface, so moving a text box in the designer moves its bracket or line with
        /// it.
        /// </summary>
        private void groupBoxConfig_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics graphic = e.Graphics;
                Pen pen = new Pen(Color.Black, 2);
                // Four 2-pixel lines inset by one pixel outline the group box, with the right and
                // bottom edges at Width-2 and Height-2 so the pen stays inside the client area.
                graphic.DrawLine(pen, 1, 1, 1, groupBoxConfig.Height - 2);
                graphic.DrawLine(pen, 1, 1, groupBoxConfig.Width - 2, 1);
                graphic.DrawLine(pen, groupBoxConfig.Width - 2, 1, groupBoxConfig.Width - 2, groupBoxConfig.Height - 2);
                graphic.DrawLine(pen, 1, groupBoxConfig.Height - 2, groupBoxConfig.Width - 2, groupBoxConfig.Height - 2);

                // Bracket 27 pixels left of the low-applied box, running from its vertical middle
                // (Top+12) down to the middle of the low display box, with short arms reaching to
                // 5 pixels before the boxes, visually pairing applied and displayed low values.
                graphic.DrawLine(pen, textBoxLowApplied.Left - 27, textBoxLowApplied.Top + 12, textBoxLowApplied.Left - 27, textBoxDisplayLow.Top + 12);
                graphic.DrawLine(pen, textBoxLowApplied.Left - 27, textBoxLowApplied.Top + 12, textBoxLowApplied.Left - 5, textBoxLowApplied.Top + 12);
                graphic.DrawLine(pen, textBoxLowApplied.Left - 27, textBoxDisplayLow.Top + 12, textBoxLowApplied.Left - 5, textBoxDisplayLow.Top + 12);

                // Same bracket shape for the high-applied and high display boxes.
                graphic.DrawLine(pen, textBoxHighApplied.Left - 27, textBoxHighApplied.Top + 12, textBoxHighApplied.Left - 27, textBoxDisplayHigh.Top + 12);
                graphic.DrawLine(pen, textBoxHighApplied.Left - 27, textBoxHighApplied.Top + 12, textBoxHighApplied.Left - 5, textBoxHighApplied.Top + 12);
                graphic.DrawLine(pen, textBoxHighApplied.Left - 27, textBoxDisplayHigh.Top + 12, textBoxHighApplied.Left - 5, textBoxDisplayHigh.Top + 12);

                // Each of the three scaling boxes gets a line from the midpoint of its right edge
                // to the midpoint of the Calculate button's left edge, so all three lines converge
                // on one point.
                graphic.DrawLine(pen, textBoxPrescale.Left + textBoxPrescale.Width, textBoxPrescale.Top + textBoxPrescale.Height / 2, buttonCalculate.Left, buttonCalculate.Top + buttonCalculate.Height / 2);
                graphic.DrawLine(pen, textBoxPostscale.Left + textBoxPostscale.Width, textBoxPostscale.Top + textBoxPostscale.Height / 2, buttonCalculate.Left, buttonCalculate.Top + buttonCalculate.Height / 2);
                graphic.DrawLine(pen, textBoxScale.Left + textBoxScale.Width, textBoxScale.Top + textBoxScale.Height / 2, buttonCalculate.Left, buttonCalculate.Top + buttonCalculate.Height / 2);
                pen.Dispose();
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error painting control frame " + excep.Message);
            }
        }
        #endregion
        #region Menu Items

        private void normalToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Opens the password panel above the other controls and refills the test-count choices.
        /// The access level itself only changes later in buttonAccessSubmit_Click.
        /// </summary>
        private void administratorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                groupBoxAccess.Visible = true;
                groupBoxAccess.BringToFront();
                textBoxAccessPassword.Focus();

                // Clearing first keeps the list at eleven entries however often the menu item is
                // chosen.
                cboTestCount.Items.Clear();
                cboTestCount.Items.Add("1");
                cboTestCount.Items.Add("5");
                cboTestCount.Items.Add("10");
                cboTestCount.Items.Add("25");
                cboTestCount.Items.Add("50");
                cboTestCount.Items.Add("100");
                cboTestCount.Items.Add("250");
                cboTestCount.Items.Add("500");
                cboTestCount.Items.Add("1000");
                cboTestCount.Items.Add("2500");
                cboTestCount.Items.Add("5000");
                // Index 3 selects "25" as the default test count.
                cboTestCount.SelectedIndex = 3;
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error executing admin control box " + excep.Message);
            }
        }
        private void setAccessToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Hides the password panel without touching the current access level.
        /// </summary>
        private void buttonAccessCancel_Click(object sender, EventArgs e)
        {
            try
            {
                groupBoxAccess.Visible = false;
                // Forces an immediate repaint of groupBoxConfig so the lines drawn in
                // groupBoxConfig_Paint reappear where the hidden panel covered them.
                groupBoxConfig.Refresh();
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error closing access control frame " + excep.Message);
            }
        }
        private void buttonAccessSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                // Any text other than the exact passcode drops access back to NORMAL, so a wrong
                // entry also revokes an earlier administrator grant and hides its menus.
                if (textBoxAccessPassword.Text == COMMAND_KEY)
                {
                    access = access_type.ADMIN;
                    accessNormalToolStripMenuItem.Text = "Access: Administrator";
                }
                else
                {
                    access = access_type.NORMAL;
                    accessNormalToolStripMenuItem.Text = "Access: Normal";
                }
                // The testing and set-defaults menus are shown only while access is ADMIN, so a
                // failed password hides them again.
                testingToolStripMenuItem.Visible = (access == access_type.ADMIN);
                setDefaultsToolStripMenuItem.Visible = (access == access_type.ADMIN);
                // load_commands receives the new access level after the menus are updated and
                // before the panel closes.
                load_commands(access);
                groupBoxAccess.Visible = false;
                groupBoxConfig.Refresh();
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error change Access Mode " + excep.Message);
            }
        }
        private void toolsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                groupBoxCommand.Visible = true;
                groupBoxCommand.BringToFront();
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error showing command frame " + excep.Message);
            }
        }
        #endregion
        #region Group Boxes
        /// <summary>
        /// Draws borders for groupBoxCommand and gbSerial through DrawBorder with a 4-pixel pen on
        /// every repaint of the command group.
        /// </summary>
        private void groupBoxCommand_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // CreateGraphics returns a surface for the form itself, not for the group box,
                // which is why it is disposed here explicitly along with the pen.
                Graphics graphic = CreateGraphics();
                Pen pen = new Pen(Color.Black, 4);
                DrawBorder(groupBoxCommand, graphic, pen);
                DrawBorder(gbSerial, graphic, pen);
                pen.Dispose();
                graphic.Dispose();
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error group box paint " + excep.Message);
            }
        }
        #endregion
        #region user interface controls
        /// <summary>
        /// Despite its name, this handler reads the selection of comboBoxHWrange, loads that
        /// range's low and high limits from rlim, then calls runit.
        /// </summary>
        private void comboCommand_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While startup is true the handler does nothing, so selection changes made during
            // form setup don't trigger limit lookups or runit.
            if (startup == false)
            {
                try
                {
                    RangeLimitLow = rlim.GetLowLimit(comboBoxHWrange.SelectedIndex);
                    RangeLimitHigh = rlim.GetHighLimit(comboBoxHWrange.SelectedIndex);
                    runit();
                }
                catch (Exception excep)
                {
                    MessageBox.Show("Error retrieving range limits " + excep.Message);
                }
            }
        }
        #endregion
        #region User functions
        /// <summary>
        /// CDPMV Direct value command - returns value after removing new line and extraneous text
        /// </summary>
        /// <returns></returns>
        private string get_meter_value_versalent()
        {
            // Sends the ASCII "m^" command and returns the value from an "A_<value>^" reply. It
            // returns an empty string when the address is invalid, the echoed address differs, or
            // no acknowledge arrives, and "??" when an exception occurs.
            try
            {
                string bytes_to_send = "";
                string temp = "";
                bool address_present = false;
                byte addr = 0;
                // get_address returning 0 is treated as an invalid address entry: bad_address
                // reports it and nothing is sent.
                addr = get_address(tbAddress.Text);
                if (addr == 0)
                {
                    bad_address();
                    return "";
                }
                // Addresses 1 to 247 go out as one raw character before the command. A larger
                // value sends the command with no address prefix, and the reply is then expected
                // to carry no address byte either.
                if ((addr <= 247))
                {
                    bytes_to_send += ((char)addr).ToString();
                    address_present = true;
                }
                // Command letter plus '^' terminator. With address 5 the bytes written are 0x05,
                // 'm', '^'.
                bytes_to_send += "m^";
                if (serialPort1.IsOpen == false) serialPort1.Open();
                // Purging before the write keeps leftover bytes from an earlier exchange from
                // being read as this command's reply.
                serialPort1.ReadExisting(); // purge buffer

                serialPort1.Write(bytes_to_send);
                if (address_present)
                {
                    Add2Status("Sent " + addressAsHex(bytes_to_send));
                }
                else
                {
                    Add2Status("Sent " + bytes_to_send);
                }
                temp = ReadString(20);
                if (address_present)
                {
                    Add2Status("Received " + addressAsHex(temp));
                }
                else
                {
                    Add2Status("Received " + temp);
                }
                // Replies of three characters or fewer, including an empty read, count as no
                // response.
                if (temp.Length > 3)
                {
                    if (address_present)
                    {
                        // The first reply byte must equal the address byte that was sent. It is
                        // removed before the acknowledge is checked, so later indexes refer to the
                        // unaddressed text.
                        addr = (byte)temp[0];
                        temp = temp.Substring(1);
                        if (addr != (byte)bytes_to_send[0])
                        {
                            labelsuccess.Text = "Failed to match address";
                            Add2Status(labelsuccess.Text);
                            labelsuccess.Visible = true;
                            return "";
                        }
                    }

                    // Example: after the address byte is removed, "A_12.34^" becomes "12.34^" and
                    // then "12.34" once the '^' is trimmed.
                    if (temp.Substring(0, 2) == "A_")
                    {
                        temp = temp.Substring(2); // strip off A_
                        temp = temp.Substring(0, temp.Length - 1); // get rid of trailing ^
                        labelsuccess.Text = "Success";
                    }
                    else
                    {
                        labelsuccess.Text = "Failed .. no acknowledge";
                        temp = "";
                    }
                }
                else
                {
                    labelsuccess.Text = "Failed .. no respone";
                    temp = "";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
                // Without an acknowledge no value is returned.
                return temp;
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error getting meter value " + excep.Message);
                // "??" marks an exception, so callers can tell it apart from the empty string used
                // for protocol failures.
                return "??";
            }
        }

        /// <summary>
        /// Fills the four range text boxes from the Modbus structure returned by
        /// get_user_entries_modbus. The show_label argument is not used here.
        /// </summary>
        private void populate_entry_fields_modbus(bool show_label)
        {
            try
            {
                // The four range fields are read from the device over Modbus.
                Modbus param = get_user_entries_modbus(true);
                textBoxLowApplied.Text = param.lowApplied;
                textBoxHighApplied.Text = param.highApplied;
                textBoxDisplayLow.Text = param.displayLow;
                textBoxDisplayHigh.Text = param.displayHigh;
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error populating entries " + excep.Message);
            }
        }

        /// <summary>
        /// Sends the ASCII "n^" command and splits the acknowledge into low applied, high applied,
        /// display low and display high. Nothing is sent unless CDPM_connected is true.
        /// </summary>
        private void populate_entry_fields_versalent(bool show_label)
        {
            string temp = "";
            string send_bytes = "";
            bool address_present = false;
            byte addr = 0;
            try
            {
                // When the device is not flagged as connected the user gets a message box and the
                // text boxes keep their old contents.
                if (CDPM_connected == true)
                {
                    if (show_label) Add2Status("------ Populate Entry Fields ------");
                    addr = get_address(tbAddress.Text);
                    if (addr == 0)
                    {
                        bad_address();
                        return;
                    }
                    if ((addr <= 247))
                    {
                        send_bytes += ((char)addr).ToString();
                        address_present = true;
                    };
                    if (serialPort1.IsOpen == false) serialPort1.Open();
                    // The address byte, if any, must already be in send_bytes before the command
                    // letter, so the prefix is built first.
                    send_bytes += "n^";
                    serialPort1.ReadExisting(); // purge buffer

                    serialPort1.Write(send_bytes);
                    if (address_present)
                    {
                        Add2Status("Sent " + addressAsHex(send_bytes));
                    }
                    else
                    {
                        Add2Status("Sent " + send_bytes);
                    }
                    temp = ReadString(50);
                    if (address_present)
                    {
                        Add2Status("Recieved " + addressAsHex(temp));
                    }
                    else
                    {
                        Add2Status("Received " + temp);
                    }
                    // A reply of two characters or fewer is ignored silently: no message appears
                    // and the text boxes stay unchanged.
                    if (temp.Length > 2)
                    {
                        if (address_present)
                        {
                            addr = (byte)temp[0];
                            temp = temp.Substring(1);
                            if (addr != (byte)send_bytes[0])
                            {
                                Add2Status("FAILED .. no address match");
                                return;
                            }
                        }
                        // The reply must start with "A_" and be longer than four characters after
                        // the address is removed. Example: "A_0_10_0.0_100.0^" gives low applied
                        // "0", high applied "10", display low "0.0" and display high "100.0". Each
                        // step keeps only the text after the field it just copied. A missing '_'
                        // or '^' makes Substring throw, which ends in the catch message.
                        if ((temp.Length > 4) && (temp.Substring(0, 2) == "A_"))
                        {
                            temp = temp.Substring(2); // strip off A_
                            textBoxLowApplied.Text = temp.Substring(0, temp.IndexOf("_"));
                            temp = temp.Substring(temp.IndexOf("_") + 1); // toss useless element
                            textBoxHighApplied.Text = temp.Substring(0, temp.IndexOf("_"));
                            temp = temp.Substring(temp.IndexOf("_") + 1); // toss useless element
                            textBoxDisplayLow.Text = temp.Substring(0, temp.IndexOf("_"));
                            temp = temp.Substring(temp.IndexOf("_") + 1); // toss useless element
                            textBoxDisplayHigh.Text = temp.Substring(0, temp.IndexOf("^"));
                        }
                        else
                        {
                            MessageBox.Show("Error .. invalid response received");
                        }
                        // Index 20 of the hardware range combo forces the applied range to 4 and
                        // 20 regardless of the device reply. This also happens after an invalid
                        // response was reported.
                        if ((comboBoxHWrange.SelectedIndex == 20)) // 4-20mA
                        {
                            textBoxLowApplied.Text = "4";
                            textBoxHighApplied.Text = "20";
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Cannot execute command -- CDPM not connected");
                }
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error retrieving user entry fields.." + excep.Message);
            }
        }
        #region private functions
        /// <summary>
        /// Turns an error reply of the form "E_&lt;n&gt;^" into a message from cdpm_errors.
        /// Example: "E_3^" becomes "3^", then "3", and returns cdpm_errors[3].
        /// </summary>
        private string lookup_error(string estring)
        {
            try
            {
                string result = "unknown error";
                int err = 0;
                // A string starting with "E_", or any string of length 4 or 5, is parsed as an
                // error code. A string shorter than two characters throws in Substring, and the
                // catch returns the input unchanged.
                if (estring.Substring(0, 2) == "E_" || estring.Length == 4 || estring.Length == 5)
                {
                    estring = estring.Substring(2);
                    estring = estring.Substring(0, estring.Length - 1);
                    // When the number cannot be parsed, err stays 0 and the message at index 0 is
                    // returned.
                    Int32.TryParse(estring, out err);
                    if (err < cdpm_errors.Length)
                    {
                        result = cdpm_errors[err];
                    }
                    else
                    {
                        result = "Failed to lookup error";
                    }
                }
                else
                {
                    result = "Bad Error Code returned = " + estring;
                }
                return result;
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error looking up error text " + excep.Message);
                // On an exception the raw error string is handed back as the message.
                return estring;
            }
        }

        /// <summary>
        /// Shows the Modbus scale factor and the two offsets in the text boxes and returns the
        /// status flag of the read, or false on any exception.
        /// </summary>
        private bool populate_parameters_modbus(bool show_label)
        {
            try
            {
                Modbus param = get_user_factors_modbus(true);
                // The format always yields at least nine characters ("0.0000000"), so Substring(0,
                // 9) cannot run past the end. Example: 1.5 gives "1.5000000" unchanged, while
                // 12.25 gives "12.2500000", cut to "12.250000".
                textBoxScale.Text = param.scale_factor.ToString("###0.0000000").Substring(0, 9);
                textBoxPrescale.Text = param.preoffset.ToString("###0.0000000").Substring(0, 9);
                textBoxPostscale.Text = param.postoffset.ToString("###0.0000000").Substring(0, 9);
                return param.status;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Sends the ASCII "c^" command and copies the scale factor, pre-offset and post-offset
        /// from the acknowledge into the text boxes. It returns false on any failure.
        /// </summary>
        private bool populate_parameters_versalent(bool show_label)
        {
            bool result = true;
            try
            {
                string send_bytes = "";
                string temp = "";
                string scale_factor = "";
                string preoffset = "";
                string postoffset = "";
                int position = 0;
                bool address_present = false;
                byte addr = 0;
                // When CDPM_connected is false nothing is sent and result keeps its initial value
                // of true.
                if (CDPM_connected == true)
                {
                    if (show_label) Add2Status("--Populate Parameters--");
                    addr = get_address(tbAddress.Text);
                    if (addr == 0)
                    {
                        bad_address();
                        return false;
                    }
                    if ((addr <= 247))
                    {
                        send_bytes += ((char)addr).ToString();
                        address_present = true;
                    }
                    send_bytes += "c^";
                    if (serialPort1.IsOpen == false) serialPort1.Open();
                    serialPort1.ReadExisting(); // purge buffer

                    serialPort1.Write(send_bytes);
                    if (address_present)
                    {
                        Add2Status("Sent " + addressAsHex(send_bytes));
                    }
                    else
                    {
                        Add2Status("Sent " + send_bytes);
                    }
                    temp = ReadString(100);
                    if (address_present)
                    {
                        Add2Status("Received " + addressAsHex(temp));
                    }
                    else
                    {
                        Add2Status("Received " + temp);
                    }
                    // Here the address byte is read without a length check. An empty reply throws,
                    // and the catch shows a message and returns false.
                    if (address_present)
                    {
                        addr = (byte)temp[0];
                        temp = temp.Substring(1);
                        if (addr != (byte)send_bytes[0])
                        {
                            Add2Status("FAILED .. no address match");
                            result = false;
                            return result;
                        }
                    }
                    // The reply is accepted only if it starts with 'A', is longer than 25
                    // characters, and ends with '^'. Anything else is logged as no response.
                    if ((temp[0] == 'A') && (temp.Length > 25) && (temp.Substring(temp.Length - 1, 1) == "^"))
                    {
                        // Skipping two characters drops the "A_" prefix. The fields follow as
                        // "<scale>_<pre>_<post>^", each split at the next '_', and the last one is
                        // split at '^'.
                        temp = temp.Substring(2);
                        position = temp.IndexOf('_');
                        scale_factor = temp.Substring(0, position);
                        temp = temp.Substring(position + 1);
                        position = temp.IndexOf('_');
                        preoffset = temp.Substring(0, position);
                        temp = temp.Substring(position + 1);
                        position = temp.IndexOf('^');
                        postoffset = temp.Substring(0, position);
                        textBoxScale.Text = scale_factor;
                        textBoxPrescale.Text = preoffset;
                        textBoxPostscale.Text = postoffset;
                    }
                    else
                    {
                        Add2Status("FAILED .. no response");
                        result = false;
                    }
                }
                return result;
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error populating parameters " + excep.Message);
                return false;
            }
        }
        /// <summary>
        /// Reports whether s parses as a double ("d") or an int ("i") using the current culture's
        /// number rules. Any other type code returns false.
        /// </summary>
        private bool check_for_number(string s, string stype)
        {
            try
            {
                bool result = false;
                // The two checks are independent ifs. Only the one matching stype runs, so result
                // stays false for unknown codes.
                if (stype == "d")
                {
                    double val;
                    result = Double.TryParse(s, out val);
                }
                if (stype == "i")
                {
                    int val;
                    result = Int32.TryParse(s, out val);
                }
                return result;
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error validating number field " + excep.Message);
                return false;
            }
        }
        /// <summary>
        /// Scans s for characters outside special_chars, allowing '.' everywhere. It counts periods
        /// and other accepted characters separately, and records the index of the first rejected
        /// character.
        /// </summary>
        private AllowedChars check_special_chars(string s)
        {
            AllowedChars result = new AllowedChars();
            try
            {
                result.all_match = true;
                int i = 0;
                int j = 0;
                bool found = false;
                // The scan stops at the first rejected character, so the counts cover only the
                // characters before failed_position.
                for (j = 0; j < s.Length; j++)
                {
                    for (i = 0; i < special_chars.Length; i++)
                    {
                        found = false;
                        // The '.' test sits inside the inner loop, so a period matches on the
                        // first pass and never depends on special_chars containing one.
                        if ((s[j] == '.') || (s[j] == special_chars[i]))
                        {
                            found = true;
                            break;
                        }
                    }
                    // Example: special_chars "0123456789" and s "1.5x" give period_count 1,
                    // char_count 2, all_match false and failed_position 3.
                    if (found == false)
                    {
                        result.all_match = false;
                        result.failed_position = j;
                        break;
                    }
                    else
                    {
                        if (s[j] == '.')
                        {
                            result.period_count++;
                        }
                        else
                        {
                            result.char_count++;
                        }
                    }
                }
                // An empty string returns all_match true with both counts at zero.
                return result;
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error validating message characters " + excep.Message);
                result.all_match = false;
                return result;
            }
        }
        #endregion
        #endregion
        #region AMS requests
        /// <summary>
        /// Modbus Version
        /// </summary>
        /// <returns></returns>
        private string get_version_modbus()
        {
            int index = 0;
            string result = "";
            string s = "";
            // Six registers equal twelve data bytes. The reply carries the address, function code
            // and byte count in the first three bytes, and the data follows from index 3.
            byte READ_HOLD_REGS_Fn = 4;
            byte NO_OF_READ_REGS_Lo = 6;
            byte addr = 0;
            try
            {
                // Reads six Modbus registers at FIRMWARE_VERS_ADR, checks that the reply is a
                // valid version frame containing "CDPMB", and returns the data bytes as text.
                // Along the way it shows five characters of the version in labelVersion.
                addr = get_address(tbAddress.Text);
                if (addr == 0)
                {
                    bad_address();
                    return "";
                }
                Add2Status("------ Get CDPMB Version ------");
                // The address was already checked as nonzero, and F4_cmd receives the register
                // address and register count for the read.
                s = F4_cmd(addr, FIRMWARE_VERS_ADR, NO_OF_READ_REGS_Lo, true);
                if (s.Length > 2)
                {
                    // validate_check_chars runs before any content test, so a corrupted frame is
                    // reported as a crc/lrc failure even if it happens to contain "CDPMB".
                    if (validate_check_chars(s))
                    {
                        // "CDPMB" must start after index 2, which places it in the data area
                        // rather than in the address, function or count bytes.
                        if ((s.Length > 12) && (s.IndexOf("CDPMB") > 2))
                        {
                            if (s[0] == addr)
                            {
                                if (s[1] == READ_HOLD_REGS_Fn)
                                {
                                    // s[2] is the byte count of the reply and must exceed 10 for
                                    // the version text to be taken.
                                    if (s[2] > 10)
                                    {
                                        // Copies every data byte up to but excluding the last two,
                                        // which are the check characters. labelVersion gets the
                                        // five characters after the first space in the frame, and
                                        // is reassigned the same value on each pass.
                                        for (index = 3; index < (s.Length - 2); index++)
                                        {
                                            result += s[index].ToString();
                                            labelVersion.Text = s.Substring(s.IndexOf(" ") + 1, 5);
                                        }
                                        labelsuccess.Text = "Success";
                                    }
                                    else
                                    {
                                        labelsuccess.Text = "Wrong number bytes returned ";
                                    }
                                }
                                else if (s[1] == (READ_HOLD_REGS_Fn + 0x80))
                                {
                                    // A function code of 4 plus 0x80 is the Modbus exception
                                    // reply, and show_modbus_error decodes it from the frame.
                                    labelsuccess.Text = "MODBUS Error ";
                                    show_modbus_error(s);
                                }
                                else
                                {
                                    labelsuccess.Text = "Unknown MODBUS error ";
                                }
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED .. invalid address returned";
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. response too short";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. crc/lrc failure";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. no response";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);

                // Returns an empty string on every failure path, and "?" only when an exception is
                // caught.
                return result;
            }
            catch (Exception excep)
            {
                Add2Status("Error getting brightness " + excep.Message);
                return "?";
            }
        }

        /// <summary>
        /// Versalent version
        /// </summary>
        /// <returns></returns>
        private string get_version_versalent()
        {
            // Sends the ASCII "V^" command and returns the version text after the first space of a
            // reply containing "CDPMV". It also shows that text in labelVersion.
            try
            {
                string response = "";
                string result = "?";
                string send_bytes = "";
                bool address_present = false;
                byte addr = 0;
                // When not connected nothing is sent and "?" is returned.
                if (CDPM_connected == true)
                {
                    if (serialPort1.IsOpen == false)
                        serialPort1.Open();
                    addr = get_address(tbAddress.Text);
                    if (addr == 0)
                    {
                        bad_address();
                        return "";
                    }
                    if ((addr <= 247))
                    {
                        send_bytes += ((char)addr).ToString();
                        address_present = true;
                    }
                    send_bytes += "V^";
                    if (serialPort1.IsOpen == false) serialPort1.Open();
                    serialPort1.ReadExisting(); // purge buffer

                    serialPort1.Write(send_bytes);
                    if (address_present)
                    {
                        Add2Status("Sent " + addressAsHex(send_bytes));
                    }
                    else
                    {
                        Add2Status("Sent " + send_bytes);
                    }

                    response = ReadString(20);
                    if (address_present)
                    {
                        Add2Status("Recieved " + addressAsHex(response));
                    }
                    else
                    {
                        Add2Status("Received " + response);
                    }
                    // Replies of five characters or fewer are treated as no response.
                    if (response.Length > 5)
                    {
                        if (address_present)
                        {
                            addr = (byte)response[0];
                            response = response.Substring(1);
                            if (addr != (byte)send_bytes[0])
                            {
                                Add2Status("FAILED .. no address match");
                                return "";
                            }
                        }
                        // IndexOf must be greater than 0, so "CDPMV" has to appear after at least
                        // one leading character such as the "A_" acknowledge.
                        if (response.IndexOf("CDPMV") > 0)
                        {
                            // Example: "A_CDPMV 1.23^" becomes "1.23^" after the first space, then
                            // "1.23" once the trailing character is removed.
                            response = response.Substring(response.IndexOf(" ") + 1);
                            response = response.Substring(0, response.Length - 1);
                            labelVersion.Text = response;
                            labelsuccess.Text = "Success";
                            result = response;
                        }
                        else
                        {
                            labelsuccess.Text = "Failed -- invalid format returned";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "Failed -- no response";
                    }
                    labelsuccess.Visible = true;
                    Add2Status(labelsuccess.Text);
                }
                return result;
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error retrieving CDPM version " + excep.Message);
                return "Unknown";
            }
        }
        /// <summary>
        /// Sends the ASCII "f^" command and returns the field after the last '_' of an "A_"
        /// acknowledge. It returns "?" for an error or unexpected reply and an empty string for no
        /// response or a bad address.
        /// </summary>
        private string get_dac_value_versalent()
        {
            string send_bytes = "";
            string result = "";
            bool address_present = false;
            byte addr = 0;
            string returned_value = "";
            try
            {
                addr = get_address(tbAddress.Text);
                if (addr == 0)
                {
                    bad_address();
                    return "";
                }
                if ((addr <= 247))
                {
                    send_bytes += ((char)addr).ToString();
                    address_present = true;
                }
                send_bytes += "f^";
                if (serialPort1.IsOpen == false) serialPort1.Open();
                // purge buffer
                serialPort1.ReadExisting();
                serialPort1.Write(send_bytes);
                if (address_present)
                {
                    Add2Status("Sent " + addressAsHex(send_bytes));
                }
                else
                {
                    // Without an address prefix the sent bytes are logged through hex2ASCII with
                    // only printable characters shown.
                    Add2Status("Sent " + hex2ASCII(send_bytes,hex_style.SHOW_PRINTABLE));
                }
                result = ReadString(40);
                if (address_present)
                {
                    Add2Status("Received " + addressAsHex(result));
                }
                else
                {
                    Add2Status("Received " + result);
                }
                if (result.Length > 2)
                {
                    if (address_present)
                    {
                        addr = (byte)result[0];
                        result = result.Substring(1);
                        if (addr != (byte)send_bytes[0])
                        {
                            labelsuccess.Text = "FAILED .. to get value - no address match";
                            labelsuccess.Visible = true;
                            return "";
                        }
                    }
                    // Example: "A_5_1234^" gives "1234^" after the last '_', then "1234" once '^'
                    // is trimmed.
                    if (result.Substring(0, 2) == "A_")
                    {
                        labelsuccess.Text = "Success";
                        result = result.Substring(result.LastIndexOf('_') + 1);
                        result = result.Substring(0, result.Length - 1);
                        returned_value = result;
                    }
                    else
                    {
                        // An "E_" reply replaces the status text with the looked-up error message.
                        // Other unrecognised replies leave labelsuccess showing its previous text.
                        if (result.Substring(0, 2) == "E_")
                        {
                            labelsuccess.Text = lookup_error(result);
                        }
                        returned_value = "?";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. to get value - no response";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
                return returned_value;
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error getting dac value " + excep.Message);
                return "?";
            }
        }

        /// <summary>
        /// Modbus factory zero
        /// </summary>
        /// <returns></returns>
        private string get_factory_zero_modbus()
        {
            // Reads two Modbus registers at FACTORY_ZERO and returns their four data bytes as a
            // float converted to text. It returns an empty string on any failure.
            string result = "";
            string retstr = "";
            byte READ_HOLD_REGS_Fn = 4;
            int index = 0;
            byte addr = 0;
            // Two registers hold the four bytes of one single-precision float.
            byte NO_OF_READ_REGS_Lo = 2;
            float zero_value = 0;
            byte[] binData = new byte[4];
            try
            {
                Add2Status("------ Get CDPMB Factory Zero ------");
                addr = get_address(tbAddress.Text);
                // Unlike the other Modbus reads here, the address is used without checking for
                // zero.
                retstr = F4_cmd(addr, FACTORY_ZERO, NO_OF_READ_REGS_Lo, true);

                if (retstr.Length > 0)
                {
                    if (validate_check_chars(retstr))
                    {
                        if (retstr.Length > 4)
                        {
                            if (retstr[1] == READ_HOLD_REGS_Fn)
                            {
                                // Data bytes at reply indexes 3 to 6 are copied in order, and
                                // BitConverter interprets them in this machine's byte order.
                                for (index = 0; index < 4; index++)
                                {
                                    binData[index] = (byte)retstr[index + 3];
                                }
                                zero_value = System.BitConverter.ToSingle(binData, 0);
                                result = zero_value.ToString();
                                labelsuccess.Text = "Success";
                            }
                            else if (retstr[1] == (READ_HOLD_REGS_Fn | 0x80))
                            {
                                labelsuccess.Text = "ERROR .. Modbus reported ";
                                show_modbus_error(retstr);
                            }
                            else
                            {
                                labelsuccess.Text = "ERROR .. Unknown Modbus error ";
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. short response";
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
            catch (Exception excep)
            {
                Add2Status("Error getting factory zero " + excep.Message);
                return result;
            }
        }

        /// <summary>
        /// Sends the ASCII "f^" command and returns the second '_'-separated field of the
        /// acknowledge as the zero value. It returns "?" when no usable value is found and an empty
        /// string for a bad or mismatched address.
        /// </summary>
        private string get_factory_zero_versalent()
        {
            string result = "";
            string temp = "";
            bool address_present = false;
            byte addr = 0;
            string zero_value = "?";
            try
            {
                addr = get_address(tbAddress.Text);
                if (addr == 0)
                {
                    bad_address();
                    return "";
                }
                if ((addr <= 247))
                {
                    address_present = true;
                    result += ((char)addr).ToString();
                }
                // The variable result holds the command being sent here, and it is later used to
                // compare the echoed address.
                result += "f^";
                if (serialPort1.IsOpen == false) serialPort1.Open();
                serialPort1.ReadExisting();
                serialPort1.Write(result);
                if (address_present)
                {
                    Add2Status("Sent " + addressAsHex(result));
                }
                else
                {
                    Add2Status("Sent " + addressAsHex(result));
                }
                temp = ReadString(70);
                if (address_present)
                {
                    Add2Status("Received " + addressAsHex(temp));
                }
                else
                {
                    Add2Status("Received " + addressAsHex(temp));
                }
                if (temp.Length > 2)
                {
                    if (address_present)
                    {
                        addr = (byte)temp[0];
                        temp = temp.Substring(1);
                        if (addr != (byte)result[0])
                        {
                            labelsuccess.Text = "FAILED .. no address match";
                            Add2Status(labelsuccess.Text);
                            labelsuccess.Visible = true;
                            return "";
                        }
                    }
                    if (temp.Substring(0, 2) == "A_")
                    {
                        temp = temp.Substring(2); // strip off A_
                        // Example: a reply "A_a_b_c^" drops "A_", then drops "a_", leaving "b_c^"
                        // and finally "b". Without a second '_' the last Substring throws, and the
                        // catch returns "?".
                        temp = temp.Substring(temp.IndexOf('_') + 1); // toss useless element
                        temp = temp.Substring(0, temp.IndexOf('_'));
                        if (temp.Length > 0)
                        {
                            labelsuccess.Text = "Success";
                            zero_value = temp;
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. no parameter";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. no acknowledge";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. no response";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
                return zero_value;
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error getting factory zero " + excep.Message);
                return "?";
            }
        }

        /// <summary>
        /// Modbus scale factors
        /// </summary>
        /// <param name="show_label"></param>
        /// <returns></returns>
        private Modbus get_user_factors_modbus(bool show_label)
        {
            // Reads six Modbus registers at SCALE_PRE_POST_ADR and decodes three floats: scale
            // factor, pre-offset and post-offset. The returned Modbus object has status set to
            // true only on the full success path.
            string result = "";
            byte READ_HOLD_REGS_Fn = 4;
            // Six registers make twelve data bytes, which is three 4-byte floats.
            byte NO_OF_READ_REGS_Lo = 6;
            int index = 0;
            byte addr = 0;
            byte[] binData = new byte[4];
            Modbus param = new Modbus();
            try
            {
                if (show_label) Add2Status("------ Get CDPMB Scale Factors ------");
                addr = get_address(tbAddress.Text);
                if (addr == 0)
                {
                    bad_address();
                    param.status = false;
                    return param;
                }
                result = F4_cmd(addr, SCALE_PRE_POST_ADR, NO_OF_READ_REGS_Lo, true);

                if (result.Length > 4)
                {
                    if (validate_check_chars(result))
                    {
                        if (result[1] == READ_HOLD_REGS_Fn)
                        {
                            // Length above 15 guarantees that index 14, the last byte of the third
                            // float, exists.
                            if (result.Length > 15)
                            {
                                // The floats start at reply indexes 3, 7 and 11, following the
                                // address, function code and byte count bytes.
                                for (index = 0; index < 4; index++)
                                {
                                    binData[index] = (byte)result[index + 3];
                                }
                                param.scale_factor = System.BitConverter.ToSingle(binData, 0);
                                for (index = 0; index < 4; index++)
                                {
                                    binData[index] = (byte)result[index + 7];
                                }
                                param.preoffset = System.BitConverter.ToSingle(binData, 0);
                                for (index = 0; index < 4; index++)
                                {
                                    binData[index] = (byte)result[index + 11];
                                }
                                param.postoffset = System.BitConverter.ToSingle(binData, 0);
                                labelsuccess.Text = "Success";
                                param.status = true;
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED .. short response";
                            }
                        }
                        else if (result[1] == (READ_HOLD_REGS_Fn | 0x80))
                        {
                            labelsuccess.Text = "Error .. Modbus reported ..";
                            show_modbus_error(result);
                        }
                        else
                        {
                            labelsuccess.Text = "Unknown modbus error";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. crc/lrc does not match";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. short response";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
                return param;
            }
            catch (Exception excep)
            {
                Add2Status("Error getting scaling factors " + excep.Message);
                return param;
            }
        }
        /// <summary>
        /// Writes the three scaling values from the text boxes to the device with a Modbus write of
        /// seven registers, and returns true only when the reply echoes the address and function
        /// 16.
        /// </summary>
        private bool set_user_factors_modbus()
        {
            bool result = false;
            string msgstr = "";
            string retstr = "";
            byte WRITE_HOLD_REGS_Fn = 16;
            byte NO_OF_WRITE_REGS_Lo = 7;
            byte[] binData = new byte[4];
            float pre_value = 0;
            float post_value = 0;
            float scale_value = 0;
            try
            {
                // All three boxes must parse as floats. If any fails, nothing is sent, no status
                // is shown, and false is returned.
                if ((float.TryParse(textBoxPrescale.Text, out pre_value))
                    &&
                    (float.TryParse(textBoxPostscale.Text, out post_value))
                    &&
                    (float.TryParse(textBoxScale.Text, out scale_value))
                    )
                {
                    Add2Status("------ Set CDPMB Scale Factors ------");
                    // Each float is added to the message as four characters, one per byte in
                    // BitConverter order: scale, then pre-offset, then post-offset, twelve bytes
                    // in all.
                    binData = System.BitConverter.GetBytes(scale_value);
                    for (int i = 0; i < 4; i++)
                    {
                        msgstr += ((char)binData[i]).ToString();
                    }
                    binData = System.BitConverter.GetBytes(pre_value);
                    for (int i = 0; i < 4; i++)
                    {
                        msgstr += ((char)binData[i]).ToString();
                    }
                    binData = System.BitConverter.GetBytes(post_value);
                    for (int i = 0; i < 4; i++)
                    {
                        msgstr += ((char)binData[i]).ToString();
                    }
                    // A zero byte and a flag byte bring the payload to fourteen bytes, matching
                    // the seven 2-byte registers in the write count.
                    msgstr += "\0";
                    // The flag byte is 1 when checkBoxNV is ticked, otherwise 0.
                    if (checkBoxNV.Checked == true)
                    {
                        msgstr += "\x01";
                    }
                    else
                    {
                        msgstr += "\0";
                    }

                    // F16_cmd takes the start register, the register count, the payload and 70.
                    // The address is not passed in, and the reply's address is compared against
                    // tbAddress afterwards.
                    retstr = F16_cmd(SCALE_PRE_POST_ADR, NO_OF_WRITE_REGS_Lo, msgstr, 70);
                    if (retstr.Length > 4)
                    {
                        if (validate_check_chars(retstr))
                        {
                            // get_address is evaluated again here, so editing tbAddress between
                            // sending and receiving would change the expected value.
                            if (retstr[0] == get_address(tbAddress.Text))
                            {
                                if (retstr[1] == WRITE_HOLD_REGS_Fn)
                                {
                                    labelsuccess.Text = "Success";
                                    result = true;
                                }
                                else if (retstr[1] == (WRITE_HOLD_REGS_Fn | 0x80))
                                {
                                    labelsuccess.Text = "FAILED ... MODBUS error";
                                    show_modbus_error(retstr);
                                }
                                else labelsuccess.Text = "FAILED .. unknown reason";
                            }
                            else labelsuccess.Text = "FAILED .. returned address incorrect";
                        }
                        else labelsuccess.Text = "FAILED .. crc/lrc error";
                    }
                    else labelsuccess.Text = "FAILED .. short response";

                    labelsuccess.Visible = true;
                    Add2Status(labelsuccess.Text);
                }
                return result;
            }
            catch (Exception excep)
            {
                Add2Status("Set User Factors failed " + excep.Message);
                return result;
            }
        }
        /// <summary>
        /// Same flow as get_factory_zero_modbus, but it reads the two registers at FACTORY_SCALE
        /// and rejects a zero address before sending.
        /// </summary>
        private string get_factory_scale_modbus()
        {
            string result = "";
            string retstr = "";
            byte READ_HOLD_REGS_Fn = 4;
            int index = 0;
            byte addr = 0;
            byte NO_OF_READ_REGS_Lo = 2;
            float scale_value = 0;
            byte[] binData = new byte[4];
            try
            {
                Add2Status("------ Get CDPMB Factory Scale ------");
                addr = get_address(tbAddress.Text);
                if (addr == 0)
                {
                    bad_address();
                    return "";
                }
                // Two registers give one 4-byte float, and the reply must still pass the
                // check-character, length and function-code tests before it is decoded.
                retstr = F4_cmd(addr, FACTORY_SCALE, NO_OF_READ_REGS_Lo, true);

                if (retstr.Length > 0)
                {
                    if (validate_check_chars(retstr))
                    {
                        if (retstr.Length > 4)
                        {
                            if (retstr[1] == READ_HOLD_REGS_Fn)
                            {
                                // Reply bytes 3 to 6 form the scale float, converted to text with
                                // the current culture's default format.
                                for (index = 0; index < 4; index++)
                                {
                                    binData[index] = (byte)retstr[index + 3];
                                }
                                scale_value = System.BitConverter.ToSingle(binData, 0);
                                result = scale_value.ToString();
                                labelsuccess.Text = "Success";
                            }
                            else if (retstr[1] == (READ_HOLD_REGS_Fn | 0x80))
                            {
                                labelsuccess.Text = "ERROR .. Modbus reported ";
                                show_modbus_error(retstr);
                            }
                            else
                            {
                                labelsuccess.Text = "ERROR .. Unknown Modbus error ";
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. short response";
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
            catch (Exception excep)
            {
                Add2Status("Error getting factory scale " + excep.Message);
                return result;
            }
        }
        #endregion
    }
}
