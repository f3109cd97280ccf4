/*
 * Covers form behaviour that needs no meter command, or only a file: enabling the group boxes once
 * a protocol is picked, the administrator passcode, range presets, the scale calculation, the hex
 * and decimal address display, the Save Scale As listing, menu toggles, help pages and the CRC
 * routine. Most tests run inside App.Run and read controls by name. The save test checks its
 * written file only after App.Run returns, and uses the local Crc as the reference for the
 * listing's check bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CDPM_CFG.Tests
{
    public class FormTests
    {
        [Fact]
        public void StartsWithPortListedAndBoxesWaitingForProtocol()
        {
            App.Run(app =>
            {
                // Exactly one serial port, /dev/ttyUSB0, is expected in the list, and the three
                // group boxes stay disabled until a protocol is chosen.
                Assert.Equal(new object[] { "/dev/ttyUSB0" }, app.Get<ComboBox>("comboPort").Items.Cast<object>());
                Assert.False(app.Get<GroupBox>("groupBoxCommand").Enabled);
                Assert.False(app.Get<GroupBox>("groupBoxConfig").Enabled);
                Assert.False(app.Get<GroupBox>("gbSerial").Enabled);
                app.Select("cboProtocol", App.TEXT);
                Assert.True(app.Get<GroupBox>("groupBoxCommand").Enabled);
                Assert.True(app.Get<GroupBox>("groupBoxConfig").Enabled);
                Assert.True(app.Get<GroupBox>("gbSerial").Enabled);
                Assert.Empty(app.Dialogs);
            });
        }

        [Fact]
        public void AdministratorPasscodeListsAdminCommandsAndAWrongOneFallsBack()
        {
            App.Run(app =>
            {
                app.Select("cboProtocol", App.TEXT);
                Assert.Equal(12, app.Get<ComboBox>("comboCommand").Items.Count);
                ToolStripMenuItem[] adminMenus = { app.Get<ToolStripMenuItem>("testingToolStripMenuItem"), app.Get<ToolStripMenuItem>("setDefaultsToolStripMenuItem") };
                app.Menu("administratorToolStripMenuItem");
                app.Click("buttonAccessCancel");
                Assert.All(adminMenus, m => Assert.False(m.Available));
                app.Login();
                Assert.Equal("Access: Administrator", app.Get<ToolStripMenuItem>("accessNormalToolStripMenuItem").Text);
                Assert.Equal(22, app.Get<ComboBox>("comboCommand").Items.Count);
                Assert.False(app.Get<GroupBox>("groupBoxAccess").Visible);
                Assert.All(adminMenus, m => Assert.True(m.Available));
                app.Login("1234");
                Assert.Equal("Access: Normal", app.Get<ToolStripMenuItem>("accessNormalToolStripMenuItem").Text);
                Assert.Equal(12, app.Get<ComboBox>("comboCommand").Items.Count);
                Assert.All(adminMenus, m => Assert.False(m.Available));
            });
        }

        [Fact]
        public void ToolsBringsTheCommandBoxToTheFront()
        {
            App.Run(app =>
            {
                GroupBox box = app.Get<GroupBox>("groupBoxCommand");
                box.Visible = false;
                app.Menu("toolsToolStripMenuItem");
                Assert.True(box.Visible);
                Assert.Equal(0, app.Form.Controls.GetChildIndex(box));
            });
        }

        [Fact]
        public void HardwareRangeSetsUnitsAndDefaultLimits()
        {
            App.Run(app =>
            {
                app.Select("cboProtocol", App.TEXT);
                app.Select("comboBoxHWrange", 3);
                Assert.Equal("mv", app.Text("lblLowestAppliedUnits"));
                Assert.Equal(new[] { "-100", "100", "-100", "100" }, new[] { app.Text("textBoxLowApplied"), app.Text("textBoxHighApplied"), app.Text("textBoxDisplayLow"), app.Text("textBoxDisplayHigh") });
                app.Select("comboBoxHWrange", 20);
                Assert.Equal("mA", app.Text("lblHighestAppliedUnits"));
                Assert.Equal("4", app.Text("textBoxLowApplied"));
                Assert.True(app.Get<TextBox>("textBoxLowApplied").ReadOnly);
                Assert.True(app.Get<TextBox>("textBoxHighApplied").ReadOnly);
                app.Select("comboBoxHWrange", 6);
                Assert.Equal("volts", app.Text("lblLowestAppliedUnits"));
                Assert.False(app.Get<TextBox>("textBoxLowApplied").ReadOnly);
            });
        }

        [Fact]
        public void CalculateTurnsEntriesIntoFactorsAndRefusesEqualAppliedValues()
        {
            App.Run(app =>
            {
                app.Select("cboProtocol", App.TEXT);
                app.Select("comboBoxHWrange", 13);
                app.SetText("textBoxLowApplied", "0");
                app.SetText("textBoxHighApplied", "10");
                app.SetText("textBoxDisplayLow", "0");
                app.SetText("textBoxDisplayHigh", "1000");
                // Applied 0..10 mapped to display 0..1000 must give scale 0.5000000, prescale
                // -2000.000 and postscale 0.0000000: seven decimals for scale and postscale, three
                // for prescale.
                app.Click("buttonCalculate");
                Assert.Equal(new[] { "0.5000000", "-2000.000", "0.0000000" }, new[] { app.Text("textBoxScale"), app.Text("textBoxPrescale"), app.Text("textBoxPostscale") });
                Assert.Empty(app.Dialogs);

                // Equal applied values of 0 and 0 leave no span, so exactly one dialog must
                // appear, and the blanked scale box must stay empty.
                app.SetText("textBoxHighApplied", "0");
                app.SetText("textBoxScale", "");
                app.Click("buttonCalculate");
                App.Pump(500);
                Assert.Contains("METER MEASURES NOTHING", Assert.Single(app.Dialogs));
                Assert.Equal("", app.Text("textBoxScale"));
            });
        }

        [Fact]
        public void HexAndDecimalButtonsConvertTheAddress()
        {
            App.Run(app =>
            {
                // 1F typed in hex must show as 31 once Decimal is chosen, and as 1F again once Hex
                // is chosen.
                app.Select("cboProtocol", App.RTU);
                app.SetText("tbAddress", "1F");
                app.Get<RadioButton>("radDecimal").Checked = true;
                Assert.Equal("31", app.Text("tbAddress"));
                app.Get<RadioButton>("radHex").Checked = true;
                Assert.Equal("1F", app.Text("tbAddress"));
            });
        }

        [Fact]
        public void SaveScaleAsWritesTheThreeCommandsWithTheirChecksAndCancelWritesNothing()
        {
            // A fresh temporary name keeps runs from clashing; the file is read and deleted after
            // App.Run returns.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            App.Run(app =>
            {
                app.Select("cboProtocol", App.RTU);
                app.SetText("tbAddress", "05");
                app.SetText("textBoxScale", "0.5000000");
                app.SetText("textBoxPrescale", "-2000.000");
                app.SetText("textBoxPostscale", "0.0000000");
                app.Get<SaveFileDialog>("saveFileDialog1").FileName = file;
                // With Accept on, the save dialog counts as confirmed and the listing is written.
                // The second save, with a changed scale and Accept off, must add nothing, so only
                // the 0.5 listing and its two frames are found below.
                app.Accept = true;
                app.Menu("saveScaleAsToolStripMenuItem");
                app.Accept = false;
                app.SetText("textBoxScale", "0.2500000");
                app.Menu("saveScaleAsToolStripMenuItem");
            });
            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            // The text-command line must carry the three factors as typed, and the address line
            // must show 0x05 for tbAddress 05.
            Assert.Contains("\t\tC_0.5000000_-2000.000_0.0000000_VOL", lines);
            Assert.Contains(lines, l => l.StartsWith("\t 1 byte \t = 0x05"));
            // the RTU listing's nonvolatile CRC, low byte first
            int[] crc = lines.Where(l => l.Contains("(CRC ")).Select(l => Convert.ToInt32(l.Substring(15, 2), 16)).ToArray();
            // The reference frame is a Modbus write-multiple-registers request: address 5,
            // function 0x10, start register 0x24, seven registers, 14 data bytes, with the last
            // register 1 for nonvolatile. Its CRC must equal the two listed bytes.
            Assert.Equal(Crc(new byte[] { 5, 0x10, 0, 0x24, 0, 7, 14, 0, 0, 0, 0x3F, 0, 0, 0xFA, 0xC4, 0, 0, 0, 0, 0, 1 }), crc[0] | (crc[1] << 8));
            // the ASCII lines carry the frame, nonvolatile then volatile, each with its LRC
            string[] frames = lines.Where(l => l.StartsWith(":")).ToArray();
            Assert.Equal(2, frames.Length);
            foreach (string frame in frames)
            {
                // Each frame drops its leading colon and parses the rest as hex pairs. 22 bytes
                // means 7 header bytes, 14 data bytes and one LRC, and because the LRC is the
                // two's complement of the byte sum, all 22 must add to zero modulo 256.
                byte[] b = Enumerable.Range(0, (frame.Length - 1) / 2).Select(i => Convert.ToByte(frame.Substring(1 + 2 * i, 2), 16)).ToArray();
                Assert.Equal(new byte[] { 5, 0x10, 0, 0x24, 0, 7, 14 }, b.Take(7));
                Assert.Equal(22, b.Length);
                Assert.Equal(0, b.Sum(x => x) & 0xFF);
            }
            // Characters 39 to 42 hold bytes 19 and 20, the last register, which must read 1 in
            // the first frame and 0 in the second.
            Assert.Equal(new byte[] { 1, 0 }, new[] { frames[0].Substring(39, 4), frames[1].Substring(39, 4) }.Select(h => Convert.ToByte(h, 16)));
        }

        /// <summary>
        /// Computes CRC-16/Modbus bit by bit: start at 0xFFFF, XOR each byte into the low end, then
        /// shift right eight times, XORing in 0xA001 whenever the bit shifted out was 1. On the
        /// wire the low byte comes first, so the listing's two bytes are combined as low | high
        /// &lt;&lt; 8.
        /// </summary>
        static int Crc(System.Collections.Generic.IEnumerable<byte> data)
        {
            int crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = ((crc & 1) != 0) ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }

        [Fact]
        public void MenusToggleAndHelpPagesAreShipped()
        {
            App.Run(app =>
            {
                // Logging must toggle the status caption on and off, and Disable Broadcast must
                // end up checked.
                app.Menu("loggingToolStripMenuItem");
                Assert.Equal("Messages (logging ON)", app.Text("labelStatus"));
                app.Menu("loggingToolStripMenuItem");
                Assert.Equal("Messages", app.Text("labelStatus"));
                app.Menu("disableBroadcastToolStripMenuItem");
                Assert.True(app.Get<ToolStripMenuItem>("disableBroadcastToolStripMenuItem").Checked);

                foreach (var help in new[] { new[] { "gettingStartedToolStripMenuItem", "CDPMStarted.htm" }, new[] { "configuratorOverviewToolStripMenuItem", "ConfigOverview.htm" },
                    new[] { "meterScalingToolStripMenuItem", "CDPMScaling.htm" }, new[] { "cDPMHardwareOverviewToolStripMenuItem", "CDPMHardware.htm" },
                    new[] { "multipleCDPMsConnectedToolStripMenuItem", "CDPMMultiple.htm" } })
                {
                    // Mono's WebBrowser has no engine here and keeps no Url to read back
                    app.Menu(help[0]);
                    // Each help page is instead checked by reading the shipped file from the
                    // program folder for an h1 heading.
                    Assert.Contains("<h1>", File.ReadAllText(Path.Combine(App.ProgramDir, help[1])));
                }
                app.Menu("aboutToolStripMenuItem");
                // About opens as its own form, so it is found among the open forms and closed
                // before the dialog check.
                Form about = Application.OpenForms.Cast<Form>().Single(f => f is About);
                about.Close();
                Assert.Empty(app.Dialogs);
            });
        }

        [Fact]
        public void CrcOfTheCheckStringIs4B37()
        {
            // 0x4B37 is the standard CRC-16/Modbus check value over the ASCII digits 123456789, so
            // GetCRC16 must implement that algorithm.
            var crc = new modbus_crc();
            Assert.Equal(0x4B37, crc.GetCRC16(System.Text.Encoding.ASCII.GetBytes("123456789"), 9));
        }
    }
}
