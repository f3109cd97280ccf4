/*
 * Adds the test, LED-pattern, default-setting, address-recovery and help handlers of the
 * configuration form for a unit on serialPort1. The unit speaks either a text protocol whose
 * frames end in '^', or Modbus RTU. Most actions branch on cboProtocol: the PRINOVAN index takes
 * the text-protocol path and any other index the Modbus path. The repeat tests and recovery scans
 * run on the UI thread and pump messages with Application.DoEvents, so the Stop and Cancel buttons
 * only set shared flags (stop_test, stop_searching, stop_nuclear), which the loops poll between
 * steps. Test failures are counted in test_error_count and logged through Add2Errors, while frames
 * sent and received go to Add2Status.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.Diagnostics;


namespace CDPM_CFG
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Works only while command index 7 is selected and the box holds more than blanks. The
        /// text is then forced to upper case and stripped of any character not in hexchars. Each
        /// assignment to Text raises TextChanged again when the value changes, so this handler
        /// re-enters until the text is already upper case and holds only listed characters.
        /// </summary>
        private void textBoxParam1_TextChanged(object sender, EventArgs e)
        {
            try
            {
                //Display hex chars in uppper case
                if ((comboCommand.SelectedIndex == 7) && (textBoxParam1.Text.Trim().Length > 0))
                {
                    textBoxParam1.Text = textBoxParam1.Text.ToUpper();
                    //Remove invalid chars
                    for (int z = 0; z < textBoxParam1.Text.Length; z++)
                    {
                        if (!is_in_list(textBoxParam1.Text[z], hexchars))
                        {
                            textBoxParam1.Text = textBoxParam1.Text.Remove(z, 1);
                        }
                    }
                    // Assigning Text moves the caret back to the start, so it is put at the end to
                    // let typing carry on.
                    textBoxParam1.SelectionStart = textBoxParam1.Text.Length;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error changing parameter " + ex.Message);
            }
        }


        

        /// <summary>
        /// Records the selection held when the combo gains focus in the form field
        /// previous_command_selection.
        /// </summary>
        private void comboCommand_Enter(object sender, EventArgs e)
        {
            previous_command_selection = comboCommand.SelectedIndex;
        }



        private void trackBarBrightness_Scroll(object sender, EventArgs e)
        {

        }



        
        /// <summary>
        /// Sets stop_searching, which recover_stopped checks before each attempt of a Recover scan.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            stop_searching = true;
        }




        

        private void Form1_Deactivate(object sender, EventArgs e)
        {

        }

        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        private void testingToolStripMenuItem_Click(object sender, EventArgs e)
        {
           
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            lbTestErrors.Items.Clear();
        }

        /// <summary>
        /// The repeat-test loops test stop_test only at the top of each pass, so the current pass
        /// finishes first. The click is only seen because the loops call Application.DoEvents.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            stop_test = true;
        }


        /// <summary>
        /// Ends a running test the same way as Stop, then hides the test group box.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            stop_test = true;

            gbtest.Visible = false;
        }

        /// <summary>
        /// Appends a line to the test log and drops the oldest lines until at most 500 remain. Once
        /// more than 15 lines exist it scrolls toward the newest: with 20 lines, TopIndex becomes
        /// 10.
        /// </summary>
        public void Add2Errors(string s)
        {
            try
            {
                lbTestErrors.Items.Add(s);

                //Dont' let the listBox get bigger than 500 items
                while (lbTestErrors.Items.Count > 500)
                {
                    lbTestErrors.Items.RemoveAt(0);
                }

                if (lbTestErrors.Items.Count > 15)
                {
                    lbTestErrors.TopIndex = (lbTestErrors.Items.Count - 10);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error adding to Messages " + ex.Message);
            }
        }

        // Run the Tests
        private void run_tests()
        {
            // Exceptions from either test routine are caught here as a last resort; each routine
            // also has its own handler, which sets stop_test.
            try
            {
                //versalent
                if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                {
                    run_versalent_tests();
                }
                else
                {
                    run_modbus_tests();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error running tests " + ex.Message);
            }
        }  // run_tests()


        /// <summary>
        /// Runs cboTestCount passes of seven read checks against the unit at tbAddress. Each failed
        /// check adds one to test_error_count, refreshes tbErrorCount and logs the address in use.
        /// The count must parse as an int, or the catch below ends the run.
        /// </summary>
        private void run_modbus_tests()
        {
            int i = 0;
            int repeat = 0;
            int brt = -1;
            // This array is only read when chkInterleave is checked, and in that case it is first
            // replaced by the split list.
            string[] addr_list = new string[56];
            int addr_list_index = 0;

            try
            {

                if (chkInterleave.Checked)
                {
                    // A comma-separated list such as "01,02,03" gives three addresses, used one
                    // per pass.
                    addr_list = tbInterleave.Text.Split(',');
                }

                //Find out how many times to run the test
                repeat = int.Parse(cboTestCount.GetItemText(cboTestCount.SelectedItem));

                // i is incremented inside the test, so in the body it counts passes from 1, and
                // tbcomplete ends at the number of passes run. With repeat 3 the body sees 1, 2
                // and 3, and the fourth test fails. A Stop press ends the loop before the next
                // pass starts.
                while ((i++ < repeat) && (!stop_test))
                {
                    if (chkInterleave.Checked)
                    {
                        // The list wraps when it runs out: with "01,02,03" and five passes the
                        // addresses go 01, 02, 03, 01, 02.
                        if (addr_list_index < addr_list.Length)
                        {
                            tbAddress.Text = addr_list[addr_list_index++];
                        }
                        else
                        {
                            addr_list_index = 0;
                            tbAddress.Text = addr_list[addr_list_index++];
                        }
                    }

                    //
                    // Scale Factors
                    //
                    if (!populate_parameters_modbus(true))
                    {
                        Add2Errors("Error populating parameters .. unit " + tbAddress.Text);
                        test_error_count++;
                        tbErrorCount.Text = test_error_count.ToString();
                    }

                    //
                    // Factory Parameters
                    //
                    if (!get_factory_params_modbus())
                    {
                        Add2Errors("Error getting factory parameters .. unit " + tbAddress.Text);
                        test_error_count++;
                        tbErrorCount.Text = test_error_count.ToString();
                    }


                    //
                    // Model Number
                    //
                    if (get_model_modbus(true) == "")
                    {
                        // Model and serial reads report failure by returning an empty string. For
                        // a failed model read, the text of labelsuccess is logged as well.
                        Add2Errors("Error getting model .. unit" + tbAddress.Text);
                        Add2Errors(labelsuccess.Text);
                        test_error_count++;
                        tbErrorCount.Text = test_error_count.ToString();
                    }
                
                    //
                    // Serial Number
                    //
                    if (get_serial_modbus(true) == "")
                    {
                        Add2Errors("Error getting serial .. unit" + tbAddress.Text);
                        test_error_count++;
                        tbErrorCount.Text = test_error_count.ToString();
                    }

                    //
                    // Brightness
                    //
                    brt = get_brightness_modbus();
                    // Brightness counts as read only when it lies in 0 to 8. Any result outside
                    // that range, including a negative one, is logged as an error.
                    if ((brt < 0) ||(brt > 8))
                    {
                        Add2Errors("Error getting brightness .. unit" + tbAddress.Text);
                        test_error_count++;
                        tbErrorCount.Text = test_error_count.ToString();
                    }

                    //
                    // Get Diagnostic Register = 11 (bus mesage count)
                    //
                    if (get_diag_register(BUS_MSG_COUNT, 0).IndexOf("FAILED")>=0)
                    {
                        // Both diagnostic checks detect failure by finding "FAILED" in the
                        // returned string. The bus-count read sends data 0, and the return-query
                        // check sends 0x21.
                        Add2Errors("Error getting diagnostic register .. unit" + tbAddress.Text);
                        test_error_count++;
                        tbErrorCount.Text = test_error_count.ToString();
                    }
                    
                    //
                    // Get Diag - Return Query Data
                    //
                    if (get_diag_register((int)diag_cmd.RETURN_QUERY_REG, 0x21).IndexOf("FAILED") >= 0)
                    {
                        Add2Errors("Error query return diagnostic .. unit" + tbAddress.Text);
                        test_error_count++;
                        tbErrorCount.Text = test_error_count.ToString();
                    }

                    tbcomplete.Text = i.ToString();
                    // The loop runs on the UI thread, so queued events such as a Stop click can
                    // only run here, between passes.
                    Application.DoEvents();
                }
               
            }
            catch (Exception ex)
            {
                // The address in use is included in the message. stop_test is left set until
                // btnStart_Click clears it.
                MessageBox.Show("Error running tests .. unit" + tbAddress.Text + " " + ex.Message);
                this.stop_test = true;
            }
        }  // run_modbus_tests()


        /// <summary>
        /// Text-protocol counterpart of run_modbus_tests: four checks per pass, no address
        /// interleaving, and log lines that omit the address. Here a serial read counts as failed
        /// when get_serial_prinovan returns false rather than an empty string.
        /// </summary>
        private void run_versalent_tests()
        {
            int i = 0;
            int repeat = 0;

            try
            {
                //Find out how many times to run the test
                repeat = int.Parse(cboTestCount.GetItemText(cboTestCount.SelectedItem));

                while ((i++ < repeat) && (!stop_test))
                {
                    //
                    // Scale Factors
                    //
                    if (!populate_parameters_versalent(false))
                    {
                        Add2Errors("Error populating parameters");
                        test_error_count++;
                        tbErrorCount.Text = test_error_count.ToString();
                    }

                    //
                    // Factory Parameters
                    //
                    if (!get_factory_params_prinovan())
                    {
                        Add2Errors("Error getting factory parameters");
                        test_error_count++;
                        tbErrorCount.Text = test_error_count.ToString();
                    }


                    //
                    // Model Number
                    //
                    if (get_model_prinovan(true) == "")
                    {
                        Add2Errors("Error getting model");
                        test_error_count++;
                        tbErrorCount.Text = test_error_count.ToString();
                    }

                    //
                    // Serial Number
                    //
                    if (get_serial_prinovan(true) == false)
                    {
                        Add2Errors("Error getting serial");
                        test_error_count++;
                        tbErrorCount.Text = test_error_count.ToString();
                    }

                    tbcomplete.Text = i.ToString();
                    // Each pass ends with delayms(20) before events are pumped and the next pass
                    // starts.
                    delayms(20);
                    Application.DoEvents();
                
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error running tests .. " + ex.Message);
                this.stop_test = true;
            }
        }  //run_versalent_tests()


        /// <summary>
        /// Clears the error count and stop_test, then times run_tests with a Stopwatch. It logs the
        /// elapsed time divided by the passes completed times a fixed per-pass call count: 8 for
        /// the text protocol and 9 otherwise.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            int numberofsvccalls = 0;
            
            try
            {
                test_error_count = 0;
                tbErrorCount.Text = test_error_count.ToString();
                stop_test = false;

                stopWatch.Restart();
                run_tests();
                stopWatch.Stop();

                if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                {
                    numberofsvccalls = 8;
                }
                else
                {
                    numberofsvccalls = 9;
                }

                
                // Integer division is used: 5 Modbus passes give 45 calls, so 900 ms elapsed logs
                // 20 ms. With zero passes the divisor is raised to 1 so the division cannot throw.
                // tbcomplete must hold a number, or Convert.ToInt32 throws into the catch below.
                int total_calls = (Convert.ToInt32(tbcomplete.Text) * numberofsvccalls);
                if (total_calls == 0) { total_calls = 1; }
                lbTestErrors.Items.Add("Average command execution time = " + (stopWatch.ElapsedMilliseconds / total_calls).ToString() + " ms");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error getting execution time " + ex.Message);
            }
        }

      

  

        private void repetitiveTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles the test group and raises it above overlapping controls.
            gbtest.Visible = !gbtest.Visible;
            gbtest.BringToFront();
            
        }

        private void label28_Click(object sender, EventArgs e)
        {

        }

        private void label26_Click(object sender, EventArgs e)
        {

        }

        private void repetitiveTestsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Same toggle as the other repetitive-test menu item, but it also hides the
                // recovery group so the two boxes do not show together.
                gbtest.Visible = !gbtest.Visible;
                gbNuclear.Visible = false;
                gbtest.BringToFront();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error going nuclear " + ex.Message);
            }
        }
    
        /// <summary>
        /// Sends a setup frame, then ten four-character frames, and finally a closing frame, each
        /// prefixed by the unit address byte when addressing is in use. The ten frames go out only
        /// if the setup frame is acknowledged with "A^", and the cycle stops at the first frame
        /// without that reply.
        /// </summary>
        private void test_leds_versalent()
        {
            string outstr = "";
            int i = 0, j = 0;
            byte tadr = 0;
            bool use_addressing = false;
            string txt="";

            tadr = get_address(tbAddress.Text);
            // Addresses from get_address below 248 are sent as a leading raw byte. Values of 248
            // and up make every frame go out with no address byte.
            if (tadr < 248)
            {
                use_addressing = true;
            }

           
            if (use_addressing)
            {
                outstr += ((char)tadr).ToString();
            }

            // '\x005e' is '^', which ends every frame this routine sends.
            outstr += "S_S_25" + '\x005e';
            if (serialPort1.IsOpen == false) serialPort1.Open();
            // Unread input is thrown away before each write, so the following ReadString sees only
            // the reply to this frame.
            serialPort1.ReadExisting();
            serialPort1.Write(outstr);
            
            Add2Status("Sent " + hex2ASCII(outstr,hex_style.SHOW_PRINTABLE));

            if (ReadString(10).IndexOf("A" + '\x005E') >= 0)
            {
                //Cycle 10 text strings to the cdpm
                for (i = 0; i < 10; i++)
                {
                    outstr = "";
                    txt = "";

                    if (use_addressing)
                    {
                        outstr += ((char)tadr).ToString();
                    }

                    for (j = 0; j < 4; j++)
                    {
                        // Frame i carries four copies of the character with code i + 176, so frame
                        // 0 repeats code 176 and frame 9 repeats code 185.
                        txt += ((char)(i + 176)).ToString();
                    }

                    outstr += "M_" + txt + '\x005E';
                    if (serialPort1.IsOpen == false) serialPort1.Open();
                    serialPort1.ReadExisting();
                    serialPort1.Write(outstr);
                    
                    Add2Status("Sent " + hex2ASCII(outstr, hex_style.SHOW_PRINTABLE));

                    if (ReadString(20).IndexOf("A" + '\x005E') >= 0)
                    {
                        // Each acknowledged frame is followed by delayms(900) before the next one
                        // is sent.
                        delayms(900);
                    }
                    else
                    {
                        Add2Status("Error writing led pattern");
                        break;
                    }
                }
            }
            else
            {
                Add2Status("Error .. could not turn on leds"); 
            }
            
            
            // This frame goes out whether or not the earlier frames were acknowledged, and no
            // reply to it is read.
            outstr = "";

            if (use_addressing)
            {
                outstr += ((char)tadr).ToString();
            }

            outstr += "S_O_0" + '\x005e';
                
            if (serialPort1.IsOpen == false) serialPort1.Open();
            serialPort1.ReadExisting();
            serialPort1.Write(outstr);
        }



        /// <summary>
        /// Brackets the ten patterns with show_text_msg_modbus calls, using 0 as the first argument
        /// before and 2 after. Pattern i is four copies of digit i, each followed by a dot: i = 3
        /// gives "3.3.3.3.". delayms(1000) is called after each pattern.
        /// </summary>
        private void test_leds_modbus()
        {
            string outstr="";
            int i = 0, j = 0;

            show_text_msg_modbus(0, "0");
            for (i = 0; i < 10; i++)
                {
                    outstr = "";
                    for (j = 0; j < 4; j++)
                    {
                        outstr += ((char)(i + 48)).ToString();
                        outstr += '.';
                    }
                    set_text_msg_modbus(outstr);
                    delayms(1000);
                }
            show_text_msg_modbus(2, "0");
        }
        
        
        /// <summary>
        /// Writes the bytes 0, 0 to register 4 with function 6 (Modbus Write Single Register)
        /// through F6_cmd and checks the reply. It then sends the same ten digit patterns as
        /// test_leds_modbus. Finally it writes the bytes 32, 0 to register 4 and does not check
        /// that reply.
        /// </summary>
        private void test_leds_modbusOLD()
        {
            string outstr="",resp;
            int i = 0, j = 0;
            byte reg=4;
            string data="";
            byte addr = 0; 
            byte func = 6;
            
            data+= (char)0;
            data+= (char)0;
            addr = get_address(tbAddress.Text);
            resp = F6_cmd(addr, reg, data, 0);
            
            // A reply of three or more characters is checked in order: check characters first;
            // then an echo of address and function means success; and the function with its 0x80
            // bit set is a Modbus exception reply, passed to show_modbus_error.
            if (resp.Length > 2)
            {
                if (validate_check_chars(resp))
                {
                    if ((resp[0] == addr) && (resp[1] == func))
                    {
                        Add2Status("Success");
                    }
                    else if (resp[1] == (func | 0x80))
                    {
                        Add2Status("FAILED ... MODBUS error");
                        show_modbus_error(resp);
                    }
                    else
                    {
                        Add2Status("FAILED .. Modbus unknown reason");
                    }
                }
                else
                {
                    Add2Status("FAILED to valicate CRC/LRC");
                }
            }
            else
            {
                Add2Status("FAILED .. Modbus unknown reason");
            }
            
            for (i = 0; i < 10; i++)
                {
                    outstr = "";
                    for (j = 0; j < 4; j++)
                    {
                        outstr += ((char)(i + 48)).ToString();
                        outstr += '.';
                    }
                    set_text_msg_modbus(outstr);
                    delayms(900);
                }

            data = "";
            data += (char)32;
            data += (char)0;
            resp = F6_cmd(addr, reg, data, 0);
        }


        private void textMsgTestsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Picks the LED-pattern routine for the selected protocol.
            if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
            {
                test_leds_versalent();
            }
            else
            {
                test_leds_modbus();
            }
        }





        private void button4_Click(object sender, EventArgs e)
        {

        }

        private void button6_Click(object sender, EventArgs e)
        {

        }



        private void tbAdr1_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Lets through only the digits 0-9, the letters A-F in either case and backspace. Setting
        /// Handled for any other key stops that character from reaching the box.
        /// </summary>
        private void tbAdr1_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if ((e.KeyChar < '0') || (e.KeyChar > '9'))
                {
                    if ((e.KeyChar < 'A') || (e.KeyChar > 'F'))
                    {
                        if ((e.KeyChar < 'a') || (e.KeyChar > 'f'))
                        {
                            if (e.KeyChar != '\b')
                            {
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Keypress error " + ex.Message);
            }
        }

        private void tbAdr2_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Same hex-digit and backspace filter as tbAdr1_KeyPress.
        /// </summary>
        private void tbAdr2_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if ((e.KeyChar < '0') || (e.KeyChar > '9'))
                {
                    if ((e.KeyChar < 'A') || (e.KeyChar > 'F'))
                    {
                        if ((e.KeyChar < 'a') || (e.KeyChar > 'f'))
                        {
                            if (e.KeyChar != '\b')
                            {
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Keypress error " + ex.Message);
            }
        }

        private void tbAdr3_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Same hex-digit and backspace filter as tbAdr1_KeyPress.
        /// </summary>
        private void tbAdr3_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if ((e.KeyChar < '0') || (e.KeyChar > '9'))
                {
                    if ((e.KeyChar < 'A') || (e.KeyChar > 'F'))
                    {
                        if ((e.KeyChar < 'a') || (e.KeyChar > 'f'))
                        {
                            if (e.KeyChar != '\b')
                            {
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Keypress error " + ex.Message);
            }
        }

        private void tbAdr4_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Same hex-digit and backspace filter as tbAdr1_KeyPress.
        /// </summary>
        private void tbAdr4_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if ((e.KeyChar < '0') || (e.KeyChar > '9'))
                {
                    if ((e.KeyChar < 'A') || (e.KeyChar > 'F'))
                    {
                        if ((e.KeyChar < 'a') || (e.KeyChar > 'f'))
                        {
                            if (e.KeyChar != '\b')
                            {
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Keypress error " + ex.Message);
            }
        }

       

        
        /// <summary>
        /// Keeps the form at least 940 wide and stretches listStatus across the space to the right
        /// of groupBoxCommand. For example, a form 1200 wide with the group box at Left 10 and
        /// Width 400 gives listStatus 1200 - 400 - 10 - 45 = 745. It also draws a 4-pixel black
        /// border around gbSerial through DrawBorder.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {
           
            try
            {
                // Don't let the form get too small.
                if (this.Width < 940)
                {
                    this.Width = 940;
                }
                
                //Make listStatus width of the window minus the width of the group box
                listStatus.Width = this.Width - groupBoxCommand.Width - groupBoxCommand.Left - 45;
             

                //Draw an outline around the serial box
                Graphics g = this.CreateGraphics();
                
                // The Pen and the Graphics from CreateGraphics hold system drawing resources, so
                // both are disposed once the border is drawn.
                Pen p = new Pen(Color.Black, 4);

                DrawBorder(gbSerial, g, p);
                p.Dispose();
                g.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Resize error " + ex.Message);
            }
        
        }

        /// <summary>
        /// Builds a Modbus RTU Write Multiple Registers (0x10) frame that puts the float 1.9457
        /// into registers 5 and 6 of the unit at tbAddress. The frame is: address, function, start
        /// register 0x0005 and count 0x0002 as high-low byte pairs, byte count 4, the float's four
        /// bytes in BitConverter order, then the CRC.
        /// </summary>
        private void button3_Click_1(object sender, EventArgs e)
        {
            string outstr = "";
            string resp = "";
            ushort crc = 0;
            int i = 0;
            byte func_code = 0x10;
            byte startreg = 5;
            byte num_regs = 2;
            // Each Modbus register is two bytes, so the float's 2 registers give a byte count of 4.
            byte numbytes = (byte)(num_regs << 1);
            float bri = 1.9457f;
            byte[] b;

            try
            {

                b = BitConverter.GetBytes(bri);
                outstr += (char)get_address(tbAddress.Text);
                outstr += (char)func_code;
                outstr += (char)0;
                outstr += (char)startreg;
                outstr += (char)0;
                outstr += (char)num_regs;
                outstr += (char)numbytes;
                for (i = 0; i < 4; i++)
                {
                    outstr += (char)b[i];
                }

                crc = getCRC16(outstr);
                // The CRC-16 goes out low byte first, as Modbus RTU frames require.
                outstr += (char)(crc & 0xff);
                outstr += (char)(crc >> 8);

                if (serialPort1.IsOpen == false) serialPort1.Open();
                serialPort1.ReadExisting();
                serialPort1.Write(outstr);
                Add2Status("------ Set CDPM Scale ------");
                Add2Status("Sent " + hex2ASCII(outstr, hex_style.SHOW_ALL_HEX));
                resp = ReadString(12);
                // Replies longer than two characters are checked for their check characters first.
                // An echo of the address and 0x10 then means success, while 0x90 (0x10 with the
                // 0x80 bit) is a Modbus exception reply. The outcome goes to labelsuccess and the
                // status list.
                if (resp.Length > 2)
                {
                    Add2Status("Received " + hex2ASCII(resp, hex_style.SHOW_ALL_HEX));
                    if (validate_check_chars(resp))
                    {
                        if ((resp[0] == outstr[0]) && (resp[1] == func_code))
                        {
                            labelsuccess.Text = "Success";
                            labelp3.Text = trackBarBrightness.Value.ToString();
                        }
                        else if (resp[1] == (func_code | 0x80))
                        {
                            labelsuccess.Text = "FAILED ... MODBUS error";
                            show_modbus_error(resp);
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
                labelsuccess.Visible = true;
                Add2Status(labelsuccess.Text); 

            }
            catch (Exception ex)
            {
                Add2Status("Set brightess failed " + ex.Message);
            }
        }

        /// <summary>
        /// Reads two input registers (function 4) starting at register 5. The four data bytes after
        /// the address, function and byte-count characters are decoded as a float in BitConverter
        /// order. The float is truncated to an int, and 0 to 7 counts as success: a returned 3.7
        /// becomes 3 and passes, while 8.2 becomes 8 and fails.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            string outstr = "";
            int brightness=0;
            string resp = "";
            ushort crc = 0;
            float get_bri = 5.53f;
            byte[] b = new byte[4];

            try
            {

                outstr += (char)get_address(tbAddress.Text);
                outstr += (char)4;
                outstr += (char)0;
                outstr += (char)5;
                outstr += (char)0;
                outstr += (char)2;
                crc = getCRC16(outstr);
                outstr += (char)(crc & 0xff);
                outstr += (char)(crc >> 8);
                if (serialPort1.IsOpen == false) serialPort1.Open();
                serialPort1.ReadExisting();
                serialPort1.Write(outstr);
                Add2Status("------ Get CDPMB Scale ------");
                Add2Status("Sent " + hex2ASCII(outstr, hex_style.SHOW_ALL_HEX));
                resp = ReadString(50);
                if (resp.Length > 0)
                {
                    Add2Status("Received " + hex2ASCII(resp, hex_style.SHOW_ALL_HEX));
                    if (validate_check_chars(resp))
                    {
                        // A reply with a function other than 4, including an exception reply, sets
                        // no new labelsuccess text, so the previous result is shown and logged
                        // again.
                        if (resp[1] == 4)
                        {
                            if (resp.Length > 4)
                            {
                                b[0] = (byte)resp[3];
                                b[1] = (byte)resp[4];
                                b[2] = (byte)resp[5];
                                b[3] = (byte)resp[6];
                                get_bri = BitConverter.ToSingle(b, 0);
                                Add2Status("Returned float is " + get_bri.ToString());
                                brightness = (int)get_bri;
                                if ((brightness >= 0) && (brightness < 8))
                                {
                                    labelsuccess.Text = "Success";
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

            }
            catch (Exception ex)
            {
                Add2Status("Error getting brightness " + ex.Message);
            }
        
        }


       

        private void comboBoxHWrange_SelectionChangeCommitted(object sender, EventArgs e)
        {

        }

        private void setDefaultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Requires CDPM_connected. The PRINOVAN index runs the text-protocol defaults, and any
            // index at or above MODBUSRTU runs the Modbus defaults. Any other index does nothing.
            if (CDPM_connected)
            {
                if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
                {

                    set_defaults_versalent();
                }

                if (cboProtocol.SelectedIndex >= (int)protocol.MODBUSRTU)
                {

                    set_defaults_modbus();
                }
            }
            else
            {
                MessageBox.Show("Error .. not connected");
            }
        }


        //
        // Write the default values for Modbus CDPM
        //
        private void set_defaults_modbus()
        {
            // The address is handled first: a unit not already at 1 is moved there and saved
            // through button1_Click_2. Annunciator 1 and brightness 3 follow. Baud index 4 with
            // parity index 1 is written and saved only when the combos do not already show those
            // indexes.
            try
            {
                EventArgs e = new EventArgs();

                // Reset address to 1
                if (get_address(tbAddress.Text) != 1)
                {
                    change_unit_address_modbus(1);

                    //Save to flash
                    this.button1_Click_2(this, e);    // Save to Flash
                }

                set_annunciator_modbus(1); // Set loop power  1 = continuous


                set_brightness_modbus(3);   // Set Brightness

                // Set baud rate and parity to Modbus defaults
                if ((this.comboBaud.SelectedIndex != 4) || (this.cboParity.SelectedIndex != 1))
                {
                    set_baud_modbus(4, 1);

                    //Save to flash
                    this.button1_Click_2(this, e);    // Save to Flash
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error set_defaults_modbus " + ex.Message);
            }
        }  // set_defaults_modbus()


        //
        // Write the default values for Versalent CDPM
        //
        private void set_defaults_versalent()
        {
            // Sets brightness 3, annunciator 1 and baud index 4 with parity index 0, then saves
            // through button1_Click_2. It then picks the new address from the sixth character of
            // labelModelConnected ("2" gives 255, anything else gives 1) and saves again. If that
            // text is shorter than six characters, Substring throws after the first save and the
            // catch shows the message.
            try
            {
                EventArgs e = new EventArgs();

                set_brightness_prinovan(3);   // Set Brightness
                set_annunciator_prinovan(1); // Set loop power  1 = continuous
                set_baud_prinovan(4, 0);

                //Save to flash
                this.button1_Click_2(this, e);    // Save to Flash

                // Reset address
                if (labelModelConnected.Text.Substring(5, 1) == "2")
                {
                    change_unit_address_prinovan(255);
                }
                else
                {
                    change_unit_address_prinovan(1);
                }
                //Save to flash
                this.button1_Click_2(this, e);    // Save to Flash
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error set_defaults_versalent " + ex.Message);
            }
        }  // set_defaults_versalent()




        private void btnListen_Click(object sender, EventArgs e)
        {
            // Calls get_diag_register with sub-function 4 and data 0; the result string is not
            // checked.
            get_diag_register(4, 0);
        }

        private void btnUnListen_Click(object sender, EventArgs e)
        {
            // Sends diagnostic sub-function 1 with data 0, then selects command index 9 and runs
            // it through runit.
            get_diag_register(1, 0);
            comboCommand.SelectedIndex = 9;
            runit();
        }

        private void btnClearCounters_Click(object sender, EventArgs e)
        {
            // Sends diagnostic sub-function 10 with data 0, then runs command index 9 the same way
            // as the unlisten button.
            get_diag_register(10, 0);
            comboCommand.SelectedIndex = 9;
            runit();

        }

        private void multipleCDPMsConnectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Builds a file Uri from the application folder, which webBrowser1 then loads. A
                // path that does not form a valid Uri throws and is reported by the catch.
                System.Uri q = new Uri(Application.StartupPath + "\\CDPMMultiple.htm");
                webBrowser1.Url = q;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error show help " + ex.Message);
            }
        }

        private void disableBroadcastToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only flips the menu item's check mark; nothing else in this handler acts on it.
            disableBroadcastToolStripMenuItem.Checked = !disableBroadcastToolStripMenuItem.Checked;
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            try
            {
                // startup is cleared before the config file is read, and command index 0 is
                // selected last.
                this.startup = false;

                read_config_file();

                comboCommand.SelectedIndex = 0;
               
            }
            catch (Exception ex)
            {
                MessageBox.Show("Startup error " + ex.Message);
            }
        }

        private void button6_Click_1(object sender, EventArgs e)
        {
            // Cancel
            stop_nuclear = true;
            gbNuclear.Visible = false;
            lblRecoverSuccess.Visible = false;
        }

        // True once Cancel or Stop has been pressed during a Recover scan, which then ends with
        // "Stopped" before any further frame goes out.
        private bool recover_stopped()
        {
            // stop_nuclear is set by Cancel and stop_searching by button2_Click. btnRecover_Click
            // clears both before each scan.
            if (!stop_nuclear && !stop_searching)
                return false;
            lblRecoverSuccess.Text = "Stopped";
            lblRecoverSuccess.Visible = true;
            Add2Status(lblRecoverSuccess.Text);
            return true;
        }

        /// <summary>
        /// Tries every port, baud and parity in combo order. At each setting it sends '^' and then
        /// the reset string. If the reply contains "Manual", it waits and sends the address frame
        /// "a_" + 0xFF + '^'. The first unit that answers "Manual" ends the scan whether or not the
        /// address change is acknowledged. If no setting gets that answer, it returns false without
        /// a status message.
        /// </summary>
        private bool recover_versalent()
        {
            bool success=false;
            string outstr = "";
            int i = 0, j = 0, k = 0;
            int baud = 0;
            
            try
            {
                lblRecoverSuccess.Visible = false;
                pbRecover.Value = 0;
                // One progress step is taken per port, baud and parity combination. For example, 3
                // ports, 5 bauds and 3 parities give 45 steps, so after 9 steps the label reads 9
                // * 100 / 45 = 20 %.
                pbRecover.Maximum = comboBaud.Items.Count * comboPort.Items.Count * cboParity.Items.Count;

                for (i = 0; i < comboPort.Items.Count; i++)
                {
                    Add2Status("Checking " + comboPort.Items[i].ToString() + " ..");
                    delayms(10);

                    // Any error while closing the previous port is ignored, so one bad port does
                    // not end the scan before the next name is set.
                    try { if (serialPort1.IsOpen) serialPort1.Close(); }
                    catch { }

                    serialPort1.PortName = comboPort.Items[i].ToString();
                    for (j = 0; j < comboBaud.Items.Count; j++)
                    {
                        baud = Convert.ToInt32(comboBaud.Items[j]);
                        for (k = 0; k < cboParity.Items.Count; k++)
                        {
                            delayms(10);
                            if (recover_stopped()) return false;

                            if (this.pbRecover.Value < this.pbRecover.Maximum)
                            { 
                                this.pbRecover.Value++;
                            }
                            lblRecoverPercent.Text = ((pbRecover.Value * 100) / pbRecover.Maximum).ToString() + " %";

                            if (serialPort1.IsOpen) serialPort1.Close();
                            serialPort1.BaudRate = baud;

                            // character_time is 11000 / baud, the milliseconds for 11 bits: 1200
                            // baud gives 9, and 9600 gives 1, which is raised to the floor of 2
                            // like every faster rate.
                            character_time = (11000 / serialPort1.BaudRate);
                            if (character_time < 2)
                            {
                                character_time = 2;
                            }

                            serialPort1.Parity = lookup_parity(k);
                            serialPort1.Open();

                            // clear the buffers then send '^'
                            serialPort1.ReadExisting();
                            serialPort1.Write("^");
                            // The reply to '^' is read only to clear it from the port; its content
                            // is not checked.
                            this.ReadString(4);
                         

                            // This checks for a soft reset, reply could be '^ Manual' or 0^ Manual
                            // Send off a reset
                            outstr = "????????????";
                            serialPort1.Write(outstr);
                            if (this.ReadString(150).IndexOf("Manual") >= 0)
                            {
                                // delay for the startup
                                delayms(3500);
                                // The stop flags are tested again after the long wait, so a Cancel
                                // during it stops the scan before the address frame is sent.
                                if (recover_stopped()) return false;

                                // Change the address
                                outstr = "a_";
                                outstr += (char)0xff;
                                outstr += '\x005E';
                                serialPort1.ReadExisting();
                                serialPort1.Write(outstr);
                                delayms(25);
                                if (this.ReadString(10).IndexOf("A" + '\x005E') >= 0)
                                {
                                    lblRecoverSuccess.Text = "Success -- unit now uses NO addressing";
                                    lblRecoverSuccess.Visible = true;
                                    success = true;
                                    // Only on success are the combos set to the port, baud and
                                    // parity that worked, so the form then matches the unit.
                                    cboParity.SelectedIndex = k;
                                    comboPort.SelectedIndex = i;
                                    comboBaud.SelectedIndex = j;
                                }
                                else
                                {
                                    lblRecoverSuccess.Text = "FAILED .. could not change address";
                                    lblRecoverSuccess.Visible = true;
                                }
                                Add2Status(lblRecoverSuccess.Text);
                                return success;
                            }
                            else
                            {
                                lblRecoverPercent.Text = ((pbRecover.Value * 100) / pbRecover.Maximum).ToString() + " %";
                            }
                        }
                    }
                }
                return success;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error trying to change address " + ex.Message);
                return success;
            }
        }    // recover_versalent()

        /// <summary>
        /// Modbus counterpart of recover_versalent over the same port, baud and parity grid. At
        /// each setting it calls connect_modbus_protocol(255), and on the first reply it moves that
        /// unit to address 1. Unlike the text-protocol scan, it reports "no unit found" when every
        /// setting fails.
        /// </summary>
        private bool recover_modbus()
        {
            bool success = false;
            int i = 0, j = 0, k = 0;
            Modbus result = new Modbus();

            try
            {
                lblRecoverSuccess.Visible = false;
                pbRecover.Value = 0;
                pbRecover.Maximum = comboBaud.Items.Count * comboPort.Items.Count * cboParity.Items.Count;

                for (i = 0; i < comboPort.Items.Count; i++)
                {
                    Add2Status("Checking " + comboPort.Items[i].ToString() + " ..");
                    delayms(10);

                    try { if (serialPort1.IsOpen) serialPort1.Close(); }
                    catch { }

                    serialPort1.PortName = comboPort.Items[i].ToString();
                    for (j = 0; j < comboBaud.Items.Count; j++)
                    {
                        for (k = 0; k < cboParity.Items.Count; k++)
                        {
                            delayms(10);
                            if (recover_stopped()) return false;

                            if (this.pbRecover.Value < this.pbRecover.Maximum)
                            {
                                this.pbRecover.Value++;
                            }

                            if (serialPort1.IsOpen) serialPort1.Close();
                            serialPort1.BaudRate = Convert.ToInt32(comboBaud.Items[j]);
                            character_time = (11000 / serialPort1.BaudRate);
                            if (character_time < 2)
                            {
                                character_time = 2;
                            }
                            serialPort1.Parity = lookup_parity(k);
                            serialPort1.Open();

                            // Any unit answers at the broadcast address 0xFF with its own address
                            // in byte 0 of the reply.
                            result = connect_modbus_protocol(255);
                            if (result.connection_result)
                            {
                                // radHex is checked before the reply's address byte is written as
                                // two hex digits, so byte 0x1A becomes "1A".
                                radHex.Checked = true;
                                tbAddress.Text = ((byte)result.response_string[0]).ToString("X2");
                                // labelsuccess is cleared so the StartsWith test below reflects
                                // only the result of change_unit_address_modbus.
                                labelsuccess.Text = "";
                                change_unit_address_modbus(1);
                                if (labelsuccess.Text.StartsWith("Success"))
                                {
                                    lblRecoverSuccess.Text = "Success -- unit now at address 01";
                                    success = true;
                                    cboParity.SelectedIndex = k;
                                    comboPort.SelectedIndex = i;
                                    comboBaud.SelectedIndex = j;
                                }
                                else
                                {
                                    lblRecoverSuccess.Text = "FAILED .. could not change address";
                                }
                                lblRecoverSuccess.Visible = true;
                                Add2Status(lblRecoverSuccess.Text);
                                return success;
                            }
                            lblRecoverPercent.Text = ((pbRecover.Value * 100) / pbRecover.Maximum).ToString() + " %";
                        }
                    }
                }
                // Reached only when no setting produced a reply.
                lblRecoverSuccess.Text = "FAILED .. no unit found";
                lblRecoverSuccess.Visible = true;
                Add2Status(lblRecoverSuccess.Text);
                return success;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error trying to change address " + ex.Message);
                return success;
            }
        }  //recover_modbus()


        private void btnRecover_Click(object sender, EventArgs e)
        {
            // Both stop flags are cleared first; a flag left set by an earlier Cancel or Stop
            // would otherwise end the new scan at its first step.
            stop_nuclear = false;
            stop_searching = false;
            if (cboProtocol.SelectedIndex == (int)protocol.PRINOVAN)
            {
                recover_versalent();
            }
            else
            {
                recover_modbus();
            }
        }

        private void recoverAddressToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles the recovery box and hides any result from an earlier scan.
            gbNuclear.Visible = !gbNuclear.Visible;
            lblRecoverSuccess.Visible = false;

        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The config file is saved on every close, before the form goes away.
            this.save_config_file();
        }

        private void button4_Click_1(object sender, EventArgs e)
        {
            // Runs the register-4 LED test through test_leds_modbusOLD, whatever protocol is
            // selected.
            test_leds_modbusOLD();
        }

        private void cDPMHardwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                System.Uri q = new Uri(Application.StartupPath + "\\CDPMHardware.htm");
                webBrowser1.Url = q;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error show help " + ex.Message);
            }
        }

        /// <summary>
        /// When disposing is true, the designer's components container is disposed before the base
        /// class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    }
