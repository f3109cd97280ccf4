/*
 * Handles the form's menu items and address controls, and exports the scaling settings to a text
 * file. Help items load local .htm pages from the startup folder into webBrowser1. Three handlers
 * keep the address box consistent: KeyPress filters characters, radDecimal_CheckedChanged converts
 * the text between hex and decimal under block_disconnect, and tbAddress_TextChanged drops the
 * link and checks the Modbus range. The scale export builds one Modbus function 16 frame in msg.
 * From it, write_to_stream writes two RTU CRCs and two ASCII LRC lines, for nonvolatile and
 * volatile storage, plus a Versalent command.
 */
using System.Windows.Forms;
using System;          //for Byte Bit practice

namespace CDPM_CFG
{
    public partial class Form1 : System.Windows.Forms.Form
    {

        /// <summary>
        /// Show about box
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Each click opens a new, modeless About window.
                About aboutform = new About();
                aboutform.Show();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error showing about box " + ex.Message);
            }
        }


        /// <summary>
        /// Show documetnation
        /// </summary>
        private void cDPMHardwareOverviewToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The page path is the startup folder plus a fixed file name; the catch covers
                // building the Uri and setting Url.
                webBrowser1.Url = new System.Uri(Application.StartupPath + "\\CDPMHardware.htm");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error show help " + ex.Message);
            }
        }

        /// <summary>
        /// Show documentation
        /// </summary>
        private void configuratorOverviewToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                webBrowser1.Url = new System.Uri(Application.StartupPath + "\\ConfigOverview.htm");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error show help " + ex.Message);
            }
        }

        /// <summary>
        /// Show documentation
        /// </summary>
        private void meterScalingToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {

                webBrowser1.Url = new System.Uri(Application.StartupPath + "\\CDPMScaling.htm");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error show help " + ex.Message);
            }
        }

        /// <summary>
        /// Renders the float parsed from fstring as four "0x"-prefixed byte pairs, each followed by
        /// two spaces, in BitConverter order, which follows the machine's endianness. On a
        /// little-endian machine "1" (0x3F800000) yields bytes 0x00, 0x00, 0x80, 0x3F in that
        /// order. Convert.ToSingle uses the current culture, and a parse error shows a message and
        /// returns "".
        /// </summary>
        private string getFloatBytes(string fstring)
        {
            Byte[] bytestring = new Byte[4];
            string fstr = "";

            try
            {
                bytestring = BitConverter.GetBytes(System.Convert.ToSingle(fstring));
                for (int i = 0; i < 4; i++)
                {
                    fstr += "0x";
                    fstr += hexchars[bytestring[i] / 16].ToString();
                    fstr += hexchars[bytestring[i] % 16].ToString();
                    fstr += "  ";
                }
                return fstr;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error getFloatBytes " + ex.Message);
                return fstr;
            }
        }

        /// <summary>
        /// Save Scale as Modbus f16 command
        /// </summary>
        private void saveScaleAsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Builds the function 16 frame: address, 0x10, start register 0x00 and
            // SCALE_PRE_POST_ADR, 7 registers, then 14 bytes. Those 14 bytes are the three 4-byte
            // floats at indexes 7–18 plus two storage bytes at 19–20, so the frame body ends with
            // i = 21.
            byte[] msg = new Byte[56];

            int i = 0;
            Byte[] bytestring = new Byte[4];

            try
            {
                // get_address also sets CDPM_address as a side effect.
                msg[i++] = get_address(tbAddress.Text);
                msg[i++] = (byte)0x10;
                msg[i++] = (byte)0;
                msg[i++] = (byte)SCALE_PRE_POST_ADR;
                msg[i++] = (byte)0;
                msg[i++] = (byte)7;  //num float registers
                msg[i++] = (byte)14;  //num bytes

                // Each float goes in BitConverter order. Text that does not parse throws and ends
                // the whole save in the catch before the dialog opens.
                bytestring = BitConverter.GetBytes(System.Convert.ToSingle(textBoxScale.Text));
                for (int k = 0; k < 4; k++)
                    msg[i++] = bytestring[k];
                bytestring = BitConverter.GetBytes(System.Convert.ToSingle(textBoxPrescale.Text));
                for (int k = 0; k < 4; k++)
                    msg[i++] = bytestring[k];
                bytestring = BitConverter.GetBytes(System.Convert.ToSingle(textBoxPostscale.Text));
                for (int k = 0; k < 4; k++)
                    msg[i++] = bytestring[k];

                // Bytes 19–20 start as 0x00 0x01, the nonvolatile choice listed in the file.
                msg[i++] = (byte)0x00;
                msg[i++] = (byte)0x01;

                // The first CRC covers bytes 0–20 with byte 20 = 0x01 and is kept at 21–22. Byte
                // 20 is then set to 0x00, and a second CRC over the same 21 bytes goes to 23–24.
                // The two CRC pairs are alternatives for the two storage modes, not parts of one
                // frame, and i ends at 21 again.
                ushort crc = getCRC16(msg, i);
                msg[21] = (byte)(crc & 0xFF);
                msg[22] = (byte)(crc >> 8);
                i--;
                msg[i++] = (byte)0x00;
                ushort crc2 = getCRC16(msg, i);
                msg[23] = (byte)(crc2 & 0xFF);
                msg[24] = (byte)(crc2 >> 8);

                bool save = (saveFileDialog1.ShowDialog() == DialogResult.OK);
                // Only Save writes the file: a cancelled dialog writes nothing, even with a name
                // from an earlier save still in FileName.
                if (save && saveFileDialog1.FileName != "")
                {
                    // SaveFileDialog.OpenFile creates or overwrites the chosen file; the stream is
                    // closed at the end of this block.
                    System.IO.FileStream fs = (System.IO.FileStream)saveFileDialog1.OpenFile();
                    write_to_stream(fs, "*********************************************************************************\n");
                    write_to_stream(fs, "* This scaling file provides CDPM commands to change meter scaling in 3 formats *\n");
                    write_to_stream(fs, "* to match the .. (1) Versalent, (2) Modbus RTU, and (3)Modbus ASCII formats    *\n");
                    write_to_stream(fs, "*********************************************************************************\n\n");

                    write_to_stream(fs, " *** CDPMV Versalent Command ***\n");
                    // The Versalent line joins the three box texts with underscores exactly as
                    // typed, and leaves VOL as literal text.
                    write_to_stream(fs, "\t\tC_" + textBoxScale.Text + "_" + textBoxPrescale.Text + "_" + textBoxPostscale.Text + "_VOL\n");
                    write_to_stream(fs, "\t\t(VOL = '1' for nonvolatile storage,  or '0'  for volatile storage)\n\n\n");

                    write_to_stream(fs, "---------------------------------------------------------------------------------------------------\n\n");
                    write_to_stream(fs, " *** CDPMB Modbus RTU Scaling Command ***\n");
                    write_to_stream(fs, "\n");
                    write_to_stream(fs, "Scale = " + textBoxScale.Text + "  4 Float Bytes = " + getFloatBytes(textBoxScale.Text) + " \n");
                    write_to_stream(fs, "PreOfst = " + textBoxPrescale.Text + "  4 Float Bytes = " + getFloatBytes(textBoxPrescale.Text) + " \n");
                    write_to_stream(fs, "PostOfst = " + textBoxPostscale.Text + "  4 Float Bytes = " + getFloatBytes(textBoxPostscale.Text) + " \n");
                    write_to_stream(fs, "\n");
                    write_to_stream(fs, "To send to CDPMB and store in Volatile Memory, Issue the MODBUS  F16 command:\n");
                    // get_address runs again here and sets CDPM_address again.
                    write_to_stream(fs, "\t 1 byte \t = 0x" + get_address(tbAddress.Text).ToString("X2") + "\t\t(Unit Address)\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x10         (Function code)\n");
                    // These header lines are fixed text; only the unit address, the data bytes and
                    // the CRCs come from get_address or msg.
                    write_to_stream(fs, "\t 2 bytes\t = 0x00  0x24   (Start Address = d36)\n");
                    write_to_stream(fs, "\t 2 bytes\t = 0x00  0x07   (Number Registers)\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x0E         (Number Bytes)\n");

                    // msg[7] through msg[18] are printed in array order, which is BitConverter
                    // order.
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[07].ToString("X2") + "\t\t(left-most Scale byte)\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[08].ToString("X2") + "\t\t(next byte above)\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[09].ToString("X2") + "\t\t(next byte above)\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[10].ToString("X2") + "\t\t(right-most Scale byte)\n");

                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[11].ToString("X2") + "\t\t(left-most PreOfst byte)\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[12].ToString("X2") + "\t\t(hext byte above)\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[13].ToString("X2") + "\t\t(next byte above\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[14].ToString("X2") + "\t\t(right-most PreOfst byte)\n");

                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[15].ToString("X2") + "\t\t(left-most PostOfst byte)\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[16].ToString("X2") + "\t\t(next byte above)\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[17].ToString("X2") + "\t\t(next byte above)\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[18].ToString("X2") + "\t\t(right-most PostOfst byte)\n\n");

                    write_to_stream(fs, "\t  ** to write to NONvolatile memory append these 4 bytes **\n");
                    // Adding the int literal to a string prints it in decimal without padding, so
                    // these lines read "0x0" and "0x1".
                    write_to_stream(fs, "\t 1 byte \t = 0x" + 0x00 + "      (hi byte volatility = 0)\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + 0x01 + "      (0x01= Store to NONvolatile\n");
                    // The bytes at 21–22 belong to the frame ending in 0x01 and are listed low
                    // byte first.
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[21].ToString("X2") + "\t\t(CRC lo -- Note CRC is NOT BIG ENDIAN!\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[22].ToString("X2") + "\t\t(CRC hi byte\n\n");

                    write_to_stream(fs, "\t  ** to write to volatile memory append these 4 bytes instead **\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + 0x00 + "      (hi byte volatility = 0)\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + 0x00 + "      (0x00= Store to volatile\n");
                    // The bytes at 23–24 are the CRC computed with byte 20 = 0x00.
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[23].ToString("X2") + "\t\t(CRC lo -- Note CRC is NOT BIG ENDIAN!\n");
                    write_to_stream(fs, "\t 1 byte \t = 0x" + msg[24].ToString("X2") + "\t\t(CRC hi byte\n\n\n");

                    write_to_stream(fs, "---------------------------------------------------------------------------------------------------\n\n");
                    write_to_stream(fs, " *** CDPMB Modbus ASCII Scaling Command ***\n");
                    // ":" + ChrBin + ChrBin + ChrBin + chrBin + CR + LF
                    string fascii = ":";
                    string fbin = "";
                    byte lrc = 0;
                    // Byte 20 is set back to nonvolatile. The line emits bytes 0-20, then their
                    // LRC in place of the RTU CRC.
                    msg[i - 1] = 0x01;  //write to nonvolatile
                    // Each of bytes 0–20 becomes two hexchars characters, while fbin collects the
                    // same bytes as characters for getLRC. The line is ':' plus 42 data and 2 LRC
                    // characters. Unlike modbus_cmd2ASCII, this adds no CR LF; the line ends with
                    // the file's newlines.
                    for (int k = 0; k < i; k++)
                    {
                        fascii += hexchars[msg[k] >> 4].ToString();
                        fascii += hexchars[msg[k] & 0x0F].ToString();
                        fbin += ((char)msg[k]).ToString();
                    }
                    // The LRC covers only bytes 0–20; the RTU CRC bytes at 21–24 are left out.
                    lrc = getLRC(fbin);
                    fascii += hexchars[lrc >> 4].ToString();
                    fascii += hexchars[lrc & 0x0F].ToString();
                    write_to_stream(fs, " -- This command writes to nonvolatile memory\n");
                    write_to_stream(fs, fascii + "\n\n\n");

                    fascii = ":";
                    fbin = "";
                    // For the volatile line, byte 20 is 0 and the line emits bytes 0-20 plus
                    // their LRC.
                    msg[i - 1] = 0x00;  //write to volatile
                    for (int k = 0; k < i; k++)
                    {
                        fascii += hexchars[msg[k] >> 4].ToString();
                        fascii += hexchars[msg[k] & 0x0F].ToString();
                        fbin += ((char)msg[k]).ToString();
                    }
                    // Same LRC step over the volatile variant.
                    lrc = getLRC(fbin);
                    fascii += hexchars[lrc >> 4].ToString();
                    fascii += hexchars[lrc & 0x0F].ToString();

                    write_to_stream(fs, " -- This command writes to volatile memory\n");
                    write_to_stream(fs, fascii + "\n\n");

                    write_to_stream(fs, "End File");
                    fs.Close();
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error saving scale " + ex.Message);
            }
        }

        /// <summary>
        /// Encodes the string as UTF-8 and writes it at the stream's current position. GetBytes
        /// adds no byte order mark, so the true passed to UTF8Encoding does not change the output
        /// here. A failed write shows a message and returns, so the caller carries on with the next
        /// line.
        /// </summary>
        private void write_to_stream(System.IO.FileStream fs, string s)
        {
            try
            {
                Byte[] info;

                info = new System.Text.UTF8Encoding(true).GetBytes(s);
                fs.Write(info, 0, info.Length);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error writing to file " + ex.Message);
            }
        }
        /// <summary>
        /// load the default limits based on the hw range selected (selected from model number)
        /// </summary>
        private void load_default_range_limits()
        {
            // Fills the applied and display limit boxes from rlim for the current comboBoxHWrange
            // index. button1_Click_2 and connect_versalent_protocol call this after a failed
            // connect.
            try
            {
                textBoxLowApplied.Text = rlim.GetLowLimit(comboBoxHWrange.SelectedIndex).ToString();
                textBoxHighApplied.Text = rlim.GetHighLimit(comboBoxHWrange.SelectedIndex).ToString();
                textBoxDisplayLow.Text = rlim.GetLowDisplay(comboBoxHWrange.SelectedIndex).ToString();
                textBoxDisplayHigh.Text = rlim.GetHighDisplay(comboBoxHWrange.SelectedIndex).ToString();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error load_default_range_limits "+ex.Message);
            }
        }
        private void loggingToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The check mark is flipped in code on each click, and labelStatus shows whether
                // logging is on.
                loggingToolStripMenuItem.Checked = !loggingToolStripMenuItem.Checked;
                if (loggingToolStripMenuItem.Checked)
                    labelStatus.Text = "Messages (logging ON)";
                else
                    labelStatus.Text = "Messages";
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error log menu item " + ex.Message);
            }
        }

        private void label19_Click(object sender, System.EventArgs e)
        {

        }

        private void gettingStartedToolStripMenuItem_Click(object sender, System.EventArgs e)
        {

            try
            {
                webBrowser1.Url = new System.Uri(Application.StartupPath + "\\CDPMStarted.htm");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error show help " + ex.Message);
            }
        }

        private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
        {

        }

        private void radDecimal_CheckedChanged(object sender, System.EventArgs e)
        {
            // Converts the address text when the number format changes. block_disconnect is raised
            // first so the TextChanged run caused by the rewrite does not mark the link down.
            // Decimal mode reads the current text as hex: "1F" becomes "31", at most 3 characters.
            // Hex mode reads it as decimal and writes two hex digits: "247" becomes "F7", at most
            // 2 characters. Invalid hex text throws and shows the error; decimal text that fails
            // TryParse is left as it is.
            int adr = 0;
            try
            {
                block_disconnect = true;
                if (radDecimal.Checked)
                {
                    lblAddress.Text = "Unit Address:";
                    tbAddress.MaxLength = 3;
                    lblAddress.Left = 238;
                    if (tbAddress.Text.Length > 0)
                    {
                        adr = int.Parse(tbAddress.Text,
                       System.Globalization.NumberStyles.HexNumber);
                        tbAddress.Text = adr.ToString();
                    }
                }
                else
                {
                    lblAddress.Text = "Unit Address: 0x";
                    lblAddress.Left = 230;
                    tbAddress.MaxLength = 2;

                    if ((tbAddress.Text.Length > 0) && (int.TryParse(tbAddress.Text, out adr)))
                        tbAddress.Text = adr.ToString("X2");
                }
                // A rewrite that leaves the text as it was raises no TextChanged to clear it.
                block_disconnect = false;
                // After the conversion, an empty box shows "No Address".
                if (tbAddress.Text.Trim() == "")
                {
                    lblAddress.Text = "No Address";
                    lblAddress.Left = 238;
                }
            }
            catch (System.Exception)
            {
                System.Windows.Forms.MessageBox.Show("Error converting address format");
            }
        }

        private void tbAddress_TextChanged(object sender, System.EventArgs e)
        {
            // Runs on each address edit. Unless a format change set block_disconnect, any edit
            // marks the link down; the flag is then cleared, so it covers one change only.
            // Non-empty text is uppercased and parsed through get_address, which also updates
            // CDPM_address. For Modbus, values over 247 show a message and cut the text: decimal
            // "300" becomes "30", hex "F8" becomes "F". For Versalent such values are kept and
            // labelled "No Address:". This matches connect_versalent_protocol, which sends no
            // address byte above 247.
            int adr = 0;

            try
            {
                if (!block_disconnect)
                    set_connected(false);
                block_disconnect = false;
                if (tbAddress.Text.Trim().Length > 0)
                {
                    //convert to uppercase
                    tbAddress.Text = tbAddress.Text.ToUpper();
                    adr = get_address(tbAddress.Text);

                    if (radDecimal.Checked)
                    {
                        lblAddress.Text = "Unit Address:";
                        lblAddress.Left = 238;

                        adr = int.Parse(tbAddress.Text);
                        if (adr > 247 && cboProtocol.SelectedIndex >= (int)protocol.MODBUSRTU)
                        {
                            System.Windows.Forms.MessageBox.Show("Lowest-Highest allowed addresses 1-247");
                            tbAddress.Text = tbAddress.Text.Substring(0, 2);
                        }
                    }
                    else
                    {
                        lblAddress.Text = "Unit Address: 0x";
                        lblAddress.Left = 230;
                        adr = get_address(tbAddress.Text);
                        if (adr > 247 && cboProtocol.SelectedIndex >= (int)protocol.MODBUSRTU)
                        {
                            System.Windows.Forms.MessageBox.Show("Highest allowed (hex) address is 0xF7");
                            tbAddress.Text = tbAddress.Text.Substring(0, 1);
                        }
                    }

                    if (adr > 247 && cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                    {
                        lblAddress.Text = "No Address:";
                        lblAddress.Left = 245;
                    }
                }
                else
                {
                    lblAddress.Text = "No Address";
                    lblAddress.Left = 245;
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Invalid Address Entry " + ex.Message);
            }
        }

        /// <summary>
        /// Reconfigures the port through setup_serial unless the form is still starting, and marks
        /// the link down in either case.
        /// </summary>
        private void cboParity_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!startup)
                setup_serial();
            set_connected(false);

        }

        /// <summary>
        /// Set up any protocol only changed instructions
        /// </summary>
        private void cboProtocol_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Choosing any protocol other than NONE enables the command, config and serial group
            // boxes and marks the link down. The address is then revalidated, because the cap
            // above 247 depends on the protocol, and the command list is reloaded for the current
            // access level.
            try
            {
                if (cboProtocol.SelectedIndex > (int)protocol.NONE)
                {
                    // enable commands not enabled on start since protocol not chosen
                    groupBoxCommand.Enabled = true;
                    groupBoxConfig.Enabled = true;
                    gbSerial.Enabled = true;

                    set_connected(false);
                }

                tbAddress_TextChanged(sender, e);   //executes validation of address entry

                //update commands based on new menu option
                load_commands(access); //based on access status
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error changing protocol " + ex.Message);
            }
        }

        private void tbAddress_KeyDown(object sender, KeyEventArgs e)
        {
        }


        /// <summary>
        /// Only allow valid address characters to be entered based on the hex or dec radio button mode
        /// </summary>
        private void tbAddress_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Setting Handled suppresses a key. Hex mode accepts 0–9, A–F, a–f and backspace (8);
            // decimal mode accepts digits and backspace. Lowercase hex letters get through here
            // and are uppercased by tbAddress_TextChanged.
            try
            {
                if (radHex.Checked)
                {
                    if ((e.KeyChar < '0' || e.KeyChar > '9') && (e.KeyChar < 'A' || e.KeyChar > 'F') &&
                    (e.KeyChar < 'a' || e.KeyChar > 'f') && (e.KeyChar != 8))
                    {
                        e.Handled = true;
                    }
                }
                else if (e.KeyChar < '0' || e.KeyChar > '9')
                {
                    if (e.KeyChar != 8)
                        e.Handled = true;
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error keypress " + ex.Message);
            }

        }
    }

}
