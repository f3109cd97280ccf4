/*
 * Exercises the command box against each meter protocol, driving the form through App and checking
 * results both on screen and in the meter's state, which Meter.Get reads back. Each test hands
 * App.Run a lambda plus key=value strings that seed the meter, so expected values such as serial,
 * range and scale come straight from those seeds. The usual order is Connect, then Login where
 * admin commands are needed, then Send, or Select and Click on comboCommand and buttonSendCmd.
 * Checks on app.Label test each command's result text, and Assert.Empty(app.Dialogs) checks that
 * no message box was raised.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CDPM_CFG.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// Reads a text box as a number, trimming padding first so that values shown with
        /// surrounding spaces still parse when only the value matters.
        /// </summary>
        static double Number(App app, string box) { return double.Parse(app.Text(box).Trim()); }

        [Theory]
        [InlineData(App.TEXT)]
        [InlineData(App.RTU)]
        public void GetCommandsShowWhatTheMeterHolds(int protocol)
        {
            App.Run(app =>
            {
                // Parity is set before connecting, and a later check requires the get commands to
                // leave this selection unchanged.
                app.Select("cboParity", 1);
                app.Connect(protocol, "05");
                app.Login();
                Assert.Contains("01.05", app.Command(0));
                Assert.Equal(1, app.Get<ComboBox>("cboParity").SelectedIndex);
                Assert.Equal("CDPMV4-13-12", app.Command(1));
                Assert.Equal("AB12345", app.Command(2));
                if (protocol == App.TEXT)
                {
                    // The label is cleared first so that the Success that follows can only come
                    // from command 5 and not from an earlier command.
                    app.SetText("labelsuccess", "");
                    Assert.Equal("250.0", app.Command(5));
                    Assert.Equal("Success", app.Label);
                    Assert.Equal("20", app.Command(21));
                }
                // The boxes are blanked before commands 10 and 11, so the checks prove that those
                // commands filled them from scale=0.5 and from the fourth field of entries, 1000,
                // and not from leftover text.
                app.SetText("textBoxScale", "");
                app.Command(10);
                Assert.Equal(0.5, Number(app, "textBoxScale"), 6);
                app.SetText("textBoxDisplayHigh", "");
                app.Command(11);
                Assert.Equal("1000", app.Text("textBoxDisplayHigh"));
                // Command 19 must fill three parameter boxes at once, and command 20 must leave
                // Param1 and Param2 as they were and report Success.
                app.Command(19);
                Assert.Equal(1.5, Number(app, "textBoxParam1"), 6);
                Assert.Equal(-0.25, Number(app, "textBoxParam2"), 6);
                Assert.Equal("13", app.Text("textBoxParam3"));
                if (protocol == App.TEXT)
                    Assert.Equal("DAC: 20", app.Text("labelp4"));
                app.Command(20);
                Assert.Equal(1.5, Number(app, "textBoxParam1"), 6);
                Assert.Equal(-0.25, Number(app, "textBoxParam2"), 6);
                Assert.Equal("Success", app.Label);
                Assert.Empty(app.Dialogs);
            }, "address=5", "serial=AB12345", "range=13", "volts=12", "factory_scale=1.5", "factory_zero=-0.25", "dac=20",
               "input=2.5", "scale=0.5", "preoffset=-2000", "entries=0_10_0_1000");
        }

        [Theory]
        [InlineData(App.TEXT)]
        [InlineData(App.RTU)]
        [InlineData(App.ASCII)]
        public void SetCommandsChangeTheMeter(int protocol)
        {
            App.Run(app =>
            {
                app.Connect(protocol, "05");
                app.Login();
                // Command 3 writes display text, and the meter stores it in its own encoded form,
                // so the expected value is compared as stored rather than as typed.
                app.Send(3, "12.34");
                Assert.Equal("31B23334", Meter.Get("text"));
                // Command 4 is set up by hand because it needs a mode from comboParam and a
                // seconds count in textBoxParam2, and the meter must record both.
                app.Select("comboCommand", 4);
                app.Select("comboParam", 1);
                app.SetText("textBoxParam2", "30");
                app.Click("buttonSendCmd");
                Assert.Equal("F", Meter.Get("text_mode"));
                Assert.Equal("30", Meter.Get("text_secs"));
                app.Send(8, choice: 2);
                Assert.Equal("2", Meter.Get("annunciator"));
                app.Send(12, choice: 1);
                Assert.Equal("CDPMV4-13-12", app.Text("labelModelConnected"));
                app.Send(13, "ZX98765");
                Assert.Equal("ZX98765", Meter.Get("serial"));
                Assert.Equal("ZX98765", app.Text("labelSerialConnected"));
                app.Send(14, "2.25");
                Assert.Equal("2.25", Meter.Get("factory_scale"));
                app.Send(15, "-0.5");
                Assert.Equal("-0.5", Meter.Get("factory_zero"));
                app.Send(16, choice: 7);
                Assert.Equal("CDPMV4-07-12", app.Text("labelModelConnected"));
                app.Send(17, "31");
                Assert.Equal("31", Meter.Get("dac"));
                app.Send(18, choice: 0);
                Assert.Equal("CDPMV2-07-12", app.Text("labelModelConnected"));
                Assert.Equal("Success", app.Label);

                // Command 6 sets baud and parity together, and the form's own baud and parity
                // boxes must move to the same indexes, 2 and 1.
                app.Select("comboCommand", 6);
                app.Select("comboParam", 2);
                app.Select("comboParam1", 1);
                app.Click("buttonSendCmd");
                Assert.Equal(new[] { "2", "1" }, new[] { Meter.Get("baud"), Meter.Get("parity") });
                Assert.Equal(new[] { 2, 1 }, new[] { app.Get<ComboBox>("comboBaud").SelectedIndex, app.Get<ComboBox>("cboParity").SelectedIndex });

                // button1 is clicked on each side of command 7. The address is typed in hex, so 0A
                // must arrive as 10, and afterwards the form must be connected again with
                // CDPM_address holding 10.
                app.Click("button1");
                app.Send(7, "0A");
                Assert.Equal("10", Meter.Get("address"));
                app.Click("button1");
                Assert.True(app.Connected);
                Assert.Equal(10, app.Get<byte>("CDPM_address"));
                Assert.Empty(app.Dialogs);
            }, "address=5", "range=13", "volts=5");
        }

        [Theory]
        [InlineData(App.TEXT, "FAILED .. not a valid entry, 0-31 allowed", "FAILED .. Number of seconds must be 0-3600", "FAILED .. invalid format", "FAILED .. no response")]
        [InlineData(App.RTU, "FAILED .. value out of range", "FAILED .. invalid value", "FAILED .. invalid character at 3", "FAILED .. short response")]
        public void MistakesAreReportedInTheLabel(int protocol, string dac, string seconds, string message, string silent)
        {
            App.Run(app =>
            {
                app.Connect(protocol);
                app.Login();
                app.Send(17, "40");
                Assert.Equal(dac, app.Label);
                app.Select("comboCommand", 4);
                app.SetText("textBoxParam2", "5000");
                app.Click("buttonSendCmd");
                Assert.Equal(seconds, app.Label);
                app.Send(3, "AB_C");
                Assert.Equal(message, app.Label);
                // Command 9 with choice 0 must be refused as the current setting. After all the
                // rejected writes, the meter's dac and text must still hold the values they
                // started with.
                app.Send(9, choice: 0);
                Assert.Equal("FAILED .. that is the current setting", app.Label);
                Assert.Equal("16", Meter.Get("dac"));
                Assert.Equal("20202020", Meter.Get("text"));

                // a meter that has gone silent
                Meter.Reset("address=9");
                // The reset seeds the meter with address=9.
                app.Send(14, "2.25");
                Assert.Equal(silent, app.Label);
                // Command 17 is sent between the two checks, so the second check shows that
                // command 15 sets its own failure text rather than leaving an earlier one in the
                // label.
                app.Send(17, "40");
                app.Send(15, "-0.5");
                Assert.Equal(silent, app.Label);
                Assert.Empty(app.Dialogs);
            });
        }

        [Fact]
        public void ModbusCountersListenUnlistenAndClear()
        {
            App.Run(app =>
            {
                app.Connect(App.RTU);
                app.Select("comboCommand", 9);
                ListView counters = app.Get<ListView>("listView1");
                Assert.True(counters.Visible);
                Assert.Equal(4, counters.Items.Count);
                Assert.True(int.Parse(counters.Items[0].SubItems[1].Text) > 3);
                app.Click("btnListen");
                Assert.Equal("1", Meter.Get("listen_only"));
                app.Click("btnUnListen");
                Assert.Equal("0", Meter.Get("listen_only"));
                Assert.Equal(4, counters.Items.Count);
                // After a clear, the first counter must read 1 and the second 0. The garble=1 seed
                // must then make the next clear fail with a CRC/LRC error in the status text.
                app.Click("btnClearCounters");
                Assert.Equal("1", counters.Items[0].SubItems[1].Text);
                Assert.Equal("0", counters.Items[1].SubItems[1].Text);
                Meter.Reset("garble=1");
                app.Click("btnClearCounters");
                Assert.Contains("FAILED ..crc/lrc error", app.Status);

                // Command 9 with choice 1 must change the meter's modbus_type, and the form's
                // protocol box must follow it to ASCII.
                app.Send(9, choice: 1);
                Assert.Equal("1", Meter.Get("modbus_type"));
                Assert.Equal(App.ASCII, app.Get<ComboBox>("cboProtocol").SelectedIndex);
                Assert.Empty(app.Dialogs);
            });
        }

        [Theory]
        [InlineData(App.TEXT, true)]
        [InlineData(App.RTU, false)]
        [InlineData(App.ASCII, true)]
        public void SendWritesTheScaleFactorsAndReadsThemBack(int protocol, bool nonvolatile)
        {
            App.Run(app =>
            {
                app.Connect(protocol);
                app.SetText("textBoxLowApplied", "0");
                app.SetText("textBoxHighApplied", "10");
                app.SetText("textBoxDisplayLow", "0");
                app.SetText("textBoxDisplayHigh", "1000");
                app.Click("buttonCalculate");
                app.Get<CheckBox>("checkBoxNV").Checked = nonvolatile;
                app.Click("buttonSendCDPM");
                Assert.Equal("Success", app.Text("lblSendSuccess"));
                Assert.Equal(new[] { "0.5", "-2000.0", "0.0", nonvolatile ? "1" : "0" }, new[] { Meter.Get("scale"), Meter.Get("preoffset"), Meter.Get("postoffset"), Meter.Get("nv") });
                Assert.Equal(nonvolatile || protocol != App.TEXT ? "0_10_0_1000" : "0_10_0_10", Meter.Get("entries"));
                Assert.Empty(app.Dialogs);
            }, "range=13");
        }
    }
}
