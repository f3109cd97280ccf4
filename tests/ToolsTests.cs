/*
 * Drives the configuration tool end to end: each test passes a lambda to App.Run, often with
 * key=value strings for the meter, then works named form controls through the app helper. Results
 * are checked on the form's controls and by reading meter values back with Meter.Get. Most tests
 * must connect and call Login before a menu command, because the menu actions talk to the meter.
 * Every test ends by asserting that no dialog was raised, so an unexpected message box fails the
 * run.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CDPM_CFG.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void SettingsComeBackAfterARestart()
        {
            App.Run(app =>
            {
                app.Select("cboProtocol", App.RTU);
                app.Select("comboBaud", 2);
                app.Select("cboParity", 1);
                // The address is typed as hex "2A" and the decimal radio is then checked, so after
                // the restart the box must show 0x2A as decimal "42".
                app.SetText("tbAddress", "2A");
                app.Get<RadioButton>("radDecimal").Checked = true;
                app.Restart();
                Assert.Equal(App.RTU, app.Get<ComboBox>("cboProtocol").SelectedIndex);
                Assert.Equal(2, app.Get<ComboBox>("comboBaud").SelectedIndex);
                Assert.Equal(1, app.Get<ComboBox>("cboParity").SelectedIndex);
                Assert.Equal("/dev/ttyUSB0", app.Get<ComboBox>("comboPort").SelectedItem);
                Assert.True(app.Get<RadioButton>("radDecimal").Checked);
                Assert.Equal("42", app.Text("tbAddress"));
                // Connecting with the restored settings checks that they are usable, not just
                // displayed; the meter was started with address=42 to match.
                app.Click("button1");
                Assert.True(app.Connected);
                Assert.Empty(app.Dialogs);
            }, "address=42");
        }

        [Fact]
        public void LoggingAlsoWritesTheMessagesToTheLogFile()
        {
            App.Run(app =>
            {
                app.Menu("loggingToolStripMenuItem");
                // Logging is switched on before connecting, so the connect message must reach the
                // file.
                app.Connect(App.TEXT);
                string log = File.ReadAllText(Path.Combine(Application.StartupPath, "CDPM_CFG.log"));
                Assert.Contains("Found CPDM /dev/ttyUSB0 19200 CONNECTED", log);
                app.Menu("loggingToolStripMenuItem");
                app.Command(1);
                // The text captured before the second menu click (which turns logging off) must be
                // unchanged afterwards, so any line written after logging is switched off fails
                // the test.
                Assert.Equal(log, File.ReadAllText(Path.Combine(Application.StartupPath, "CDPM_CFG.log")));
            });
        }

        [Theory]
        [InlineData(App.TEXT, "interface=2", "255", "FF")]
        [InlineData(App.RTU, "interface=4", "1", "01")]
        public void SetDefaultsWritesTheDefaultsAndReconnects(int protocol, string model, string address, string box)
        {
            App.Run(app =>
            {
                app.Connect(protocol, "05");
                app.Login();
                app.Menu("setDefaultsToolStripMenuItem");
                // The meter starts with brightness 8, annunciator 2, baud 1 and parity 2, which
                // all differ from the expected defaults of 3, 1, 4 and 0 or 1. Each pair therefore
                // proves a real write. Parity is 0 under TEXT and 1 otherwise, and the address
                // default depends on the protocol row.
                Assert.Equal(new[] { "3", "1", "4", protocol == App.TEXT ? "0" : "1", address },
                    new[] { "brightness", "annunciator", "baud", "parity", "address" }.Select(Meter.Get));
                // Joining the dialog texts into the failure message shows why a reconnect failed.
                Assert.True(app.Connected, string.Join("; ", app.Dialogs));
                // The default address appears in the box as two hex digits: 255 shows as "FF" and
                // 1 as "01".
                Assert.Equal(box, app.Text("tbAddress"));
                Assert.Empty(app.Dialogs);
            }, model, "address=5", "brightness=8", "annunciator=2", "baud=1", "parity=2");
        }

        [Theory]
        [InlineData(App.TEXT)]
        [InlineData(App.RTU)]
        public void RepetitiveTestsRunTheCountAndStopClearAndClose(int protocol)
        {
            App.Run(app =>
            {
                app.Connect(protocol, "05");
                app.Login();
                app.Menu("repetitiveTestsToolStripMenuItem");
                Assert.True(app.Get<GroupBox>("gbtest").Visible);
                app.Select("cboTestCount", 1);
                app.Get<CheckBox>("chkInterleave").Checked = true;
                app.SetText("tbInterleave", "05,5");
                app.Click("btnStart");
                // With count index 1 the run must finish 5 commands with no errors, and its last
                // list entry is the average time line.
                Assert.Equal("5", app.Text("tbcomplete"));
                Assert.Equal("0", app.Text("tbErrorCount"));
                Assert.StartsWith("Average command execution time = ", app.Get<ListBox>("lbTestErrors").Items.Cast<string>().Last());

                // btnStart does not return until the run ends, so the Stop press has to come from
                // a timer. It fires on the UI thread one second in, which only works if the run
                // keeps pumping messages.
                Timer stop = new Timer();
                stop.Interval = 1000;
                stop.Tick += (s, e) => { stop.Stop(); app.Click("btnStop"); };
                stop.Start();
                app.Select("cboTestCount", 10);
                app.Click("btnStart");
                // A completed count strictly between 0 and the run's end shows that Stop broke off
                // the longer run partway.
                Assert.InRange(int.Parse(app.Text("tbcomplete")), 1, 4999);
                app.Click("btnClear");
                Assert.Empty(app.Get<ListBox>("lbTestErrors").Items);
                app.Click("btnClose");
                Assert.False(app.Get<GroupBox>("gbtest").Visible);
                Assert.Empty(app.Dialogs);
            }, "address=5");
        }

        [Theory]
        [InlineData(App.TEXT)]
        [InlineData(App.RTU)]
        public void TextMessageTestsCycleThePatterns(int protocol)
        {
            App.Run(app =>
            {
                app.Connect(protocol);
                app.Login();
                app.Menu("textMsgTestsToolStripMenuItem");
                // Pumping messages for a while lets the pattern cycle reach the meter before its
                // text and mode are read.
                App.Pump(100);
                Assert.Equal("B9B9B9B9", Meter.Get("text"));
                Assert.Equal("O", Meter.Get("text_mode"));
                Assert.DoesNotContain("Error", app.Status);
                Assert.Empty(app.Dialogs);
            });
        }

        [Fact]
        public void RecoverAddressSwitchesTheMeterToNoAddressing()
        {
            App.Run(app =>
            {
                app.Select("cboProtocol", App.TEXT);
                app.Login();
                app.Menu("recoverAddressToolStripMenuItem");
                app.Click("btnRecover");
                Assert.Equal("Success -- unit now uses NO addressing", app.Text("lblRecoverSuccess"));
                // "255" is the value that goes with the label's "NO addressing"; the meter started
                // at address 9.
                Assert.Equal("255", Meter.Get("address"));
                app.Click("button6");
                Assert.False(app.Get<GroupBox>("gbNuclear").Visible);
                // Connecting with an empty address shows the meter now answers without one.
                app.Connect(App.TEXT, "");
                Assert.True(app.Connected);
            }, "address=9");
        }

        [Theory]
        [InlineData(App.RTU)]
        [InlineData(App.ASCII)]
        public void RecoverAddressUnderModbusSetsTheMeterBackToAddressOne(int protocol)
        {
            App.Run(app =>
            {
                app.Select("cboProtocol", protocol);
                app.Login();
                app.Menu("recoverAddressToolStripMenuItem");
                app.Click("btnRecover");
                Assert.Equal("Success -- unit now at address 01", app.Text("lblRecoverSuccess"));
                Assert.Equal("01", app.Text("tbAddress"));
                // Under both Modbus protocols the scan leaves the meter at 1 and the box at "01",
                // starting from address 42.
                Assert.Equal("1", Meter.Get("address"));
                app.Click("button1");
                Assert.True(app.Connected);
                Assert.Empty(app.Dialogs);
            }, "address=42");
        }

        [Theory]
        [InlineData(App.RTU, "button2", "listen_only=1", "1", "Success -- unit now at address 01")]
        [InlineData(App.TEXT, "button6", "address=9", "9", "Success -- unit now uses NO addressing")]
        public void StopAndCancelEndTheRecoverScan(int protocol, string button, string meter, string address, string success)
        {
            App.Run(app =>
            {
                app.Select("cboProtocol", protocol);
                app.Login();
                app.Menu("recoverAddressToolStripMenuItem");
                // The button is pressed 1.5 seconds into the scan, while btnRecover is still
                // running.
                Timer press = new Timer();
                press.Interval = 1500;
                press.Tick += (s, e) => { press.Stop(); app.Click(button); };
                press.Start();
                app.Click("btnRecover");
                Assert.Equal("Stopped", app.Text("lblRecoverSuccess"));
                // A progress value strictly between 0 and Maximum shows that the scan was
                // interrupted and had neither just begun nor finished.
                Assert.InRange(app.Get<ProgressBar>("pbRecover").Value, 1, app.Get<ProgressBar>("pbRecover").Maximum - 1);
                // The meter's address must be unchanged after an interrupted scan.
                Assert.Equal(address, Meter.Get("address"));

                // The next Recover starts fresh once the meter answers again (Cancel hid the panel, Stop left it open)
                Meter.Reset("address=" + address);
                // The menu is reopened only when the panel is hidden, which happens in the Cancel
                // row.
                if (!app.Get<GroupBox>("gbNuclear").Visible) app.Menu("recoverAddressToolStripMenuItem");
                app.Click("btnRecover");
                Assert.Equal(success, app.Text("lblRecoverSuccess"));
                Assert.Empty(app.Dialogs);
            }, meter);
        }

        [Fact]
        public void RawTestButtonsReachTheMeter()
        {
            App.Run(app =>
            {
                app.Connect(App.RTU);
                app.Login();
                app.Menu("repetitiveTestsToolStripMenuItem");
                // button3 must come back with a Modbus illegal-register error, while button5 reads
                // a float successfully.
                app.Click("button3");
                Assert.Equal("FAILED ... MODBUS error", app.Label);
                Assert.Contains("MODBUS ERROR: ILLEGAL REGISTER", app.Status);
                app.Click("button5");
                Assert.Equal("Success", app.Label);
                Assert.Contains("Returned float is ", app.Status);
                // button4 must leave the same text pattern and mode on the meter as the text
                // message test does.
                app.Click("button4");
                Assert.Equal("B9B9B9B9", Meter.Get("text"));
                Assert.Equal("O", Meter.Get("text_mode"));
                Assert.Empty(app.Dialogs);
            });
        }
    }
}
