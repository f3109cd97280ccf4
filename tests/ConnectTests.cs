/*
 * Checks what a connect does under each protocol. The form must fill its labels and scaling boxes
 * from the meter's seeded state, find a meter at another address, keep the link LED current,
 * recover from a failed attempt and respect the broadcast setting. Each test drives the form
 * through App and seeds the meter with key=value strings.
 */
using System.Windows.Forms;
using Xunit;

namespace CDPM_CFG.Tests
{
    public class ConnectTests
    {
        [Theory]
        [InlineData(App.TEXT)]
        [InlineData(App.RTU)]
        [InlineData(App.ASCII)]
        public void ConnectReadsTheMeterAndLocksItsRange(int protocol)
        {
            App.Run(app =>
            {
                app.Connect(protocol, "05");
                Assert.Equal("CONNECTED", app.Text("lblConnectionStatus"));
                Assert.Equal("01.05", app.Text("labelVersion"));
                Assert.Equal("CDPMV2-07-12", app.Text("labelModelConnected"));
                Assert.Equal("AB 1234", app.Text("labelSerialConnected"));
                Assert.Equal(0.5, double.Parse(app.Text("textBoxScale")), 6);
                Assert.Equal(-2000, double.Parse(app.Text("textBoxPrescale")), 3);
                Assert.Equal(1.25, double.Parse(app.Text("textBoxPostscale")), 6);
                Assert.Equal(new[] { "0", "1", "-5", "500" }, new[] { app.Text("textBoxLowApplied"), app.Text("textBoxHighApplied"), app.Text("textBoxDisplayLow"), app.Text("textBoxDisplayHigh") });
                Assert.Equal(7, app.Get<ComboBox>("comboBoxHWrange").SelectedIndex);
                Assert.False(app.Get<ComboBox>("comboBoxHWrange").Enabled);
                Assert.Empty(app.Dialogs);
            }, "address=5", "range=7", "interface=2", "volts=12", "serial=AB 1234", "scale=0.5", "preoffset=-2000",
               "postoffset=1.25", "entries=0_1_-5_500");
        }

        [Theory]
        [InlineData(App.TEXT)]
        [InlineData(App.RTU)]
        public void ConnectAtWrongAddressFindsTheMeterByBroadcast(int protocol)
        {
            App.Run(app =>
            {
                app.Connect(protocol, "09");
                Assert.True(app.Connected);
                Assert.Equal("2A", app.Text("tbAddress"));
            }, "address=42");
        }

        [Fact]
        public void TheLedStaysLitAfterAConnectAndGoesWhenTheLinkDrops()
        {
            App.Run(app =>
            {
                app.Connect(App.RTU);
                // Pumping messages for four seconds gives the LED's timing time to run. The LED
                // must stay lit while connected and go out within a second once tbAddress is
                // changed to 02.
                App.Pump(4000);
                Assert.True(app.Get<PictureBox>("pictureBox1").Visible);
                app.SetText("tbAddress", "02");
                App.Pump(1000);
                Assert.False(app.Get<PictureBox>("pictureBox1").Visible);
            });
        }

        [Fact]
        public void ConnectCanBeRetriedAfterAnError()
        {
            App.Run(app =>
            {
                app.Select("cboProtocol", App.TEXT);
                // Index -1 leaves no port chosen, so the first connect must raise an error dialog.
                // Choosing port 0 must then let the same button connect.
                app.Select("comboPort", -1);
                app.Click("button1");
                Assert.Contains(app.Dialogs, d => d.Contains("Error executing command"));
                app.Select("comboPort", 0);
                app.Click("button1");
                Assert.True(app.Connected);
            });
        }

        [Fact]
        public void WithBroadcastDisabledTheTextProtocolStillTriesNoAddress()
        {
            App.Run(app =>
            {
                app.Menu("disableBroadcastToolStripMenuItem");
                app.Connect(App.TEXT, "01");
                Assert.True(app.Connected);
                Assert.Equal("FF", app.Text("tbAddress"));
                Assert.Contains("Broadcast Attempt is DISABLED", app.Status);
                Assert.DoesNotContain("Broadcast Address = 0", app.Status);
            }, "address=255");
        }
    }
}
