/*
 * Checks Modbus replies and runs the Modbus connect attempt. connect_modbus_protocol sends a
 * function 4 read of 6 registers at FIRMWARE_VERS_ADR through F4_cmd. It then checks in turn that
 * the reply is longer than 4 characters, that its check value matches, that it is longer than 12,
 * and that it contains "CDPMB". Each failure is logged and leaves the returned Modbus as it was
 * created. validate_check_chars applies the CRC16 check for RTU and the LRC check otherwise, on
 * the binary reply F4_cmd returns in both modes.
 */
namespace CDPM_CFG
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /*       *************************** MODBUS ROUTINES *************************************
         */

        /// <summary>
        /// Check trailing Lrc byte
        /// </summary>
        private bool check_modbus_lrc(string recstr)
        {
            bool result = false;
            // The LRC is computed over every character but the last and compared with the last. An
            // empty reply makes Substring throw, which validate_check_chars turns into false.
            byte lrc_chk = getLRC(recstr.Substring(0, recstr.Length - 1));
            if (lrc_chk == (byte)recstr[recstr.Length - 1])
                result = true;
            return result;
        }

        /// <summary>
        /// Test to see if checkbyte agrees with computed
        /// </summary>
        private bool validate_check_chars(string recstr)
        {
            bool status = false;
            try
            {
                // Only the RTU selection takes the CRC path; every other selection, ASCII
                // included, is checked by LRC.
                if (cboProtocol.SelectedIndex == (int)protocol.MODBUSRTU)  //RTU
                    status = check_modbus_crc(recstr);
                else
                    status = check_modbus_lrc(recstr);
                return status;
            }
            catch
            {
                return status;
            }
        }

        /// <summary>
        /// Connect using MODBUS RTU or ASCII protocol
        /// </summary>
        private Modbus connect_modbus_protocol(byte baddress)
        {
            string recstr = "";
            Modbus result = new Modbus();

            try
            {
                Add2Status(" ------ Get CDPMB Version ------");
                set_connected(false);



                if (!serialPort1.IsOpen)
                    serialPort1.Open();
                serialPort1.ReadExisting();   //clear out read buffers
                // Six registers are 12 data bytes, so an RTU reply is expected to be 17 bytes.
                recstr = F4_cmd(baddress, FIRMWARE_VERS_ADR, 6, false);

                if (recstr.Length > 4)
                {
                    if (validate_check_chars(recstr))
                    {
                        if (recstr.Length > 12)
                        {
                            if (recstr.IndexOf("CDPMB") >= 0)
                            {
                                set_connected(true);
                                Add2Status("CONNECTED!!");
                                // The version is the five characters after the first space; if the
                                // reply held "CDPMB 1.234", the label would read "1.234".
                                labelVersion.Text = recstr.Substring(recstr.IndexOf(" ") + 1, 5);
                                result.connection_result = true;
                                result.response_string = recstr;
                            }
                            else
                            {
                                Add2Status("Response unrecognized");
                            }
                        }
                        else
                        {
                            Add2Status("Response too short");
                        }
                    }
                    else
                    {
                        Add2Status("Crc/Lrc did not match");
                    }
                }
                else
                {
                    Add2Status("No response received");
                }
                return result;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error connecting to CDPM Manually " + ex.Message);
                return result;
            }
        }
    }

}
