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
                Assert.Equal(new object[] { "/dev/ttyUSB0" }, app.Get<ComboBox>("comboPort").Items.Cast<object>());
                Assert.False(app.Get<GroupBox>("groupBoxCommand").Enabled);
                Assert.False(app.Get<GroupBox>("groupBoxConfig").Enabled);
                Assert.False(app.Get<GroupBox>("gbSerial").Enabled);
                app.Select("cboProtocol", App.TEXT);
                Assert.True(app.Get<GroupBox>("groupBoxCommand").Enabled);
                Assert.True(app.Get<GroupBox>("gbSerial").Enabled);
                Assert.Empty(app.Dialogs);
            });
        }
    }
}
