/*
 * Builds device commands from the form's fields, sends them on serialPort1, reads the reply and
 * reports the outcome in labelsuccess and the status log through Add2Status. Two wire formats are
 * used. The text protocol prefixes the command with an optional raw address byte, ends it with
 * '^', and expects "A^" or an "E_" error reply. Modbus writes go through F16_cmd, whose returned
 * reply is checked with validate_check_chars, the address byte and the function code or its
 * exception form. buttonSendCmd_Click dispatches on comboCommand and cboProtocol, and the helpers
 * at the end render strings and bytes for the log.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.Ports;
using System.Text.RegularExpressions;


namespace CDPM_CFG
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Sets the DAC output in the text protocol from the number in textBoxParam1, which must be
        /// 0 to 31. The frame is [address byte] 'F' COMMAND_KEY 'D' '_' value '^'. The value goes
        /// out as one raw character, not as digits, so an entry of 17 is sent as the single byte
        /// 0x11 between '_' and '^'. The reply is checked for the echoed address and an exact "A^".
        /// </summary>
        private void set_dac_prinovan()
        {
            string ss = "", sscmd = "";
            bool binary_add = false;
            byte binary_address = 0;
            int val = 0;

            try
            {
                Add2Status("------ Set CDPM DAC ------");

                // get CDPM address
                binary_address = get_address(tbAddress.Text);
                // A zero from get_address is treated as unusable, so the method stops here before
                // the port is touched or anything is sent.
                if (binary_address == 0)
                {
                    bad_address();
                    return;
                }

                // create binary portion of address
                if (binary_address <= 247)
                {
                    // Addresses 1 to 247 go out as a single raw byte in front of the command, and
                    // binary_add records this so the reply's first byte is taken as the echoed
                    // address. For an address above 247 no prefix is sent and the reply is read as
                    // plain text.
                    sscmd = ((char)(binary_address)).ToString();
                    binary_add = true;
                }

                //  construct and transmit string
                if (check_for_number(textBoxParam1.Text, "i"))
                {
                    // check_for_number screens the text first, and if int.Parse still throws, the
                    // catch below reports it in a message box.
                    val = int.Parse(textBoxParam1.Text);

                    if (val >= 0 && val <= 31)
                    {
                        // The cast turns the number into its raw character code, so the device
                        // receives one control byte in the range 0x00 to 0x1F rather than ASCII
                        // digits.
                        sscmd += "F" + COMMAND_KEY + "D"
                            + "_" + ((char)val).ToString() + "^";

                        if (!serialPort1.IsOpen)
                        {
                            serialPort1.Open();
                        }

                        // Any bytes already waiting in the receive buffer are thrown away so that
                        // leftover input is not read as the reply to this command.
                        serialPort1.ReadExisting();
                        serialPort1.Write(sscmd);

                        if (binary_add)
                        {
                            // The address byte is logged as bracketed hex and the rest in
                            // printable style, so a control-character DAC value also shows as hex,
                            // e.g. [01]FxD_[11]^ with COMMAND_KEY in place of x.
                            Add2Status("Sent " + addressAsHex(sscmd.Substring(0, 1)) + hex2ASCII(sscmd.Substring(1),hex_style.SHOW_PRINTABLE));
                        }
                        else
                        {
                            Add2Status("Sent " + hex2ASCII(sscmd, hex_style.SHOW_PRINTABLE));
                        }

                        //*********  Read results ***************
                        delayms(10);

                        // The short delay above gives the unit time to answer before the reply is
                        // read with a count of 8.
                        ss = ReadString(8);
                        // The length test guards Substring(0, 1), which would throw on an empty
                        // reply. An empty reply falls through to the plain "Received" log line.
                        if (binary_add && ss.Length > 0)
                        {
                            Add2Status("Recieved " + addressAsHex(ss.Substring(0, 1)) + hex2ASCII(ss.Substring(1),hex_style.SHOW_PRINTABLE));
                        }
                        else
                        {
                            Add2Status("Received " + hex2ASCII(ss,hex_style.SHOW_PRINTABLE));
                        }

                        // At least two characters are needed for "A^". With an address prefix a
                        // good reply is three characters: the address byte followed by "A^".
                        if (ss.Length > 1)
                        {
                            // if binary address was used, then get recipient address
                            if (binary_add)
                            {
                                // The first reply byte is split off as the responder's address,
                                // and the rest is compared as the message body.
                                binary_address = (byte)ss[0];
                                ss = ss.Substring(1);

                                // A reply from a different address ends the method here, after
                                // logging, and skips the final status line below.
                                if (binary_address != (byte)sscmd[0])
                                {
                                    Add2Status("FAILED .. no address match");
                                    return;
                                }
                            }

                            // The body must equal "A^" exactly, so a reply such as "A^x" with
                            // extra bytes counts as not acknowledged.
                            if (ss == "A^")
                            {
                                labelsuccess.Text = "Success";
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED .. no acknowledge";
                                // Error replies start with "E_", and the whole body is passed to
                                // lookup_error to get readable text. Any other reply is logged
                                // with the generic no-acknowledge text.
                                if (ss.StartsWith("E_"))
                                {
                                    Add2Status("Error - " + lookup_error(ss));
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
                        labelsuccess.Text = "FAILED .. not a valid entry, 0-31 allowed";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. not a valid number (0-31)";
                }

                // Every path that is not an early return logs the final label text here once,
                // which is why the branches above only set the label.
                Add2Status(labelsuccess.Text);
                labelsuccess.Visible = true;
            }

            catch (Exception ex)
            {
                // A failure anywhere, including opening the port or writing to it, ends up here
                // and is shown as a message box.
                labelsuccess.Text = "Error setting dac";
                labelsuccess.Visible = true;
                MessageBox.Show("Error setting dac - " + ex.Message);
            }
        }

        /// <summary>
        /// Selects the unit's interface in the text protocol. comboParam index 0 sends code "2" and
        /// index 1 sends code "4" in the frame [address] 'F' COMMAND_KEY 'I' '_' code '^'. It
        /// returns true only when the reply body is exactly "A^". The dispatcher uses that result
        /// to re-read the model afterwards.
        /// </summary>
        private bool set_interface_prinovan()
        {
            string ss = "", sscmd = "";
            bool binary_add = false;
            byte binary_address = 0;
            int val = 0;
            string interface_code = "";
            bool success = false;

            try
            {
                Add2Status("------ Set CDPM Interface ------");

                // get CDPM address
                binary_address = get_address(tbAddress.Text);
                // A zero address aborts before sending and returns false, so the caller does not
                // re-read the model.
                if (binary_address == 0)
                {
                    bad_address();
                    return false;
                }

                // create binary portion of address
                if (binary_address <= 247)
                {
                    // As in the other text-protocol senders, addresses up to 247 become a leading
                    // raw byte and the reply is then expected to begin with the same byte.
                    sscmd += ((char)(binary_address)).ToString();
                    binary_add = true;
                }

                val = comboParam.SelectedIndex;
                // Only indexes 0 and 1 build and send a frame. Higher indexes skip straight to the
                // "not a valid entry" label.
                if (val < 2)
                {
                    interface_code = "";
                    if (val == 0)
                    {
                        interface_code = "2";
                    }
                    if (val == 1)
                    {
                        interface_code = "4";
                    }

                    sscmd += "F" + COMMAND_KEY + "I" + "_" + interface_code + "^";

                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.Open();
                    }
                    // Clearing stale input before the write keeps earlier traffic from being read
                    // as this command's reply.
                    serialPort1.ReadExisting();
                    serialPort1.Write(sscmd);
                    if (binary_add)
                    {
                        // addressAsHex shows only the first character as bracketed hex and the
                        // rest verbatim, which fits a frame whose first byte is the raw address.
                        Add2Status("Sent " + addressAsHex(sscmd));
                    }
                    else
                    {
                        Add2Status("Sent " + sscmd);
                    }

                    //*********  Read results ***************
                    delayms(10);

                    // A delay of 10 ms precedes the read. The reply is read with a count of 8,
                    // which is room for an address byte plus "A^" or a short "E_" error.
                    ss = ReadString(8);
                    if (binary_add)
                    {
                        Add2Status("Recieved "+ addressAsHex(ss));
                    }
                    else
                    {
                        Add2Status("Received " + ss);
                    }

                    // Replies of 0 or 1 characters are treated as no response.
                    if (ss.Length > 1)
                    {
                        // if binary address was used, then get recipient address
                        if (binary_add)
                        {
                            binary_address = (byte)ss[0];
                            ss = ss.Substring(1);

                            // The echoed address must match the byte that was sent. A mismatch
                            // returns false at once, without the final status line.
                            if (binary_address != (byte)sscmd[0])
                            {
                                Add2Status("FAILED .. no address match");
                                return false;
                            }
                        }

                        // success is set only here, so every other outcome, including an "E_"
                        // error, returns false.
                        if (ss == "A^")
                        {
                            labelsuccess.Text = "Success";
                            success = true;
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. no acknowledge";
                            if (ss.StartsWith("E_"))
                            {
                                Add2Status("Error - " + lookup_error(ss));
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
                    labelsuccess.Text = "FAILED .. not a valid entry";
                }
                // Label and log are updated once for every path that gets this far, whether or not
                // the interface was set.
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);

                return success;
            }

            catch (Exception ex)
            {
                labelsuccess.Text = "Error setting interface";
                labelsuccess.Visible = true;
                MessageBox.Show("Error setting interface - " + ex.Message);
                // Exceptions return false, so the dispatcher does not try to read the model after
                // a failed port operation.
                return false;
            }
        }

        /// <summary>
        /// Pads with leading spaces or cuts to len chars. Example, with len 6: "12.5" becomes "
        /// 12.5" and "1234567" becomes "123456".
        /// </summary>
        private string left_pad(string s, int len)
        {
            try
            {
                // A null s makes s.Length throw, and the catch below then shows a message box and
                // returns null.
                if (s.Length > len)
                {
                    s = s.Substring(0, len);
                }
                while (s.Length < len)
                {
                    s = ' ' + s;
                }
                return s;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error padding " + ex.Message);
                return s;
            }
        }
        /// <summary>
        /// Writes the user scaling entries with Modbus function 16 as 13 registers from register
        /// 17. The payload is 26 bytes: low applied, high applied, display low and display high,
        /// each left-padded or cut to 6 characters, then a zero byte, then a flag byte. When
        /// checkBoxNV is ticked the flag byte is 1 and the longer delay of 130 is passed to F16_cmd
        /// instead of 10. Returns true only for a valid reply from the right address with function
        /// code 16.
        /// </summary>
        private bool set_user_entries_modbus()
        {

            int i = 0;
            string sscmd = "";
            byte func_code = 16;
            byte adr = 17;
            byte num_regs = 13;
            string field = "";
            string payload = "";
            byte address = 0;
            bool success = false;
            int eep_delay = 0;

            try
            {
                // left_pad fixes every field at 6 characters, so each field always starts at a
                // fixed offset: 0, 6, 12 and 18.
                field = left_pad(textBoxLowApplied.Text, 6);
                // The character loop appends the whole padded field, which is the same as
                // appending field directly.
                for (i = 0; i < field.Length; i++)
                {
                    payload = payload + field[i];
                }

                field = left_pad(textBoxHighApplied.Text, 6);
                for (i = 0; i < field.Length; i++)
                {
                    payload = payload + field[i];
                }

                field = left_pad(textBoxDisplayLow.Text, 6);
                for (i = 0; i < field.Length; i++)
                {
                    payload = payload + field[i];
                }

                field = left_pad(textBoxDisplayHigh.Text, 6);
                for (i = 0; i < field.Length; i++)
                {
                    payload = payload + field[i];
                }

                // The 24 text bytes plus this zero byte and the flag byte give 26 bytes, exactly
                // the 13 two-byte registers set in num_regs.
                payload = payload + '\0';
                
                if (checkBoxNV.Checked)
                {
                    payload = payload + '\x01';
                    eep_delay = 130;
                }
                else
                {
                    payload = payload + '\0';
                    eep_delay = 10;
                    //flash bool defaults to false - entries will
                    //be saved to RAM only
                }

                // The payload is built before the address is checked, so a bad address still
                // returns false without sending anything.
                Add2Status("------ Saving User Entries ------");

                // get CDPM address
                address = get_address(tbAddress.Text);
                if (address == 0)
                {
                    bad_address();
                    return false;
                }
                // get response from CDPM
                sscmd = F16_cmd(adr, num_regs, payload, eep_delay);

                // A normal function 16 reply echoes the address, function code, start register and
                // register count before the check bytes, so anything of 4 characters or fewer is
                // treated as too short to inspect.
                if (sscmd.Length > 4)
                {
                    if (validate_check_chars(sscmd))
                        {
                            // Success needs both the echoed unit address and function code 16. A
                            // Modbus exception reply carries 16 | 128 = 144 in its second byte,
                            // and show_modbus_error reports its code.
                            if (sscmd[0] == address && sscmd[1] == func_code)
                            {
                                labelsuccess.Text = "Success";
                                success = true;
                            }
                            else if (sscmd[1] == (func_code | 128))
                            {
                                labelsuccess.Text = "FAILED ... MODBUS error";
                                show_modbus_error(sscmd);
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED .. unknown reason";
                            }
                        }
                        else
                        {
                            // validate_check_chars is called on the whole reply, so a corrupted
                            // reply is reported here before any field is trusted.
                            labelsuccess.Text = "FAILED to valicate CRC/LRC";
                        }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. short response";
                }

                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
                return success;
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than shown in a message box, and the method returns
                // false because success has not been set.
                Add2Status("Save User Entries failed " + ex.Message);
                return success;
            }
        }

        /// <summary>
        /// Writes a four-character display message given in smsg with Modbus function 16, as 2
        /// registers from register 15. Each '.' in the text is folded into the high bit of the
        /// character before it, so the payload is always four bytes. The input is validated first
        /// by check_special_chars and then by the regex. Results go to labelsuccess and the status
        /// log.
        /// </summary>
        private void set_text_msg_modbus(string smsg)
        {

            int index = 0;
            string sscmd = "";
            byte func_code = 16;
            byte adr = 15;
            byte num_regs = 2;
            byte address = 0;
            byte bchar = 0;
            string hs = "";
            AllowedChars ac;
            // The pattern allows one character that is not a dot, then three word, '?' or space
            // characters, each optionally followed by a single '.'. "12.34" matches, while ".123"
            // and "1..2" do not.
            Regex regex = new Regex(@"^[^.]\.?[\w\? ]\.?[\w\? ]\.?[\w\? ]\.?$");

            try
            {
                Add2Status("------ Set CDPM Text Msg ------");

                // get CDPM address
                address = get_address(tbAddress.Text);
                if (address == 0)
                {
                    bad_address();
                    return;
                }

                // check_special_chars decides whether every character is allowed and reports how
                // many display characters were counted.
                ac = check_special_chars(smsg);

                if (ac.all_match)
                {
                    // Spaces are prepended until the reported count reaches 4, which right-aligns
                    // shorter messages on the four-position display.
                    while (ac.char_count < 4)
                    {
                        smsg = " " + smsg;
                        ac.char_count++;
                    }

                    if (regex.IsMatch(smsg))
                    {
                        sscmd = smsg;

                        // Folding example: "12.34" becomes '1', '2' with bit 7 set (0x32 | 0x80 =
                        // 0xB2), '3', '4', so the dot takes no position of its own.
                        for (index = 0; index < sscmd.Length; index++)
                        {
                            if (sscmd[index] != '.')
                            {
                                hs = hs + sscmd[index];
                            }
                            else
                            {
                                // The regex forbids a leading dot, so a character always precedes
                                // each '.'. This branch still exits with a message box rather than
                                // indexing an empty string.
                                if (hs.Length > 0)
                                {
                                    bchar = (byte)hs[hs.Length - 1];
                                    bchar |= 128;
                                    hs = hs.Substring(0, hs.Length - 1);
                                    hs += (char)bchar;
                                }
                                else
                                {
                                    MessageBox.Show("Invalid entry string");
                                    return;
                                }
                            }
                        }

                        // The folded text is the 4-byte payload for the two registers, and 15 is
                        // passed to F16_cmd as its delay.
                        sscmd = F16_cmd(adr, num_regs, hs, 15);

                        // Three or more characters are needed before the check bytes and the first
                        // two reply bytes can be examined.
                        if (sscmd.Length > 2)
                        {
                            if (validate_check_chars(sscmd))
                            {
                                // The function code is inspected only when the reply came from the
                                // addressed unit.
                                if (sscmd[0] == address)
                                {
                                    if (sscmd[1] == func_code)
                                    {
                                        labelsuccess.Text = "Success";
                                    }
                                    else if (sscmd[1] == (func_code | 128))
                                    {
                                        labelsuccess.Text = "FAILED ... MODBUS error";
                                        show_modbus_error(sscmd);
                                    }
                                    else
                                    {
                                        labelsuccess.Text = "FAILED .. unknown reason";
                                    }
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
                        labelsuccess.Text = "FAILED .. invalid entry string format";
                    }
                }
                else
                {
                    // failed_position is zero-based, so 1 is added to report the offending
                    // character counting from 1.
                    labelsuccess.Text = "FAILED .. invalid character at " + (ac.failed_position + 1).ToString();
                }
                Add2Status(labelsuccess.Text);
                labelsuccess.Visible = true;
            }
            catch (Exception ex)
            {
                Add2Status("Set brightess failed " + ex.Message);
            }
        }
        /// <summary>
        /// Works like set_text_msg_modbus, but it reads the message from textBoxParam1 and writes
        /// the padded text back into that box, and it passes 5 instead of 15 to F16_cmd as the
        /// delay.
        /// </summary>
        private void set_text_msg_modbusORIG()
        {

            int index = 0;
            string sscmd = "";
            byte func_code = 16;
            byte adr = 15;
            byte num_regs = 2;
            byte address = 0;
            byte bchar = 0;
            string hs = "";
            AllowedChars ac;
            Regex regex = new Regex(@"^[^.]\.?[\w\? ]\.?[\w\? ]\.?[\w\? ]\.?$");

            try
            {
                Add2Status("------ Set CDPM Text Msg ------");

                // get CDPM address
                address = get_address(tbAddress.Text);
                if (address == 0)
                {
                    bad_address();
                    return;
                }

                ac = check_special_chars(textBoxParam1.Text);

                if (ac.all_match)
                {
                    while (ac.char_count < 4)
                    {
                        // Padding is applied to the text box itself, so the user sees the leading
                        // spaces after the command runs.
                        textBoxParam1.Text = " " + textBoxParam1.Text;
                        ac.char_count++;
                    }

                    if (regex.IsMatch(textBoxParam1.Text))
                    {
                        sscmd = textBoxParam1.Text;

                        // The loop stops at index == Length, which visits the same characters as a
                        // < test.
                        for (index = 0; index != sscmd.Length; index++)
                        {
                            if (sscmd[index] != '.')
                            {
                                hs = hs + sscmd[index];
                            }
                            else
                            {
                                if (hs.Length > 0)
                                {
                                    bchar = (byte)hs[hs.Length - 1];
                                    bchar |= 128;
                                    hs = hs.Substring(0, hs.Length - 1);
                                    hs += (char)bchar;
                                }
                                else
                                {
                                    MessageBox.Show("Invalid entry string");
                                    return;
                                }
                            }
                        }

                        // The four folded bytes fill the two registers starting at register 15, as
                        // in set_text_msg_modbus.
                        sscmd = F16_cmd(adr, num_regs, hs, 5);

                        if (sscmd.Length > 2)
                        {
                            if (validate_check_chars(sscmd))
                            {
                                if (sscmd[0] == address)
                                {
                                    if (sscmd[1] == func_code)
                                    {
                                        labelsuccess.Text = "Success";
                                    }
                                    else if (sscmd[1] == (func_code | 128))
                                    {
                                        labelsuccess.Text = "FAILED ... MODBUS error";
                                        show_modbus_error(sscmd);
                                    }
                                    else
                                    {
                                        labelsuccess.Text = "FAILED .. unknown reason";
                                    }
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
                        labelsuccess.Text = "FAILED .. invalid entry string format";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. invalid character at " + (ac.failed_position + 1).ToString();
                }
                Add2Status(labelsuccess.Text);
                labelsuccess.Visible = true;
            }
            catch (Exception ex)
            {
                Add2Status("Set brightess failed " + ex.Message);
            }
        }
        /// <summary>
        /// Sends a four-character display message in the text protocol as [address] 'M' '_' text
        /// '^', with dots folded into the high bit of the preceding character as in the Modbus
        /// version. The message comes from textBoxParam1, which is padded in place with leading
        /// spaces. Unlike the 'F' commands there is no COMMAND_KEY, and the reply is searched for
        /// "A^" or "E_" rather than compared exactly.
        /// </summary>
        private void set_text_msg_prinovan()
        { 
            int i = 0;
            bool binary_add = false;
            byte binary_address = 0;
            string ss = "";
            string sscmd = "";
            string temp1 = "";
            byte bchar = 0;
            AllowedChars ac = new AllowedChars();
            Regex rgx = new Regex(@"^[^.]\.?[\w\? ]\.?[\w\? ]\.?[\w\? ]\.?$");

            try
            {
                Add2Status("------ Set CDPM Text Message ------");

                // get CDPM address
                binary_address = get_address(tbAddress.Text);
                if (binary_address == 0)
                {
                    bad_address();
                    return;
                }

                // create binary portion of address
                if (binary_address <= 247)
                {
                    // binary_add is set before the address byte is appended, and the reply is then
                    // expected to start with that same byte.
                    binary_add = true;
                    sscmd += ((char)(binary_address)).ToString();
                }

                ac = check_special_chars(textBoxParam1.Text);

                if (ac.all_match)
                {
                    // Leading spaces are written back into the text box until check_special_chars'
                    // count reaches 4, so the regex always sees four display positions.
                    while (ac.char_count < 4)
                    {
                        textBoxParam1.Text = " " + textBoxParam1.Text;
                        ac.char_count++;
                    }

                    if (rgx.IsMatch(textBoxParam1.Text))
                    {
                        ss = textBoxParam1.Text;

                        for (i = 0; i < ss.Length; i++)
                        {
                            if (ss[i] != '.')
                            {
                                temp1 = temp1 + ss[i];
                            }
                            else
                            {
                                // The regex guarantees that a character precedes every dot, so
                                // temp1 is never empty here. Setting bit 7 on that last character
                                // carries the decimal point.
                                bchar = (byte)temp1[temp1.Length - 1];
                                bchar |= 128;
                                temp1 = temp1.Substring(0, temp1.Length - 1);
                                temp1 += ((char)bchar).ToString();
                            }
                        }

                        // The folded text sits between "M_" and the '^' terminator, after the
                        // optional address byte already in sscmd.
                        sscmd += "M" + "_" + temp1 + "^";

                        if (!serialPort1.IsOpen)
                        {
                            serialPort1.Open();
                        }
                        serialPort1.ReadExisting();
                        serialPort1.Write(sscmd);
                        // The whole frame is logged in printable style, so a raw address byte and
                        // any dotted characters (0x80 and above) appear as bracketed hex.
                        Add2Status("Sent " + hex2ASCII(sscmd, hex_style.SHOW_PRINTABLE));

                        //*********  Read results ***************
                        ss = ReadString(10);
                        if (binary_add)
                        {
                            Add2Status("Recieved " + addressAsHex(ss));
                        }
                        else
                        {
                            Add2Status("Received " + ss);
                        }

                        if (ss.Length > 1)
                        {
                            // if binary address was used, then get recipient address
                            if (binary_add)
                            {
                                // The first reply byte is taken as the responder's address and
                                // removed before the body is examined.
                                binary_address = (byte)ss[0];
                                ss = ss.Substring(1);

                                if (binary_address != (byte)sscmd[0])
                                {
                                    labelsuccess.Text = "FAILED .. no address match";
                                    Add2Status(labelsuccess.Text);
                                    return;
                                }
                            }

                            // The body passes if "A^" appears anywhere in it, so extra bytes
                            // around the acknowledge are tolerated here, while other senders
                            // require an exact match.
                            if (ss.IndexOf("A^") >= 0)
                            {
                                labelsuccess.Text = "Success";
                            }
                            else if (ss.IndexOf("E_") >= 0)
                            {
                                // When an error marker is found, the whole reply body is passed to
                                // lookup_error, and its text is logged on its own line.
                                labelsuccess.Text = "FAILED .. CDPM reported error";
                                Add2Status(lookup_error(ss));
                            }

                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. short response";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FALED .. invalid msg format";
                    }
                }
                else
                {
                    labelsuccess.Text = "FAILED .. invalid format";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error creating text message " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the command chosen in comboCommand once a unit is connected and a protocol is
        /// selected. Each handled index calls the text-protocol variant when cboProtocol is
        /// PRINOVAN and the Modbus variant otherwise. Indexes 0 to 2 and 19 to 21 break at once,
        /// and indexes not listed, such as 5, 10 and 11, reach default, so neither group does
        /// anything here. Exceptions from the called methods that escape their own handlers are
        /// shown in a message box.
        /// </summary>
        private void buttonSendCmd_Click(object sender, EventArgs e)
        {
            byte address = 0;

            try
            {
                if (!CDPM_connected)
                {
                    MessageBox.Show("Cannot execute .. no CDPM connected");
                    return;
                }

                // Without a protocol choice the dispatcher could not tell which frame format to
                // build, so nothing is sent.
                if (cboProtocol.SelectedIndex == (int)protocol.NONE)
                {
                    MessageBox.Show("Must choose a protocol first");
                    return;
                }

                switch (comboCommand.SelectedIndex)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 19:
                    case 20:
                    case 21:
                        break;

                    case 3: // set message
                        if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                        {
                            set_text_msg_prinovan();
                        }
                        else
                        {
                            set_text_msg_modbus(textBoxParam1.Text);
                        }
                        break;

                    case 4: // show message
                        if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                        {
                            show_text_msg_prinovan();
                        }
                        else
                        {
                            show_text_msg_modbus(comboParam.SelectedIndex, textBoxParam2.Text);
                        }
                        break;

                    case 6: // set baud and parity
                        // comboParam and comboParam1 are compared by index with comboBaud and
                        // cboParity, so these lists must share the same order. The command is sent
                        // only when baud or parity would actually change.
                        if (comboParam.SelectedIndex != comboBaud.SelectedIndex || comboParam1.SelectedIndex != cboParity.SelectedIndex)
                        {
                            if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                            {
                                set_baud_prinovan(comboParam.SelectedIndex, comboParam1.SelectedIndex);
                            }
                            else
                            {
                                set_baud_modbus(comboParam.SelectedIndex, comboParam1.SelectedIndex);
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "Already at that baud/parity .. no change";
                            labelsuccess.Visible = true;
                        }
                        break;

                    case 7: // change unit address
                        if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                        {
                            // For the text protocol an empty entry becomes "FF" before being
                            // parsed. The Modbus branch parses the text as entered.
                            if (textBoxParam1.Text.Trim() == "")
                            {
                                textBoxParam1.Text = "FF";
                            }
                            address = get_address(textBoxParam1.Text);
                            change_unit_address_prinovan(address);
                        }
                        else
                        {
                            address = get_address(textBoxParam1.Text);
                            change_unit_address_modbus(address);
                        }
                        break;

                    case 8: // set annunciator
                        if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                        {
                            set_annunciator_prinovan(comboParam.SelectedIndex);
                        }
                        else
                        {
                            set_annunciator_modbus(comboParam.SelectedIndex);
                        }

                        break;

                    case 9: // set modbus protocol
                        // The type is changed only when the choice differs from the one in use:
                        // index 1 while running RTU, or index 0 while running ASCII. Any other
                        // combination reports that the setting is already current.
                        if ((cboProtocol.SelectedIndex == (int)protocol.MODBUSRTU && comboParam.SelectedIndex == 1) ||
                            (cboProtocol.SelectedIndex == (int)protocol.MODBUSASCII && comboParam.SelectedIndex == 0))
                        {
                            set_modbus_type(comboParam.SelectedIndex);
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED .. that is the current setting";
                            labelsuccess.Visible = true;
                        }
                        break;

                    case 12: // set unit voltage
                        if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                        {
                            set_unit_voltage_prinovan();
                        }
                        else
                        {
                            set_unit_voltage_modbus();
                        }
                        break;

                    case 13: // set serial no
                        string ss = textBoxParam1.Text.Trim();
                        // Both serial-number senders assume exactly 7 characters, so the trimmed
                        // text is checked here before either is called.
                        if (ss.Length == 7)
                        {
                            if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                            {
                                set_serialnum_prinovan(ss);
                            }
                            else
                            {
                                set_serialnum_modbus(ss);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Error .. serial number must be 7 characters");
                        }
                        break;

                    case 14:  // set factory scale
                        if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                        {
                            set_factory_scale_prinovan();
                        }
                        else
                        {
                            set_factory_scale_modbus();
                        }
                        break;
                    case 15:  // set factory zero
                        if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                        {
                            set_factory_zero_prinovan();
                        }
                        else
                        {
                            set_factory_zero_modbus();
                        }
                        break;

                    case 16:  // set HW Range
                        if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                        {
                            set_hw_range_prinovan();
                        }
                        else
                        {
                            set_hw_range_modbus();
                        }
                        break;

                    case 17: // Set DAC Output
                        if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                        {
                            set_dac_prinovan();
                        }
                        else
                        {
                            set_dac_modbus();
                        }
                        break;

                    case 18: // set interface
                        if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                        {
                            // Only an acknowledged interface change triggers
                            // get_model_prinovan(true), so the model is re-read after the unit has
                            // accepted the new setting.
                            if (set_interface_prinovan())
                            {
                                get_model_prinovan(true);
                            }
                        }
                        else
                        {
                            set_interface_modbus();
                        }
                        break;

                    default:
                        break;
                }

            }

            catch (Exception ex)
            {
                MessageBox.Show("Error sending command to CDPM " + ex.Message);
            }
        }
        /// <summary>
        /// Writes CDPM_address to the port as one raw byte when it is 248 or less, opening the port
        /// if needed, and returns that byte as hex text from hexit. For a larger address nothing is
        /// written and "" is returned. Only the first element of the 3-byte buffer is used.
        /// </summary>
        private string send_CDPM_address()
        {
            byte[] data = new byte[3];
            string s = "";
            try
            {
                if (CDPM_address <= 248)
                {
                    data[0] = CDPM_address;
                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.Open();
                    }
                    serialPort1.Write(data, 0, 1);
                    s = hexit(data[0]);
                }
                return s;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error setting CDPM address " + ex.Message);
                return s;
            }
        }

        /// <summary>
        /// Sends a Modbus function 8 diagnostic request and returns its result as text. The frame
        /// is address, 8, sub_function high and low, data high and low, followed by a CRC in RTU
        /// mode or an LRC in ASCII mode. For address 1, sub-function 0 and data 0x1234, the
        /// unchecked frame is 01 08 00 00 12 34. It returns the reply value as a decimal string,
        /// "FAILED" for a mismatched echo, the label text for other outcomes, or "" for a bad
        /// address or an exception.
        /// </summary>
        private string get_diag_register(int sub_function, ushort data)
        {
            string ss = "";
            string sscmd = "";
            string sstr = "";
            string retval = "";
            byte func_code = 8;
            ushort crc = 0;
            byte address = 0;
            byte lrc = 0;

            try
            {
                if (sub_function == (int)diag_cmd.RETURN_QUERY_REG)
                {
                    Add2Status("------ Get CDPM Return Query Reg ------");
                }
                else
                {
                    Add2Status("------ Get CDPM Diagnostic Register ------");
                }

                address = get_address(tbAddress.Text);
                if (address == 0)
                {
                    bad_address();
                    return "";
                }

                // Each field is stored as one char per byte, and the 16-bit values go high byte
                // first, which is Modbus byte order.
                sscmd += ((char)(address)).ToString();
                sscmd += ((char)(func_code)).ToString();
                sscmd += ((char)(sub_function >> 8)).ToString();
                sscmd += ((char)(sub_function & 0xFF)).ToString();
                sscmd += ((char)(data >> 8)).ToString();
                sscmd += ((char)(data & 0xFF)).ToString();

                if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }
                // Stale receive data is discarded before writing so that the reply read below
                // belongs to this request.
                serialPort1.ReadExisting();

                if (cboProtocol.SelectedIndex == (int)protocol.MODBUSRTU)
                {
                    crc = getCRC16(sscmd);
                    // The RTU CRC is appended low byte first, the opposite of the data fields, as
                    // Modbus RTU frames carry it.
                    sscmd += ((char)(crc & 0xFF)).ToString();
                    sscmd += ((char)(crc >> 8)).ToString();

                    // write out the command
                    serialPort1.Write(sscmd);
                    Add2Status("Sent " + hex2ASCII(sscmd, hex_style.SHOW_ALL_HEX));
                }
                else
                {
                    lrc = getLRC(sscmd);
                    sscmd += ((char)(lrc)).ToString();
                    // In ASCII mode the LRC is added to the binary frame first, and
                    // modbus_cmd2ASCII then converts the whole frame to its text form for sending.
                    // The log shows that text.
                    sstr = modbus_cmd2ASCII(sscmd);
                    serialPort1.Write(sstr);
                    Add2Status("Sent " + sstr);

                }
           

                if (sub_function != 4)  // sub function 4 has no response, so skip this step
                {
                    if (cboProtocol.SelectedIndex == (int)protocol.MODBUSRTU)
                    {
                        // A function 8 reply normally echoes the request, so the RTU read asks for
                        // the same length as the frame that was sent, CRC included.
                        ss = ReadStringModbus(sscmd.Length, 0);
                        Add2Status("Received " + hex2ASCII(ss, hex_style.SHOW_ALL_HEX));
                    }
                    else
                    {
                        sstr = ReadStringModbusASCII();
                        // The ASCII reply is converted back to the binary layout so the same
                        // check-byte, address and function tests apply to both modes.
                        ss = modbus_ASCII2cmd(sstr);
                        Add2Status("Received " + sstr);
                    }


                    if (ss.Length > 2)
                    {
                        if (validate_check_chars(ss)) // validate the reply
                        {
                            if (ss[0] == address)
                            {
                                if (ss[1] == func_code)
                                {
                                    // The result is rebuilt big-endian from reply bytes 4 and 5.
                                    // Bytes 0x12 and 0x34 give 0x1234 = 4660.
                                    int val = (byte)ss[4];
                                    val = (val << 8) | (byte)ss[5];

                                    if (sub_function == (int)diag_cmd.RETURN_QUERY_REG)
                                    {
                                        // For the return-query sub-function the unit must echo the
                                        // data it was sent, so any other value is reported as a
                                        // failure.
                                        if (val == data)
                                        {
                                            labelsuccess.Text = "Success";
                                            retval = val.ToString();
                                        }
                                        else
                                        {
                                            labelsuccess.Text = "FAILED .. no data match";
                                            retval = "FAILED";
                                        }
                                    }
                                    else
                                    {
                                        retval = val.ToString();
                                        labelsuccess.Text = "Success";
                                    }
                                }
                                else if (ss[1] == (func_code | 128))
                                {
                                    labelsuccess.Text = "FAILED .. Modbus Error";
                                    show_modbus_error(ss);
                                }
                                else
                                {
                                    labelsuccess.Text = "FAILED .. unknown Modbus error";
                                }
                            }
                            else
                            {
                                labelsuccess.Text = "FAILED .. wrong address";
                            }
                        }
                        else
                        {
                            labelsuccess.Text = "FAILED ..crc/lrc error";
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "FAILED .. no response";
                    }
                }
                else // no response expected
                {
                    labelsuccess.Text = "Success";
                }

                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);

                // When no value was produced, the caller receives the label text instead, e.g.
                // "Success" for sub-function 4 or a failure description.
                if (retval == "")
                {
                    retval = labelsuccess.Text;
                }
                delay_3P5();
                return retval;
            }
            catch (Exception er)
            {
                MessageBox.Show("Error getting diagnostic register " + er.Message);
                return "";
            }
        }

        /// <summary>
        /// Writes a 7-character serial number with Modbus function 16 at register SERIAL_NO_ADR,
        /// passing 40 to F16_cmd as its delay. On success it reads the serial number back with
        /// get_serial_modbus(true) so the display shows what the unit stored. The method checks the
        /// length again itself, so a wrong length only sets the error label.
        /// </summary>
        private void set_serialnum_modbus(string serialno)
        {
            //*********  Send command***************

            string sscmd = "";
            byte func_code = 16;
            byte adr = SERIAL_NO_ADR;
            byte num_regs = 5;
            byte address = 0;
            bool success = false;
            byte n = 0;

            try
            {
                Add2Status("------ Set CDPMB Serial No ------");
                // The admin key leads the payload high byte first, then the 7 serial chars and a
                // space, 10 bytes in the 5 registers counted by num_regs.
                sscmd += ((char)(ADMIN_KEY >> 8)).ToString();
                sscmd += ((char)(ADMIN_KEY & 0xFF)).ToString();

                if (serialno.Length == 7)
                {

                    // get CDPM address
                    address = get_address(tbAddress.Text);
                    // The admin key is already in sscmd when a bad address causes the return, so
                    // nothing has been sent at that point.
                    if (address == 0)
                    {
                        bad_address();
                        return;
                    }

                    for (n = 0; n < 7; n++)
                    {
                        sscmd += serialno[n];
                    }
                    sscmd += " "; // byte 49

                    //modbus cmd 16 is actually a write multiple registers cmd
                    sscmd = F16_cmd(adr, num_regs, sscmd, 40);

                    if (sscmd.Length > 2)
                    {
                        if (validate_check_chars(sscmd))
                        {
                            // Success needs more than 6 reply characters, the echoed address and
                            // function code 16. Shorter valid replies fall through to the
                            // exception or unknown checks.
                            if (sscmd.Length > 6 && sscmd[0] == address && sscmd[1] == func_code)
                            {
                                labelsuccess.Text = "Success";
                                success = true;
                            }
                            else if (sscmd[1] == (func_code | 128))
                            {
                                labelsuccess.Text = "FAILED ... MODBUS error";
                                // An exception reply carries 16 | 128 in its second byte, and
                                // show_modbus_error reports its code.
                                show_modbus_error(sscmd);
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
                } //length
                else
                {
                    labelsuccess.Text = "ERROR .. Serial No must be 7 characters";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
                if (success)
                {
                    get_serial_modbus(true);
                }
            }
            catch (Exception ex)
            {
                Add2Status("Set serial failed " + ex.Message);
            }

        }

        /// <summary>
        /// Requests the factory parameters in the text protocol with "f^", preceded by the raw
        /// address byte for addresses up to 247. A reply starting with "A_" is split by
        /// ParseParameters, and the first four fields fill textBoxParam1 to textBoxParam3 and the
        /// "DAC: " text of labelp4. success starts true and is cleared only on a short reply or a
        /// missing "A_". A bad or mismatched address and exceptions return false.
        /// </summary>
        private bool get_factory_params_prinovan()
        {
            //*********  Send command***************
            string ss = "";
            string sscmd = "";
            bool binary_add = false;
            byte binary_address = 0;
            bool success = true;

            try
            {
                Add2Status("------ Get CDPM Factory Parameters ------");

                // get CDPM address
                binary_address = get_address(tbAddress.Text);
                if (binary_address == 0)
                {
                    bad_address();
                    return false;
                }

                // create binary portion of address
                if (binary_address <= 247)
                {
                    sscmd += ((char)(binary_address)).ToString();
                    binary_add = true;
                }
                sscmd += "f^";

                if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }
                serialPort1.ReadExisting();
                serialPort1.Write(sscmd);

                if (binary_add)
                {
                    Add2Status("Sent " + addressAsHex(sscmd));
                }
                else
                {
                    Add2Status("Sent " + sscmd);
                }

                // Read 55 chars
                ss = ReadString(55);
                if (binary_add)
                {
                    Add2Status("Recieved " + addressAsHex(ss));
                }
                else
                {
                    Add2Status("Received " + ss);
                }

                // Replies of 10 characters or fewer are treated as too short to hold the parameter
                // list.
                if (ss.Length > 10)
                {
                    // if binary address was used, then get recipient address
                    if (binary_add)
                    {
                        binary_address = (byte)ss[0];
                        ss = ss.Substring(1);

                        if (binary_address != (byte)sscmd[0])
                        {
                            Add2Status("FAILED .. no address match");
                            return false;
                        }
                    }

                    // ss is known to be longer than 10 characters at this point, so taking its
                    // first two characters cannot throw.
                    if (ss.Substring(0, 2) == "A_")
                    {
                        labelsuccess.Text = "Success";
                        List<string> retlist = ParseParameters(ss);

                        if (retlist.Count > 0)
                        {
                            // Only the first 6 characters of the first field are shown. A first
                            // field shorter than 6 makes Substring throw, which the catch reports
                            // and turns into a false result.
                            textBoxParam1.Text = retlist[0].Substring(0, 6);

                            if (retlist.Count > 1)
                            {
                                textBoxParam2.Text = retlist[1];
                            }

                            if (retlist.Count > 2)
                            {
                                textBoxParam3.Text = retlist[2];
                            }
                            if (retlist.Count > 3)
                            {
                                labelp4.Text = "DAC: " + retlist[3];
                            }
                        }
                    }
                    else
                    {
                        labelsuccess.Text = "Failed .. no acknowledge";
                        success = false;
                    }
                }
                else
                {
                    labelsuccess.Text = "Failed .. short response";
                    success = false;
                }

                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
                return success;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error getting factory params " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Fills the three parameter boxes from separate Modbus reads of factory scale, factory
        /// zero and hardware range. All three reads always run, even when an earlier one fails. The
        /// result is false if scale or zero came back as "" or the range as -1, the failure values
        /// these getters return.
        /// </summary>
        private bool get_factory_params_modbus()
        {
            bool success = true;

            textBoxParam1.Text = get_factory_scale_modbus();
            textBoxParam2.Text = get_factory_zero_modbus();
            textBoxParam3.Text = get_hw_range_modbus().ToString();

            if (textBoxParam1.Text == "")
            {
                success = false;
            }
            if (textBoxParam2.Text == "")
            {
                success = false;
            }
            if (textBoxParam3.Text == "-1")
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Sets the serial number in the text protocol as [address] 'F' COMMAND_KEY 'z' '_' serial
        /// '^'. After a 50 ms delay it reads up to 15 characters and accepts only an exact "A^"
        /// body after the address byte. On success it reads the serial back with
        /// get_serial_prinovan(true). "E_" replies are not decoded here and count as no
        /// acknowledge.
        /// </summary>
        private void set_serialnum_prinovan(string serialno)
        {
            //*********  Send command***************

            string ss = "";
            string sscmd = "";
            bool binary_add = false;
            byte binary_address = 0;
            bool success = false;

            try
            {
                Add2Status("------ Set CDPM Serial No ------");

                // get CDPM address
                binary_address = get_address(tbAddress.Text);
                if (binary_address == 0)
                {
                    bad_address();
                    return;
                }

                // create binary portion of address
                if (binary_address <= 247)
                {
                    sscmd += ((char)(binary_address)).ToString();
                    binary_add = true;
                }


                // The serial text is sent as given, and the dispatcher has already checked that it
                // is 7 characters long.
                sscmd += "F" + COMMAND_KEY + "z" + "_" + serialno + "^";

                if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }

                serialPort1.ReadExisting();
                serialPort1.Write(sscmd);

                if (binary_add)
                {
                    Add2Status("Sent " + addressAsHex(sscmd));
                }
                else
                {
                    Add2Status("Sent " + sscmd);
                }
                delayms(50);
                ss = ReadString(15);
                if (binary_add)
                {
                    Add2Status("Received " + addressAsHex(ss));
                }
                else
                {
                    Add2Status("Received " + ss);
                }

                if (ss.Length > 1)
                {
                    // if binary address was used, then get recipient address
                    if (binary_add)
                    {
                        binary_address = (byte)ss[0];
                        ss = ss.Substring(1);

                        // An address mismatch sets and shows the label itself before returning,
                        // since the shared status lines below are skipped.
                        if (binary_address != (byte)sscmd[0])
                        {
                            Add2Status("FAILED .. no address match");
                            labelsuccess.Text = "Failed -- no address match";
                            labelsuccess.Visible = true;
                            return;
                        }
                    }

                    if (ss == "A^")
                    {
                        labelsuccess.Text = "Success";
                        success = true;
                    }
                    else
                    {
                        labelsuccess.Text = "Failed -- no acknowledge";
                   }
                }
                else
                {
                    labelsuccess.Text = "Error -- no response";
                }
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text);
                if (success)
                {
                    get_serial_prinovan(true);
                }
            }
            catch (Exception er)
            {
                MessageBox.Show("Error setting serial number. " + er.Message);
            }
        }
        /// <summary>
        /// Formats a frame for the log with its first character as two hex digits in brackets and
        /// the rest verbatim. For "\x05A^" it returns "[05]A^", and for an empty string it returns
        /// "".
        /// </summary>
        private string addressAsHex(string hexstr)
        {
            int n = 0;
            string s = "";
            try
            {
                for (n = 0; n < hexstr.Length; n++)
                {
                    if (n == 0)
                    {
                        // The character code is split into its high and low nibbles, and each
                        // nibble is looked up in hexchars.
                        s += "[" + hexchars[((hexstr[n] / 16))] + hexchars[(hexstr[n] % 16)] + "]";
                    }
                    else
                    {
                        s += hexstr[n].ToString();
                    }
                }
                return s;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error address as hex " + ex.Message);
                return s;
            }
        }

        /// <summary>
        /// Renders a string for the log, replacing some characters with bracketed two-digit hex. In
        /// SHOW_PRINTABLE style, codes 31 and below or 128 and above are bracketed, so "\x01A^"
        /// becomes "[01]A^" and a space stays a space. SHOW_ALL_HEX moves the limits so that every
        /// character is bracketed.
        /// </summary>
        private string hex2ASCII(string hstr, hex_style style)
        {
            int n = 0;
            string s = "";
            byte low = 31;
            byte high = 128;

            try
            {
                if (style == hex_style.SHOW_ALL_HEX)
                {
                    // With low at 255 and high at 0, the test hstr[n] >= 0 holds for every
                    // character, so the whole string is shown as hex.
                    low = 255;
                    high = 0;
                }
                for (n = 0; n < hstr.Length; n++)
                {
                    if (hstr[n] <= low || hstr[n] >= high)
                    {
                        s += "[" + hexchars[((hstr[n] / 16))] + hexchars[(hstr[n] % 16)] + "]";
                    }
                    else
                    {
                        s += hstr[n].ToString();
                    }
                }
                return s;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error hex2ASCII " + ex.Message);
                return s;
            }
        }

        /// <summary>
        /// Renders bytes from offset up to bcount - 1 for display. Only codes 33 to 126 appear as
        /// characters, and everything else, including space, becomes bracketed hex, so {0x20, 0x41}
        /// gives "[20]A". If offset is not below bcount, the text "Invalid bin2ASCII call" is
        /// returned instead.
        /// </summary>
        private string bin2ASCII(byte[] b, int bcount, int offset)
        {
            int n = 0;
            string s = "";

            try
            {
                if (offset < bcount)
                {
                    for (n = offset; n < bcount; n++)
                    {
                        // The lower bound is strictly greater than 32, so a space byte is shown as
                        // [20], unlike in hex2ASCII, where a space stays readable.
                        if (b[n] > 32 && b[n] < 127)
                        {
                            s += ((char)(b[n])).ToString();
                        }
                        else
                        {
                            s = s + "[" + hexchars[(b[n] / 16)] + hexchars[(b[n] % 16)] + "]";
                        }
                    }
                }
                else
                {
                    s = "Invalid bin2ASCII call";
                }
                return s;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error bin2ASCII " + ex.Message);
                return s;
            }
        }
    }
}
