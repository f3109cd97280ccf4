/*
 * Connects the form to a unit over serialPort1 and builds the Modbus and Versalent traffic behind
 * that connection. button1_Click_2 picks the path from cboProtocol. The Versalent path sends "Vc^"
 * through connect_versalent_protocol, falling back to address 0 and then to no address. The Modbus
 * path reads version registers through connect_modbus_protocol, which calls F4_cmd. F4_cmd and
 * F6_cmd frame a request, add a CRC16 for RTU or an LRC plus hex encoding for ASCII, and hand back
 * the reply in binary form either way. get_address, set_connected, CDPM_address and CDPM_connected
 * carry the parsed address and the link state between these steps.
 */
namespace CDPM_CFG
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// when pressing enter key on password field go thru login
        /// </summary>
        private void textBoxAccessPassword_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Enter arrives as '\r' in KeyPress; the KeyPressEventArgs is passed on as the click's
            // EventArgs, which it derives from.
            if (e.KeyChar == '\r')
                buttonAccessSubmit_Click(sender, e); //emulate button  login click
        }

        /// <summary>
        /// Records the link state in CDPM_connected and shows it in lblConnectionStatus. Both
        /// states reset flash_counter to 0 and enable timer1, even when the state is unchanged. Any
        /// exception from the controls is shown in a message box and not passed on to the caller.
        /// </summary>
        private void set_connected(bool con)
        {
            try
            {
                CDPM_connected = con;
                if (con)
                {
                    lblConnectionStatus.Text = "CONNECTED";
                    lblConnectionStatus.ForeColor = System.Drawing.Color.Green;
                }
                else
                {
                    lblConnectionStatus.Text = "NOT CONNECTED";
                    lblConnectionStatus.ForeColor = System.Drawing.Color.Red;
                    // Only the disconnected branch touches comboBoxHWrange and pictureBox1; a
                    // connect leaves them as they were.
                    comboBoxHWrange.Enabled = true;
                    pictureBox1.Visible = false;
                }
                flash_counter = 0;
                timer1.Enabled = true;  //for LED
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error set_connected " + ex.Message);
            }
        }

        /// <summary>
        /// Builds text from a received buffer by skipping index 0 and the last two of the bcount
        /// bytes, keeping bytes 32 to 127, and trimming the result. For bcount = 10 the loop reads
        /// indexes 1 through 7; for bcount of 3 or less it reads nothing and returns an empty
        /// string. If bcount runs past the array, the exception is shown and the untrimmed text
        /// gathered so far is returned.
        /// </summary>
        public string get_modbus_str(byte[] bytes, int bcount)
        {
            string outstr = "";
            int i = 0;

            try
            {
                for (i = 1; i < (bcount - 2); i++)
                {
                    if (bytes[i] >= 32 && bytes[i] <= 127)   //only use printable ASCII Hex character range
                        outstr += ((char)bytes[i]).ToString();
                }
                // Padding blanks at the edges are dropped; blanks between words stay.
                return outstr.Trim();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error get_modbus_str " + ex.Message);
            }
            return outstr;
        }

        /// <summary>
        /// Handles the connect button. It disables button1, marks the link down and tries the
        /// protocol chosen in cboProtocol with its fallback addresses. On success it reads
        /// parameters, model and serial number; on failure it resets the labels to "None" and loads
        /// default range limits. set_range and the fixed limits for range index 20 run after either
        /// outcome, and button1 is enabled again on both the normal and the exception path.
        /// </summary>
        private void button1_Click_2(object sender, System.EventArgs e)
        {
            // Local result of the attempts; CDPM_connected is set separately inside the connect
            // helpers.
            bool connected = false;
            byte cdpm_address = 0;
            // Starts from a fresh Modbus result, so when the typed address is skipped and
            // broadcast is disabled, connected stays false.
            Modbus result = new Modbus();

            button1.Enabled = false;  //disable connect attempt button until it completes
            // Dropping the link first means a failed attempt leaves the form in the not-connected
            // state even if it was connected before.
            set_connected(false);   //no connection -- but keep trying

            try
            {
                switch (cboProtocol.SelectedIndex)
                {
                    case (int)protocol.NONE:
                        System.Windows.Forms.MessageBox.Show("Error .. must choose a Protocol before attempting to connect");
                        break;

                    case (int)protocol.PRINOVAN:  //Versalent
                        connected = connect_versalent_protocol(tbAddress.Text);
                        // Fallback order for Versalent: the typed address, then "0" unless
                        // disableBroadcastToolStripMenuItem is checked, then an empty address.
                        if (!connected)  //if connection fails then also try the broadcast address
                        {
                            if (!disableBroadcastToolStripMenuItem.Checked)
                            {
                                Add2Status("Attempt Connection at Broadcast Address = 0");
                                // Inside connect_versalent_protocol, "0" parses to 0 in both hex
                                // and decimal mode and is sent as a 0x00 address byte; for this
                                // case that helper also writes the address found in the reply back
                                // to tbAddress.
                                connected = connect_versalent_protocol("0");
                            }
                            else
                                Add2Status("Broadcast Attempt is DISABLED");

                            if (!connected)
                            {    //if broadcast connect fails try with NO address
                                Add2Status("Attempt Connection with NO Address");
                                // With an empty string no address byte is sent, and a successful
                                // reply sets tbAddress to "FF".
                                connected = connect_versalent_protocol("");
                            }
                        }
                        break;

                    case (int)protocol.MODBUSRTU:   //Modbus RTU
                    case (int)protocol.MODBUSASCII:   //Modbus ASCII

                        // Writing the trimmed text back means the box shows exactly what
                        // get_address reads.
                        tbAddress.Text = tbAddress.Text.Trim();
                        cdpm_address = get_address(tbAddress.Text);
                        // A typed address is tried only when the box is not empty and the value is
                        // neither 0 nor 255. An empty box parses to 0 for Modbus and so goes
                        // straight to the broadcast attempt. For example, "1A" in hex mode gives
                        // 26 and is tried first.
                        if (tbAddress.Text.Trim().Length > 0 && cdpm_address != 0 && cdpm_address != 255)
                        {
                            result = connect_modbus_protocol(get_address(tbAddress.Text));
                            connected = result.connection_result;
                        }

                        if (!connected && !disableBroadcastToolStripMenuItem.Checked)  //if connection fails then also try the broadcast address
                        {
                            // Passes 255 directly, without get_address, so the hex or decimal mode
                            // does not matter for this attempt.
                            Add2Status("Attempt Connection at Broadcast Address = 0xFF");
                            result = connect_modbus_protocol(255);
                            connected = result.connection_result;
                            if (connected)
                            {       //connect @ broadcast address 0xFF so display found CDPM address 
                                radHex.Checked = true;
                                // In a Modbus reply the first byte is the responding unit's
                                // address, so it becomes CDPM_address and the box shows it in hex.
                                // A reply starting with byte 0x2A gives CDPM_address 42 and the
                                // text "2A". radHex is set first so the two-digit text is read as
                                // hex.
                                CDPM_address = (byte)result.response_string[0];
                                tbAddress.Text = CDPM_address.ToString("X2");
                                radHex.Checked = true;
                            }
                        }
                        break;

                    default:
                        System.Windows.Forms.MessageBox.Show("Unknown Protocol Selected");
                        break;
                }

                if (connected)
                {
                    set_connected(true);
                    Add2Status("Found CPDM " + comboPort.SelectedItem.ToString() + " " + comboBaud.SelectedItem.ToString() + " CONNECTED **********");

                    // Reading back parameters, model, serial and entry fields follows the same
                    // order for both protocol families, each with its own routines.
                    if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)   //Versalent
                    {
                        populate_parameters_versalent(true);
                        get_model_prinovan(true);
                        get_serial_prinovan(true);
                        populate_entry_fields_versalent(true);
                    }
                    else                                 //Modbus
                    {
                        populate_parameters_modbus(true);
                        get_model_modbus(true);
                        get_serial_modbus(true);
                        populate_entry_fields_modbus(true);
                    }
                }
                else
                {
                    Add2Status("Failed to connect");
                    System.Windows.Forms.MessageBox.Show("Failed to connect");
                    // Clearing the model label to "None" here means set_range below receives
                    // "None".
                    labelModelConnected.Text = "None";
                    labelSerialConnected.Text = "None";
                    labelVersion.Text = "None";
                    set_connected(false);
                    //NOTE     -- DEFAULTS HERE BEFORE CONNECTION HAS BEEN RESTORED FROM FAILED STATE
                    load_default_range_limits();
                }

                set_range(labelModelConnected.Text);
                // Range index 20 fixes the applied low and high limits at 4 and 20 and makes both
                // boxes read-only; other indexes skip this step.
                if (comboBoxHWrange.SelectedIndex == 20)
                {
                    textBoxLowApplied.Text = "4";
                    textBoxLowApplied.ReadOnly = true;
                    textBoxHighApplied.Text = "20";
                    textBoxHighApplied.ReadOnly = true;
                }
                button1.Enabled = true;  //enable connect attempt button again
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error executing command " + ex.Message);
                // The button is enabled here too, so an exception part way through does not leave
                // it disabled.
                button1.Enabled = true;  //enable connect attempt button again
            }

        }

        // *************************** ADDRTOOL Routines *************************************


        /// <summary>
        /// get the address based on radio buttons
        /// </summary>
        public byte get_address(string saddress)
        {
            // Parses the address text in the mode chosen by radHex. An empty string becomes 255
            // for Versalent ("FF" in hex, "255" in decimal) and 0 for Modbus. The parsed value is
            // also stored in CDPM_address, so each call changes that field, including calls made
            // only for display or validation. On a parse error a message box is shown, and both
            // the return value and CDPM_address are 0.
            byte adr = 0;
            int tempadr = 0;

            try
            {
                saddress = saddress.Trim();
                // Cleared first so a failed parse leaves CDPM_address at 0 and not at the previous
                // unit's address.
                CDPM_address = 0;

                if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)     //Versalent uses 255 decimal instead of FF as CDPM Broadcast address
                {
                    if (radHex.Checked)               //if Radio Hex Selected then convert/use HEX
                    {
                        if (saddress.Length == 0)
                            saddress = "FF";
                        // HexNumber accepts hex digits only, so a "0x" prefix or a stray character
                        // throws and ends in the catch below.
                        tempadr = int.Parse(saddress, System.Globalization.NumberStyles.HexNumber);
                    }
                    else                                //if Radio Dec Selected then convert/use DECIMAL Value
                    {
                        if (saddress.Length == 0)
                            saddress = "255";
                        tempadr = int.Parse(saddress);
                    }
                }
                else                                     //Modbus uses 0 term of broadcast address
                {
                    if (saddress.Length == 0)
                        saddress = "0";
                    if (radHex.Checked)               //if Radio Hex Selected then convert/use HEX
                    {
                        tempadr = int.Parse(saddress,
                       System.Globalization.NumberStyles.HexNumber);
                    }
                    else                               //if Radio Dec Selected then convert/use DECIMAL Value
                        tempadr = int.Parse(saddress);
                }

                // The cast keeps the low 8 bits in the default unchecked context: decimal "300"
                // becomes 44 and hex "1FF" becomes 255.
                adr = (byte)tempadr;
                CDPM_address = adr;
                return adr;
            }

            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Failed to convert address "
                    + ex.Message);
                return 0;
            }

        }

        /// <summary>
        /// prints the data read_bytes a binary ascii hex vales
        /// </summary>
        private void AddBinary2Status(string s, byte[] b, int bcount)
        {
            // Appends each of the first bcount bytes to the prefix s as two hexchars characters in
            // brackets, high nibble first, then logs the whole line once. A byte of 0x3A is looked
            // up as hexchars[3] and hexchars[10]. If bcount exceeds the array, the exception is
            // shown and nothing is logged.
            string bint = s;
            int i = 0;
            try
            {
                for (i = 0; i < bcount; i++)
                {
                    bint += "[";
                    bint += hexchars[b[i] / 16].ToString() + hexchars[b[i] % 16].ToString();
                    bint += "]";
                }
                Add2Status(bint);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error AddBinary2Status " + ex.Message);
            }
        }

        /// <summary>
        /// connect to CDPM and get the response
        /// </summary>
        private bool connect_versalent_protocol(string sadr)
        {
            // Sends one Versalent version request and judges the reply. The command is "Vc^",
            // preceded by the raw address byte when sadr is non-empty and parses to 247 or less;
            // otherwise the bare command is sent. A reply is accepted when it is longer than 8
            // characters, contains "CDPMV" after its first character and passes validate_checksum.
            // The return value is CDPM_connected, which set_connected(false) clears at the start.
            string cmd = "";
            string recstr = "";
            string sadrhex = "";
            byte badr = 0, bcdpm = 0;
            bool address_present = false;

            try
            {
                set_connected(false);

                if (sadr.Length > 0) //get the hex address to use -- radio must be correct
                {
                    badr = get_address(sadr);
                    // For example, "FF" in hex mode parses to 255 here, so the command goes out
                    // with no address byte, just as with an empty sadr.
                    if (badr > 247)
                        cmd = "";
                    else
                    {
                        cmd += ((char)badr).ToString();  //set appropireate cdpm address
                        // address_present means the command and the reply both begin with one
                        // raw address byte. Logging shows that byte as hex, and the later string
                        // handling strips it.
                        address_present = true;
                    }
                }
                cmd += "Vc^";

                if (!serialPort1.IsOpen)
                    serialPort1.Open();
                // After opening, the port gets 40 ms and then any input already waiting is
                // discarded, so the read below sees only the answer to this command.
                delayms(40);
                serialPort1.ReadExisting();   //clear out read buffers

                serialPort1.Write(cmd);

                if (address_present)
                    Add2Status("Sent " + addressAsHex(cmd));
                else
                    Add2Status("Sent " + cmd);

                // Waits 20 ms after the write before reading starts.
                delayms(20);

                recstr = ReadString(56);

                // A reply of 8 characters or fewer is neither logged nor checked. The labels stay
                // unchanged, and the method returns the false set by set_connected(false) above.
                if (recstr.Length > 8)
                {
                    if (address_present)
                    {
                        // The log shows the reply without its last three characters through
                        // addressAsHex, then the first two of those three as hex through hexit,
                        // then the final one as text.
                        Add2Status("Received " + addressAsHex(recstr.Substring(0, recstr.Length - 3))
                            + hexit((byte)recstr[recstr.Length - 3]) + hexit((byte)recstr[recstr.Length - 2]) + recstr[recstr.Length - 1].ToString());
                        // The first reply byte is the address the unit answered with. For the
                        // broadcast attempt ("0") it is shown in hex; for example, byte 0x05 is
                        // written as hexchars[0] followed by hexchars[5].
                        bcdpm = (byte)recstr[0];

                        if (sadr == "0") //if looking at broadcast zero address, then show discovered cdpm value
                        {
                            radHex.Checked = true;
                            sadrhex = hexchars[bcdpm / 16].ToString();
                            sadrhex += hexchars[bcdpm % 16].ToString();
                            tbAddress.Text = sadrhex;
                        }
                        // Replies carrying an address byte unlock the applied limit boxes; the
                        // index 20 check below may lock them again.
                        textBoxLowApplied.ReadOnly = false;
                        textBoxHighApplied.ReadOnly = false;

                    }
                    else
                        Add2Status("Received " + recstr.Substring(0, recstr.Length - 3) + hexit((byte)recstr[recstr.Length - 3])
                            + hexit((byte)recstr[recstr.Length - 2]) + recstr[recstr.Length - 1].ToString());

                    // IndexOf must be greater than 0, so the marker has to appear after the first
                    // character, where the address byte sits when one was sent.
                    if (recstr.IndexOf("CDPMV") > 0 && validate_checksum(recstr))
                    {
                        // Removing the address byte gives the same form as an unaddressed reply
                        // for the parsing below; an unaddressed success is shown as "FF" in hex
                        // mode.
                        if (address_present)
                            recstr = recstr.Substring(1);
                        else
                        {
                            radHex.Checked = true;
                            tbAddress.Text = "FF";
                        }
                        CDPM_connected = true;
                        set_connected(true);
                        // Example: with text "CDPMV 1.02" followed by three trailing characters,
                        // dropping everything up to the first space leaves "1.02" plus those
                        // three, and the next line cuts them to give "1.02". With no space,
                        // IndexOf returns -1 and Substring(0) keeps the whole string.
                        recstr = recstr.Substring(recstr.IndexOf(" ") + 1);  //drop app "rev"
                        labelVersion.Text = recstr.Substring(0, recstr.Length - 3); //also drop CRC
                    }
                    else
                    {
                        Add2Status("Failed to connect at adr [" + sadr + "]");
                        // The message box appears only for the broadcast attempt; other failed
                        // addresses are only logged.
                        if (sadr == "0")
                            System.Windows.Forms.MessageBox.Show("Failed to connect");
                        labelModelConnected.Text = "None";
                        labelSerialConnected.Text = "None";
                        labelVersion.Text = "None";
                        set_connected(false);
                        CDPM_connected = false;
                        //NOTE     -- DEFAULTS HERE BEFORE CONNECTION HAS BEEN RESTORED FROM FAILED STATE
                        load_default_range_limits();
                    }
                    // Runs after both outcomes of a reply longer than 8 characters; after a failed
                    // reply the model label is "None".
                    set_range(labelModelConnected.Text);  //in the event model number is unreadable
                    if (comboBoxHWrange.SelectedIndex == 20)
                    {
                        textBoxLowApplied.Text = "4";
                        textBoxLowApplied.ReadOnly = true;
                        textBoxHighApplied.Text = "20";
                        textBoxHighApplied.ReadOnly = true;
                    }
                }
                return CDPM_connected;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error connecting to CDPM Manually " + ex.Message);
                return CDPM_connected;
            }

        }


        /// <summary>
        /// Delay 3.5 modbus characters
        /// </summary>
        private void delay_3P5()
        {
            // Busy-waits on a Stopwatch until ceil(character_time × 3.5) milliseconds have passed,
            // the Modbus RTU silent interval between frames. With character_time = 1.2 the target
            // is 4.2, rounded up to 5 ms. The loop does not yield, so the calling thread is held
            // for the whole wait.
            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();

            stopWatch.Restart();   //wait 3.5 character delay
            do
            {
            }
            while (stopWatch.ElapsedMilliseconds < System.Math.Ceiling(character_time * 3.5f));

        }


        /// <summary>
        /// calc MODBUS LRC check byte
        /// </summary>
        private byte getLRC(string sbin)
        {
            // Sums the low byte of each character modulo 256 and returns its two's complement, so
            // data plus LRC sums to 0 modulo 256. Example: bytes 01 04 00 24 00 06 sum to 0x2F;
            // 0xFF − 0x2F = 0xD0, and adding 1 gives 0xD1. An empty string gives 0xFF + 1, which
            // wraps to 0x00 in the default unchecked context.
            byte bytelrc = 0;

            try
            {
                for (int i = 0; i < sbin.Length; i++)
                    bytelrc += (byte)sbin[i];
                bytelrc = (byte)(0xFF - bytelrc);
                bytelrc += 1;
                return bytelrc;
            }

            catch (System.Exception)
            {
                return bytelrc;
            }

        }


        /// <summary>
        /// Write out modbus command in ascii format -- should be readable by hyperterm and cdpm
        /// ":" + ChrBin + ChrBin + ChrBin + chrBin + CR + LF
        /// </summary>
        private string modbus_cmd2ASCII(string bcmd)
        {
            // Builds a Modbus ASCII line: ':' then two hexchars characters per input byte, high
            // nibble first, then CR LF. A 7-byte frame of six bytes plus LRC becomes 1 + 14 + 2 =
            // 17 characters. The caller adds the LRC before calling; this method adds no check
            // value of its own.
            string ascii_s = ":";

            try
            {
                for (int i = 0; i < bcmd.Length; i++)
                {
                    ascii_s += hexchars[(byte)bcmd[i] >> 4].ToString();
                    ascii_s += hexchars[(byte)bcmd[i] & 0x0F].ToString();
                }
                ascii_s += '\r';
                ascii_s += '\n';
                return ascii_s;
            }
            catch (System.Exception ex)
            {
                Add2Status("Error converting cmd to ASCII " + ex.Message);
                return ascii_s;
            }
        }

        /// <summary>
        /// Convert a single ascii to it's decimal value
        /// </summary>
        private byte ascii_2bin(byte b)
        {
            // Subtracting '0' maps '0'..'9' to 0..9. For 'A'..'F' the result is 17..22, and the
            // second step subtracts 'A' − ':' = 7 to give 10..15; for example, 'C' is 67 − 48 =
            // 19, then 19 − 7 = 12. Only digits and uppercase A–F land in 0..15.
            b -= (byte)'0';
            if (b > 9)
                b -= (byte)('A' - ':');
            return b;
        }

        /// <summary>
        /// Convert Modbus ASCII command to a binary mode command
        /// </summary>
        private string modbus_ASCII2cmd(string sascii)
        {
            // Starts at index 1 to skip ':' and stops before the final two characters (CR LF),
            // packing each pair of hex characters into one byte. For ":0104\r\n" the loop reads
            // the pairs at 1–2 and 3–4, giving 0x01 and 0x04, then stops at index 5. The LRC pair
            // is converted like the rest and stays as the last byte, which check_modbus_lrc relies
            // on. An exception returns the bytes built so far.
            string bin_s = "";
            byte accum;
            int i = 1;

            try
            {
                while (i < (sascii.Length - 2))
                {
                    accum = (byte)(ascii_2bin((byte)sascii[i++]) << 4);
                    accum |= ascii_2bin((byte)sascii[i++]);
                    bin_s += ((char)accum).ToString();
                }
                return bin_s;
            }
            catch
            {
                return bin_s;
            }
        }


        /// <summary>
        /// Generate MODBUS read-holding-input f4 command and show the string
        /// Show labels = true will show the transactions to the text window
        /// </summary>
        private string F4_cmd(
            byte badr, byte startreg, byte regcount, bool show_labels)
        {
            //':' + b1 +  b2  +b3 + ... bn + Lrc + CR + LF
            string cmd = "";
            // Sends a Modbus function 4 read of regcount registers from startreg and returns the
            // reply in binary form. The frame is the address, 0x04, then start and count as
            // two-byte big-endian values whose high bytes are 0, so both range 0–255. RTU appends
            // the CRC16 low byte first and writes the bytes as they are. ASCII appends the LRC,
            // sends the hex line, and converts the reply back with modbus_ASCII2cmd. On any
            // exception the error is logged, the 3.5-character delay runs and "" is returned.
            string ascii_cmd = "";
            System.UInt16 crc = 0;
            byte lrc = 0;
            string response = "";
            string ascii_response = "";

            // Reply overhead for an RTU function 4 read: address, function code, byte count and
            // two CRC bytes.
            int min_cmd_length = 5;

            try
            {
                cmd += ((char)badr).ToString();
                cmd += ((char)0x04).ToString();           //cdpm func code f4 0
                cmd += ((char)0x00).ToString();
                cmd += ((char)startreg).ToString();   // b16  to read
                cmd += ((char)0x00).ToString();
                cmd += ((char)regcount).ToString();   //b8  to read

                if (cboProtocol.SelectedIndex == (int)protocol.MODBUSRTU) //Modbus RTU
                {
                    crc = getCRC16(cmd);
                    cmd += ((char)(crc & 0xFF)).ToString();
                    cmd += ((char)(crc >> 8)).ToString();
                }
                else
                {                             //Modbus ASCII
                    lrc = getLRC(cmd);
                    cmd += ((char)lrc).ToString();

                    ascii_cmd = modbus_cmd2ASCII(cmd);
                }
                if (!serialPort1.IsOpen)
                    serialPort1.Open();
                serialPort1.ReadExisting();   //clear out read buffers

                if (cboProtocol.SelectedIndex == (int)protocol.MODBUSRTU) //Modbus RTU
                {
                    serialPort1.Write(cmd);
                    if (show_labels)
                        Add2Status("Sent " + hex2ASCII(cmd, hex_style.SHOW_ALL_HEX));
                    // Each register adds two data bytes, so regcount = 6 expects 5 + 12 = 17
                    // bytes.
                    int replen = min_cmd_length + (regcount << 1);

                    response = ReadStringModbus(replen, 0);
                    if (show_labels)
                        Add2Status("Received " + hex2ASCII(response, hex_style.SHOW_ALL_HEX));
                    // The inter-frame gap runs after the reply is read so the next request does
                    // not follow too closely; the ASCII path has no such wait.
                    delay_3P5();
                    return response;
                }
                else //Modbus ASCII
                {
                    serialPort1.Write(ascii_cmd);
                    if (show_labels)
                        Add2Status("Sent " + hex2ASCII(ascii_cmd, hex_style.SHOW_PRINTABLE));

                    ascii_response = ReadStringModbusASCII();
                    response = modbus_ASCII2cmd(ascii_response);
                    if (show_labels)
                        Add2Status("Received " + hex2ASCII(ascii_response, hex_style.SHOW_PRINTABLE));
                    return response;
                }
            }
            catch
            {
                Add2Status("Error writing MODBUS Fctn4 command");
                delay_3P5();
                return "";
            }
        }

        /// <summary>
        /// Generate MODBUS preset-single-register f6 command and returns the response
        /// </summary>
        private string F6_cmd(
            byte badr, byte startreg, string reg_value, int eep_delay)
        {
            //':' + b1 +  b2  +b3 + ... bn + Lrc + CR + LF
            string command = "";
            // Sends a Modbus function 6 single-register write and returns the reply. The frame is
            // built like F4_cmd's, but reg_value is appended as given, so the caller must pass
            // exactly the two value characters, high byte first. RTU waits eep_delay ms after the
            // write, then reads 8 bytes, the length of the function 6 echo: address, function, two
            // register bytes, two value bytes and two CRC bytes. The ASCII path reads without that
            // wait. Both paths log without a flag, and an exception returns whatever response
            // holds.
            string response = "";
            System.UInt16 crc = 0;
            byte func = 0x06;
            byte lrc = 0;
            string ascii_cmd = "";
            string ascii_response = "";

            int min_response_length = 8;

            try
            {
                command += ((char)badr).ToString();
                command += ((char)func).ToString();
                command += ((char)0x00).ToString();
                command += ((char)startreg).ToString();
                command += reg_value;              //2 bytes reg value --  hi then lo      

                if (cboProtocol.SelectedIndex == (int)protocol.MODBUSRTU) //Modbus RTU
                {
                    crc = getCRC16(command);
                    command += ((char)(crc & 0xFF)).ToString();
                    command += ((char)(crc >> 8)).ToString();
                }
                else
                {                                   //Modbus ASCII
                    lrc = getLRC(command);
                    command += ((char)lrc).ToString();

                    ascii_cmd = modbus_cmd2ASCII(command);
                }
                if (!serialPort1.IsOpen)
                    serialPort1.Open();
                serialPort1.ReadExisting();   //clear out read buffers

                if (cboProtocol.SelectedIndex == (int)protocol.MODBUSRTU) //Modbus RTU
                {
                    serialPort1.Write(command);
                    Add2Status("Sent " + hex2ASCII(command, hex_style.SHOW_ALL_HEX));
                    // eep_delay is used twice: as this pause and as the second argument to
                    // ReadStringModbus.
                    delayms(eep_delay);  //longer to allow eeprom to clear

                    response = ReadStringModbus(min_response_length, eep_delay);
                    Add2Status("Received " + hex2ASCII(response, hex_style.SHOW_ALL_HEX));
                    delay_3P5();

                    return response;
                }
                else //Modbus ASCII
                {
                    serialPort1.Write(ascii_cmd);
                    Add2Status("Sent " + hex2ASCII(ascii_cmd, hex_style.SHOW_PRINTABLE));

                    ascii_response = ReadStringModbusASCII();
                    response = modbus_ASCII2cmd(ascii_response);
                    Add2Status("Received " + hex2ASCII(ascii_response, hex_style.SHOW_PRINTABLE));
                    return response;
                }
            }
            catch
            {
                Add2Status("Error  Fctn6 command");
                delay_3P5();
                return response;
            }
        }
    }

}
