namespace CDPM_CFG
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveScaleAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.accessNormalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.administratorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disableBroadcastToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loggingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setDefaultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.repetitiveTestsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.textMsgTestsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recoverAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gettingStartedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configuratorOverviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.meterScalingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cDPMHardwareOverviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.multipleCDPMsConnectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cboProtocol = new System.Windows.Forms.ComboBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.gbSerial = new System.Windows.Forms.GroupBox();
            this.comboPort = new System.Windows.Forms.ComboBox();
            this.comboBaud = new System.Windows.Forms.ComboBox();
            this.cboParity = new System.Windows.Forms.ComboBox();
            this.radHex = new System.Windows.Forms.RadioButton();
            this.radDecimal = new System.Windows.Forms.RadioButton();
            this.lblAddress = new System.Windows.Forms.Label();
            this.tbAddress = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.lblConnectionStatus = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelModelConnected = new System.Windows.Forms.Label();
            this.labelSerialConnected = new System.Windows.Forms.Label();
            this.groupBoxConfig = new System.Windows.Forms.GroupBox();
            this.comboBoxHWrange = new System.Windows.Forms.ComboBox();
            this.textBoxLowApplied = new System.Windows.Forms.TextBox();
            this.textBoxDisplayLow = new System.Windows.Forms.TextBox();
            this.textBoxHighApplied = new System.Windows.Forms.TextBox();
            this.textBoxDisplayHigh = new System.Windows.Forms.TextBox();
            this.lblLowestAppliedUnits = new System.Windows.Forms.Label();
            this.lblHighestAppliedUnits = new System.Windows.Forms.Label();
            this.textBoxScale = new System.Windows.Forms.TextBox();
            this.textBoxPrescale = new System.Windows.Forms.TextBox();
            this.textBoxPostscale = new System.Windows.Forms.TextBox();
            this.buttonCalculate = new System.Windows.Forms.Button();
            this.buttonSendCDPM = new System.Windows.Forms.Button();
            this.checkBoxNV = new System.Windows.Forms.CheckBox();
            this.pbcheckmark = new System.Windows.Forms.PictureBox();
            this.lblSendSuccess = new System.Windows.Forms.Label();
            this.groupBoxAccess = new System.Windows.Forms.GroupBox();
            this.textBoxAccessPassword = new System.Windows.Forms.TextBox();
            this.buttonAccessSubmit = new System.Windows.Forms.Button();
            this.buttonAccessCancel = new System.Windows.Forms.Button();
            this.groupBoxCommand = new System.Windows.Forms.GroupBox();
            this.comboCommand = new System.Windows.Forms.ComboBox();
            this.labelp1 = new System.Windows.Forms.Label();
            this.labelp2 = new System.Windows.Forms.Label();
            this.labelp3 = new System.Windows.Forms.Label();
            this.labelp4 = new System.Windows.Forms.Label();
            this.textBoxParam1 = new System.Windows.Forms.TextBox();
            this.textBoxParam2 = new System.Windows.Forms.TextBox();
            this.textBoxParam3 = new System.Windows.Forms.TextBox();
            this.comboParam = new System.Windows.Forms.ComboBox();
            this.comboParam1 = new System.Windows.Forms.ComboBox();
            this.trackBarBrightness = new System.Windows.Forms.TrackBar();
            this.buttonSendCmd = new System.Windows.Forms.Button();
            this.labelsuccess = new System.Windows.Forms.Label();
            this.listView1 = new System.Windows.Forms.ListView();
            this.btnClearCounters = new System.Windows.Forms.Button();
            this.btnListen = new System.Windows.Forms.Button();
            this.btnUnListen = new System.Windows.Forms.Button();
            this.gbtest = new System.Windows.Forms.GroupBox();
            this.cboTestCount = new System.Windows.Forms.ComboBox();
            this.chkInterleave = new System.Windows.Forms.CheckBox();
            this.tbInterleave = new System.Windows.Forms.TextBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.tbcomplete = new System.Windows.Forms.TextBox();
            this.tbErrorCount = new System.Windows.Forms.TextBox();
            this.lbTestErrors = new System.Windows.Forms.ListBox();
            this.button3 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.gbNuclear = new System.Windows.Forms.GroupBox();
            this.btnRecover = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.pbRecover = new System.Windows.Forms.ProgressBar();
            this.progressBarSearch = new System.Windows.Forms.ProgressBar();
            this.lblRecoverPercent = new System.Windows.Forms.Label();
            this.lblRecoverSuccess = new System.Windows.Forms.Label();
            this.labelStatus = new System.Windows.Forms.Label();
            this.listStatus = new System.Windows.Forms.ListBox();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.serialPort1 = new CDPM_CFG.SerialLine(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // menuStrip1
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.fileToolStripMenuItem, this.accessNormalToolStripMenuItem, this.toolsToolStripMenuItem, this.helpToolStripMenuItem });
            this.menuStrip1.Name = "menuStrip1";
            // fileToolStripMenuItem
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.saveScaleAsToolStripMenuItem });
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "File";
            // saveScaleAsToolStripMenuItem
            this.saveScaleAsToolStripMenuItem.Name = "saveScaleAsToolStripMenuItem";
            this.saveScaleAsToolStripMenuItem.Text = "Save Scale As...";
            this.saveScaleAsToolStripMenuItem.Click += new System.EventHandler(this.saveScaleAsToolStripMenuItem_Click);
            // accessNormalToolStripMenuItem
            this.accessNormalToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.administratorToolStripMenuItem });
            this.accessNormalToolStripMenuItem.Name = "accessNormalToolStripMenuItem";
            this.accessNormalToolStripMenuItem.Text = "Access: Normal";
            // administratorToolStripMenuItem
            this.administratorToolStripMenuItem.Name = "administratorToolStripMenuItem";
            this.administratorToolStripMenuItem.Text = "Administrator";
            this.administratorToolStripMenuItem.Click += new System.EventHandler(this.administratorToolStripMenuItem_Click);
            // toolsToolStripMenuItem
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.disableBroadcastToolStripMenuItem, this.loggingToolStripMenuItem, this.setDefaultsToolStripMenuItem, this.testingToolStripMenuItem });
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Text = "Tools";
            this.toolsToolStripMenuItem.Click += new System.EventHandler(this.toolsToolStripMenuItem_Click);
            // disableBroadcastToolStripMenuItem
            this.disableBroadcastToolStripMenuItem.Name = "disableBroadcastToolStripMenuItem";
            this.disableBroadcastToolStripMenuItem.Text = "Disable Broadcast";
            this.disableBroadcastToolStripMenuItem.Click += new System.EventHandler(this.disableBroadcastToolStripMenuItem_Click);
            // loggingToolStripMenuItem
            this.loggingToolStripMenuItem.Name = "loggingToolStripMenuItem";
            this.loggingToolStripMenuItem.Text = "Logging";
            this.loggingToolStripMenuItem.Click += new System.EventHandler(this.loggingToolStripMenuItem_Click);
            // setDefaultsToolStripMenuItem
            this.setDefaultsToolStripMenuItem.Name = "setDefaultsToolStripMenuItem";
            this.setDefaultsToolStripMenuItem.Text = "Set Defaults";
            this.setDefaultsToolStripMenuItem.Visible = false;
            this.setDefaultsToolStripMenuItem.Click += new System.EventHandler(this.setDefaultsToolStripMenuItem_Click);
            // testingToolStripMenuItem
            this.testingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.repetitiveTestsToolStripMenuItem, this.textMsgTestsToolStripMenuItem, this.recoverAddressToolStripMenuItem });
            this.testingToolStripMenuItem.Name = "testingToolStripMenuItem";
            this.testingToolStripMenuItem.Text = "Testing";
            this.testingToolStripMenuItem.Visible = false;
            // repetitiveTestsToolStripMenuItem
            this.repetitiveTestsToolStripMenuItem.Name = "repetitiveTestsToolStripMenuItem";
            this.repetitiveTestsToolStripMenuItem.Text = "Repetitive Tests";
            this.repetitiveTestsToolStripMenuItem.Click += new System.EventHandler(this.repetitiveTestsToolStripMenuItem_Click);
            // textMsgTestsToolStripMenuItem
            this.textMsgTestsToolStripMenuItem.Name = "textMsgTestsToolStripMenuItem";
            this.textMsgTestsToolStripMenuItem.Text = "Text Msg Tests";
            this.textMsgTestsToolStripMenuItem.Click += new System.EventHandler(this.textMsgTestsToolStripMenuItem_Click);
            // recoverAddressToolStripMenuItem
            this.recoverAddressToolStripMenuItem.Name = "recoverAddressToolStripMenuItem";
            this.recoverAddressToolStripMenuItem.Text = "Recover Address";
            this.recoverAddressToolStripMenuItem.Click += new System.EventHandler(this.recoverAddressToolStripMenuItem_Click);
            // helpToolStripMenuItem
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.gettingStartedToolStripMenuItem, this.configuratorOverviewToolStripMenuItem, this.meterScalingToolStripMenuItem, this.cDPMHardwareOverviewToolStripMenuItem, this.multipleCDPMsConnectedToolStripMenuItem, this.aboutToolStripMenuItem });
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "Help";
            // gettingStartedToolStripMenuItem
            this.gettingStartedToolStripMenuItem.Name = "gettingStartedToolStripMenuItem";
            this.gettingStartedToolStripMenuItem.Text = "Getting Started";
            this.gettingStartedToolStripMenuItem.Click += new System.EventHandler(this.gettingStartedToolStripMenuItem_Click);
            // configuratorOverviewToolStripMenuItem
            this.configuratorOverviewToolStripMenuItem.Name = "configuratorOverviewToolStripMenuItem";
            this.configuratorOverviewToolStripMenuItem.Text = "Configurator Overview";
            this.configuratorOverviewToolStripMenuItem.Click += new System.EventHandler(this.configuratorOverviewToolStripMenuItem_Click);
            // meterScalingToolStripMenuItem
            this.meterScalingToolStripMenuItem.Name = "meterScalingToolStripMenuItem";
            this.meterScalingToolStripMenuItem.Text = "Meter Scaling";
            this.meterScalingToolStripMenuItem.Click += new System.EventHandler(this.meterScalingToolStripMenuItem_Click);
            // cDPMHardwareOverviewToolStripMenuItem
            this.cDPMHardwareOverviewToolStripMenuItem.Name = "cDPMHardwareOverviewToolStripMenuItem";
            this.cDPMHardwareOverviewToolStripMenuItem.Text = "CDPM Hardware Overview";
            this.cDPMHardwareOverviewToolStripMenuItem.Click += new System.EventHandler(this.cDPMHardwareToolStripMenuItem_Click);
            // multipleCDPMsConnectedToolStripMenuItem
            this.multipleCDPMsConnectedToolStripMenuItem.Name = "multipleCDPMsConnectedToolStripMenuItem";
            this.multipleCDPMsConnectedToolStripMenuItem.Text = "Multiple CDPMs Connected";
            this.multipleCDPMsConnectedToolStripMenuItem.Click += new System.EventHandler(this.multipleCDPMsConnectedToolStripMenuItem_Click);
            // aboutToolStripMenuItem
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // cboProtocol
            this.cboProtocol.Name = "cboProtocol";
            this.cboProtocol.Location = new System.Drawing.Point(12, 32);
            this.cboProtocol.Size = new System.Drawing.Size(180, 21);
            this.cboProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboProtocol.Items.AddRange(new object[] { "Select Protocol", "Versalent", "Modbus RTU", "Modbus ASCII" });
            this.cboProtocol.SelectedIndexChanged += new System.EventHandler(this.cboProtocol_SelectedIndexChanged);
            // pictureBox1
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Location = new System.Drawing.Point(200, 34);
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.BackColor = System.Drawing.Color.Green;
            this.pictureBox1.Visible = false;
            // gbSerial
            this.gbSerial.Controls.AddRange(new System.Windows.Forms.Control[] { this.comboPort, this.comboBaud, this.cboParity, this.radHex, this.radDecimal, this.lblAddress, this.tbAddress, this.button1, this.lblConnectionStatus, this.labelVersion, this.labelModelConnected, this.labelSerialConnected });
            this.gbSerial.Name = "gbSerial";
            this.gbSerial.Location = new System.Drawing.Point(12, 60);
            this.gbSerial.Size = new System.Drawing.Size(400, 150);
            this.gbSerial.Text = "Serial Port";
            this.gbSerial.Enabled = false;
            // comboPort
            this.comboPort.Name = "comboPort";
            this.comboPort.Location = new System.Drawing.Point(10, 20);
            this.comboPort.Size = new System.Drawing.Size(120, 21);
            this.comboPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPort.SelectedIndexChanged += new System.EventHandler(this.comboPort_SelectedIndexChanged);
            // comboBaud
            this.comboBaud.Name = "comboBaud";
            this.comboBaud.Location = new System.Drawing.Point(140, 20);
            this.comboBaud.Size = new System.Drawing.Size(80, 21);
            this.comboBaud.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBaud.Items.AddRange(new object[] { 1200, 2400, 4800, 9600, 19200 });
            this.comboBaud.SelectedIndexChanged += new System.EventHandler(this.comboBaud_SelectedIndexChanged);
            // cboParity
            this.cboParity.Name = "cboParity";
            this.cboParity.Location = new System.Drawing.Point(230, 20);
            this.cboParity.Size = new System.Drawing.Size(80, 21);
            this.cboParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboParity.Items.AddRange(new object[] { "None", "Even", "Odd" });
            this.cboParity.SelectedIndexChanged += new System.EventHandler(this.cboParity_SelectedIndexChanged);
            // radHex
            this.radHex.Name = "radHex";
            this.radHex.Location = new System.Drawing.Point(10, 52);
            this.radHex.Size = new System.Drawing.Size(50, 20);
            this.radHex.Text = "Hex";
            this.radHex.Checked = true;
            // radDecimal
            this.radDecimal.Name = "radDecimal";
            this.radDecimal.Location = new System.Drawing.Point(65, 52);
            this.radDecimal.Size = new System.Drawing.Size(70, 20);
            this.radDecimal.Text = "Decimal";
            this.radDecimal.CheckedChanged += new System.EventHandler(this.radDecimal_CheckedChanged);
            // lblAddress
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Location = new System.Drawing.Point(230, 55);
            this.lblAddress.Size = new System.Drawing.Size(105, 16);
            this.lblAddress.Text = "Unit Address: 0x";
            // tbAddress
            this.tbAddress.Name = "tbAddress";
            this.tbAddress.Location = new System.Drawing.Point(340, 52);
            this.tbAddress.Size = new System.Drawing.Size(40, 20);
            this.tbAddress.MaxLength = 2;
            this.tbAddress.TextChanged += new System.EventHandler(this.tbAddress_TextChanged);
            this.tbAddress.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAddress_KeyPress);
            // button1
            this.button1.Name = "button1";
            this.button1.Location = new System.Drawing.Point(10, 85);
            this.button1.Size = new System.Drawing.Size(90, 25);
            this.button1.Text = "Connect";
            this.button1.Click += new System.EventHandler(this.button1_Click_2);
            // lblConnectionStatus
            this.lblConnectionStatus.Name = "lblConnectionStatus";
            this.lblConnectionStatus.Location = new System.Drawing.Point(110, 90);
            this.lblConnectionStatus.Size = new System.Drawing.Size(150, 16);
            this.lblConnectionStatus.Text = "NOT CONNECTED";
            // labelVersion
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Location = new System.Drawing.Point(10, 120);
            this.labelVersion.Size = new System.Drawing.Size(110, 16);
            this.labelVersion.Text = "None";
            // labelModelConnected
            this.labelModelConnected.Name = "labelModelConnected";
            this.labelModelConnected.Location = new System.Drawing.Point(125, 120);
            this.labelModelConnected.Size = new System.Drawing.Size(130, 16);
            this.labelModelConnected.Text = "None";
            // labelSerialConnected
            this.labelSerialConnected.Name = "labelSerialConnected";
            this.labelSerialConnected.Location = new System.Drawing.Point(260, 120);
            this.labelSerialConnected.Size = new System.Drawing.Size(120, 16);
            this.labelSerialConnected.Text = "None";
            // groupBoxConfig
            this.groupBoxConfig.Controls.AddRange(new System.Windows.Forms.Control[] { this.comboBoxHWrange, this.textBoxLowApplied, this.textBoxDisplayLow, this.textBoxHighApplied, this.textBoxDisplayHigh, this.lblLowestAppliedUnits, this.lblHighestAppliedUnits, this.textBoxScale, this.textBoxPrescale, this.textBoxPostscale, this.buttonCalculate, this.buttonSendCDPM, this.checkBoxNV, this.pbcheckmark, this.lblSendSuccess });
            this.groupBoxConfig.Name = "groupBoxConfig";
            this.groupBoxConfig.Location = new System.Drawing.Point(12, 215);
            this.groupBoxConfig.Size = new System.Drawing.Size(400, 330);
            this.groupBoxConfig.Text = "Meter Scaling";
            this.groupBoxConfig.Enabled = false;
            this.groupBoxConfig.Paint += new System.Windows.Forms.PaintEventHandler(this.groupBoxConfig_Paint);
            // comboBoxHWrange
            this.comboBoxHWrange.Name = "comboBoxHWrange";
            this.comboBoxHWrange.Location = new System.Drawing.Point(90, 22);
            this.comboBoxHWrange.Size = new System.Drawing.Size(200, 21);
            this.comboBoxHWrange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxHWrange.Items.AddRange(new object[] { "0 - 50 mV", "+/- 50 mV", "0 - 100 mV", "+/- 100 mV", "0 - 200 mV", "+/- 200 mV", "0 - 1 V", "+/- 1 V", "0 - 2 V", "+/- 2 V", "0 - 5 V", "+/- 5 V", "0 - 10 V", "+/- 10 V", "0 - 20 V", "+/- 20 V", "0 - 50 V", "+/- 50 V", "0 - 100 V", "+/- 100 V", "4 - 20 mA" });
            this.comboBoxHWrange.SelectedIndexChanged += new System.EventHandler(this.comboBoxHWrange_SelectedIndexChanged);
            // textBoxLowApplied
            this.textBoxLowApplied.Name = "textBoxLowApplied";
            this.textBoxLowApplied.Location = new System.Drawing.Point(40, 60);
            this.textBoxLowApplied.Size = new System.Drawing.Size(90, 20);
            this.textBoxLowApplied.TextChanged += new System.EventHandler(this.textBoxLowApplied_TextChanged);
            this.textBoxLowApplied.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxLowApplied_KeyPress);
            // textBoxDisplayLow
            this.textBoxDisplayLow.Name = "textBoxDisplayLow";
            this.textBoxDisplayLow.Location = new System.Drawing.Point(40, 95);
            this.textBoxDisplayLow.Size = new System.Drawing.Size(90, 20);
            this.textBoxDisplayLow.TextChanged += new System.EventHandler(this.textBoxDisplayLow_TextChanged);
            this.textBoxDisplayLow.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxDisplayLow_KeyPress);
            // textBoxHighApplied
            this.textBoxHighApplied.Name = "textBoxHighApplied";
            this.textBoxHighApplied.Location = new System.Drawing.Point(40, 140);
            this.textBoxHighApplied.Size = new System.Drawing.Size(90, 20);
            this.textBoxHighApplied.TextChanged += new System.EventHandler(this.textBoxHighApplied_TextChanged);
            this.textBoxHighApplied.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxHighApplied_KeyPress);
            // textBoxDisplayHigh
            this.textBoxDisplayHigh.Name = "textBoxDisplayHigh";
            this.textBoxDisplayHigh.Location = new System.Drawing.Point(40, 175);
            this.textBoxDisplayHigh.Size = new System.Drawing.Size(90, 20);
            this.textBoxDisplayHigh.TextChanged += new System.EventHandler(this.textBoxDisplayHigh_TextChanged);
            this.textBoxDisplayHigh.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxDisplayHigh_KeyPress);
            // lblLowestAppliedUnits
            this.lblLowestAppliedUnits.Name = "lblLowestAppliedUnits";
            this.lblLowestAppliedUnits.Location = new System.Drawing.Point(135, 63);
            this.lblLowestAppliedUnits.Size = new System.Drawing.Size(40, 16);
            this.lblLowestAppliedUnits.Text = "volts";
            // lblHighestAppliedUnits
            this.lblHighestAppliedUnits.Name = "lblHighestAppliedUnits";
            this.lblHighestAppliedUnits.Location = new System.Drawing.Point(135, 143);
            this.lblHighestAppliedUnits.Size = new System.Drawing.Size(40, 16);
            this.lblHighestAppliedUnits.Text = "volts";
            // textBoxScale
            this.textBoxScale.Name = "textBoxScale";
            this.textBoxScale.Location = new System.Drawing.Point(190, 60);
            this.textBoxScale.Size = new System.Drawing.Size(90, 20);
            // textBoxPrescale
            this.textBoxPrescale.Name = "textBoxPrescale";
            this.textBoxPrescale.Location = new System.Drawing.Point(190, 100);
            this.textBoxPrescale.Size = new System.Drawing.Size(90, 20);
            // textBoxPostscale
            this.textBoxPostscale.Name = "textBoxPostscale";
            this.textBoxPostscale.Location = new System.Drawing.Point(190, 140);
            this.textBoxPostscale.Size = new System.Drawing.Size(90, 20);
            // buttonCalculate
            this.buttonCalculate.Name = "buttonCalculate";
            this.buttonCalculate.Location = new System.Drawing.Point(300, 95);
            this.buttonCalculate.Size = new System.Drawing.Size(85, 30);
            this.buttonCalculate.Text = "Calculate";
            this.buttonCalculate.Click += new System.EventHandler(this.buttonCalculate_Click);
            // buttonSendCDPM
            this.buttonSendCDPM.Name = "buttonSendCDPM";
            this.buttonSendCDPM.Location = new System.Drawing.Point(190, 220);
            this.buttonSendCDPM.Size = new System.Drawing.Size(110, 30);
            this.buttonSendCDPM.Text = "Send to CDPM";
            this.buttonSendCDPM.Enabled = false;
            this.buttonSendCDPM.Click += new System.EventHandler(this.buttonSendCDPM_Click);
            // checkBoxNV
            this.checkBoxNV.Name = "checkBoxNV";
            this.checkBoxNV.Location = new System.Drawing.Point(190, 255);
            this.checkBoxNV.Size = new System.Drawing.Size(120, 20);
            this.checkBoxNV.Text = "Non-volatile";
            // pbcheckmark
            this.pbcheckmark.Name = "pbcheckmark";
            this.pbcheckmark.Location = new System.Drawing.Point(320, 215);
            this.pbcheckmark.Size = new System.Drawing.Size(40, 40);
            this.pbcheckmark.Visible = false;
            // lblSendSuccess
            this.lblSendSuccess.Name = "lblSendSuccess";
            this.lblSendSuccess.Location = new System.Drawing.Point(190, 285);
            this.lblSendSuccess.Size = new System.Drawing.Size(200, 16);
            // groupBoxAccess
            this.groupBoxAccess.Controls.AddRange(new System.Windows.Forms.Control[] { this.textBoxAccessPassword, this.buttonAccessSubmit, this.buttonAccessCancel });
            this.groupBoxAccess.Name = "groupBoxAccess";
            this.groupBoxAccess.Location = new System.Drawing.Point(60, 260);
            this.groupBoxAccess.Size = new System.Drawing.Size(300, 110);
            this.groupBoxAccess.Text = "Access";
            this.groupBoxAccess.Visible = false;
            this.groupBoxAccess.Paint += new System.Windows.Forms.PaintEventHandler(this.groupBoxAccess_Paint);
            // textBoxAccessPassword
            this.textBoxAccessPassword.Name = "textBoxAccessPassword";
            this.textBoxAccessPassword.Location = new System.Drawing.Point(20, 30);
            this.textBoxAccessPassword.Size = new System.Drawing.Size(150, 20);
            this.textBoxAccessPassword.PasswordChar = '*';
            this.textBoxAccessPassword.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxAccessPassword_KeyPress);
            // buttonAccessSubmit
            this.buttonAccessSubmit.Name = "buttonAccessSubmit";
            this.buttonAccessSubmit.Location = new System.Drawing.Point(20, 65);
            this.buttonAccessSubmit.Size = new System.Drawing.Size(80, 25);
            this.buttonAccessSubmit.Text = "Submit";
            this.buttonAccessSubmit.Click += new System.EventHandler(this.buttonAccessSubmit_Click);
            // buttonAccessCancel
            this.buttonAccessCancel.Name = "buttonAccessCancel";
            this.buttonAccessCancel.Location = new System.Drawing.Point(110, 65);
            this.buttonAccessCancel.Size = new System.Drawing.Size(80, 25);
            this.buttonAccessCancel.Text = "Cancel";
            this.buttonAccessCancel.Click += new System.EventHandler(this.buttonAccessCancel_Click);
            // groupBoxCommand
            this.groupBoxCommand.Controls.AddRange(new System.Windows.Forms.Control[] { this.comboCommand, this.labelp1, this.labelp2, this.labelp3, this.labelp4, this.textBoxParam1, this.textBoxParam2, this.textBoxParam3, this.comboParam, this.comboParam1, this.trackBarBrightness, this.buttonSendCmd, this.labelsuccess, this.listView1, this.btnClearCounters, this.btnListen, this.btnUnListen });
            this.groupBoxCommand.Name = "groupBoxCommand";
            this.groupBoxCommand.Location = new System.Drawing.Point(420, 32);
            this.groupBoxCommand.Size = new System.Drawing.Size(380, 330);
            this.groupBoxCommand.Text = "Commands";
            this.groupBoxCommand.Enabled = false;
            this.groupBoxCommand.Paint += new System.Windows.Forms.PaintEventHandler(this.groupBoxCommand_Paint);
            // comboCommand
            this.comboCommand.Name = "comboCommand";
            this.comboCommand.Location = new System.Drawing.Point(20, 30);
            this.comboCommand.Size = new System.Drawing.Size(260, 21);
            this.comboCommand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboCommand.SelectedIndexChanged += new System.EventHandler(this.comboCommand_SelectedIndexChanged);
            this.comboCommand.Enter += new System.EventHandler(this.comboCommand_Enter);
            // labelp1
            this.labelp1.Name = "labelp1";
            this.labelp1.Location = new System.Drawing.Point(80, 90);
            this.labelp1.Size = new System.Drawing.Size(95, 16);
            // labelp2
            this.labelp2.Name = "labelp2";
            this.labelp2.Location = new System.Drawing.Point(80, 133);
            this.labelp2.Size = new System.Drawing.Size(95, 16);
            // labelp3
            this.labelp3.Name = "labelp3";
            this.labelp3.Location = new System.Drawing.Point(80, 174);
            this.labelp3.Size = new System.Drawing.Size(95, 16);
            // labelp4
            this.labelp4.Name = "labelp4";
            this.labelp4.Location = new System.Drawing.Point(80, 215);
            this.labelp4.Size = new System.Drawing.Size(200, 16);
            // textBoxParam1
            this.textBoxParam1.Name = "textBoxParam1";
            this.textBoxParam1.Location = new System.Drawing.Point(177, 86);
            this.textBoxParam1.Size = new System.Drawing.Size(102, 20);
            this.textBoxParam1.TextChanged += new System.EventHandler(this.textBoxParam1_TextChanged);
            // textBoxParam2
            this.textBoxParam2.Name = "textBoxParam2";
            this.textBoxParam2.Location = new System.Drawing.Point(177, 131);
            this.textBoxParam2.Size = new System.Drawing.Size(102, 20);
            // textBoxParam3
            this.textBoxParam3.Name = "textBoxParam3";
            this.textBoxParam3.Location = new System.Drawing.Point(177, 172);
            this.textBoxParam3.Size = new System.Drawing.Size(102, 20);
            // comboParam
            this.comboParam.Name = "comboParam";
            this.comboParam.Location = new System.Drawing.Point(177, 86);
            this.comboParam.Size = new System.Drawing.Size(140, 21);
            this.comboParam.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // comboParam1
            this.comboParam1.Name = "comboParam1";
            this.comboParam1.Location = new System.Drawing.Point(177, 131);
            this.comboParam1.Size = new System.Drawing.Size(140, 21);
            this.comboParam1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // trackBarBrightness
            this.trackBarBrightness.Name = "trackBarBrightness";
            this.trackBarBrightness.Location = new System.Drawing.Point(177, 165);
            this.trackBarBrightness.Size = new System.Drawing.Size(140, 45);
            this.trackBarBrightness.Maximum = 8;
            this.trackBarBrightness.Scroll += new System.EventHandler(this.trackBarBrightness_Scroll);
            // buttonSendCmd
            this.buttonSendCmd.Name = "buttonSendCmd";
            this.buttonSendCmd.Location = new System.Drawing.Point(290, 28);
            this.buttonSendCmd.Size = new System.Drawing.Size(70, 25);
            this.buttonSendCmd.Text = "Send";
            this.buttonSendCmd.Click += new System.EventHandler(this.buttonSendCmd_Click);
            // labelsuccess
            this.labelsuccess.Name = "labelsuccess";
            this.labelsuccess.Location = new System.Drawing.Point(20, 60);
            this.labelsuccess.Size = new System.Drawing.Size(340, 16);
            // listView1
            this.listView1.Name = "listView1";
            this.listView1.Location = new System.Drawing.Point(20, 170);
            this.listView1.Size = new System.Drawing.Size(240, 110);
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.Columns.Add("Counter", 150);
            this.listView1.Columns.Add("Value", 80);
            // btnClearCounters
            this.btnClearCounters.Name = "btnClearCounters";
            this.btnClearCounters.Location = new System.Drawing.Point(270, 170);
            this.btnClearCounters.Size = new System.Drawing.Size(95, 25);
            this.btnClearCounters.Text = "Clear Counters";
            this.btnClearCounters.Click += new System.EventHandler(this.btnClearCounters_Click);
            // btnListen
            this.btnListen.Name = "btnListen";
            this.btnListen.Location = new System.Drawing.Point(270, 200);
            this.btnListen.Size = new System.Drawing.Size(95, 25);
            this.btnListen.Text = "Listen Only";
            this.btnListen.Click += new System.EventHandler(this.btnListen_Click);
            // btnUnListen
            this.btnUnListen.Name = "btnUnListen";
            this.btnUnListen.Location = new System.Drawing.Point(270, 230);
            this.btnUnListen.Size = new System.Drawing.Size(95, 25);
            this.btnUnListen.Text = "Un-listen";
            this.btnUnListen.Click += new System.EventHandler(this.btnUnListen_Click);
            // gbtest
            this.gbtest.Controls.AddRange(new System.Windows.Forms.Control[] { this.cboTestCount, this.chkInterleave, this.tbInterleave, this.btnStart, this.btnStop, this.btnClear, this.btnClose, this.tbcomplete, this.tbErrorCount, this.lbTestErrors, this.button3, this.button5, this.button4 });
            this.gbtest.Name = "gbtest";
            this.gbtest.Location = new System.Drawing.Point(420, 32);
            this.gbtest.Size = new System.Drawing.Size(380, 330);
            this.gbtest.Text = "Repetitive Tests";
            this.gbtest.Visible = false;
            // cboTestCount
            this.cboTestCount.Name = "cboTestCount";
            this.cboTestCount.Location = new System.Drawing.Point(15, 25);
            this.cboTestCount.Size = new System.Drawing.Size(80, 21);
            this.cboTestCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // chkInterleave
            this.chkInterleave.Name = "chkInterleave";
            this.chkInterleave.Location = new System.Drawing.Point(105, 25);
            this.chkInterleave.Size = new System.Drawing.Size(90, 20);
            this.chkInterleave.Text = "Interleave";
            // tbInterleave
            this.tbInterleave.Name = "tbInterleave";
            this.tbInterleave.Location = new System.Drawing.Point(200, 25);
            this.tbInterleave.Size = new System.Drawing.Size(160, 20);
            // btnStart
            this.btnStart.Name = "btnStart";
            this.btnStart.Location = new System.Drawing.Point(15, 55);
            this.btnStart.Size = new System.Drawing.Size(65, 25);
            this.btnStart.Text = "Start";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // btnStop
            this.btnStop.Name = "btnStop";
            this.btnStop.Location = new System.Drawing.Point(85, 55);
            this.btnStop.Size = new System.Drawing.Size(65, 25);
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // btnClear
            this.btnClear.Name = "btnClear";
            this.btnClear.Location = new System.Drawing.Point(155, 55);
            this.btnClear.Size = new System.Drawing.Size(65, 25);
            this.btnClear.Text = "Clear";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // btnClose
            this.btnClose.Name = "btnClose";
            this.btnClose.Location = new System.Drawing.Point(225, 55);
            this.btnClose.Size = new System.Drawing.Size(65, 25);
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // tbcomplete
            this.tbcomplete.Name = "tbcomplete";
            this.tbcomplete.Location = new System.Drawing.Point(15, 90);
            this.tbcomplete.Size = new System.Drawing.Size(60, 20);
            this.tbcomplete.ReadOnly = true;
            // tbErrorCount
            this.tbErrorCount.Name = "tbErrorCount";
            this.tbErrorCount.Location = new System.Drawing.Point(85, 90);
            this.tbErrorCount.Size = new System.Drawing.Size(60, 20);
            this.tbErrorCount.ReadOnly = true;
            // lbTestErrors
            this.lbTestErrors.Name = "lbTestErrors";
            this.lbTestErrors.Location = new System.Drawing.Point(15, 120);
            this.lbTestErrors.Size = new System.Drawing.Size(350, 160);
            // button3
            this.button3.Name = "button3";
            this.button3.Location = new System.Drawing.Point(15, 290);
            this.button3.Size = new System.Drawing.Size(100, 25);
            this.button3.Text = "Write Float";
            this.button3.Click += new System.EventHandler(this.button3_Click_1);
            // button5
            this.button5.Name = "button5";
            this.button5.Location = new System.Drawing.Point(125, 290);
            this.button5.Size = new System.Drawing.Size(100, 25);
            this.button5.Text = "Read Float";
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // button4
            this.button4.Name = "button4";
            this.button4.Location = new System.Drawing.Point(235, 290);
            this.button4.Size = new System.Drawing.Size(100, 25);
            this.button4.Text = "LED Test";
            this.button4.Click += new System.EventHandler(this.button4_Click_1);
            // gbNuclear
            this.gbNuclear.Controls.AddRange(new System.Windows.Forms.Control[] { this.btnRecover, this.button6, this.button2, this.pbRecover, this.progressBarSearch, this.lblRecoverPercent, this.lblRecoverSuccess });
            this.gbNuclear.Name = "gbNuclear";
            this.gbNuclear.Location = new System.Drawing.Point(420, 370);
            this.gbNuclear.Size = new System.Drawing.Size(380, 160);
            this.gbNuclear.Text = "Recover Address";
            this.gbNuclear.Visible = false;
            // btnRecover
            this.btnRecover.Name = "btnRecover";
            this.btnRecover.Location = new System.Drawing.Point(15, 25);
            this.btnRecover.Size = new System.Drawing.Size(90, 25);
            this.btnRecover.Text = "Recover";
            this.btnRecover.Click += new System.EventHandler(this.btnRecover_Click);
            // button6
            this.button6.Name = "button6";
            this.button6.Location = new System.Drawing.Point(115, 25);
            this.button6.Size = new System.Drawing.Size(90, 25);
            this.button6.Text = "Cancel";
            this.button6.Click += new System.EventHandler(this.button6_Click_1);
            // button2
            this.button2.Name = "button2";
            this.button2.Location = new System.Drawing.Point(215, 25);
            this.button2.Size = new System.Drawing.Size(90, 25);
            this.button2.Text = "Stop";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // pbRecover
            this.pbRecover.Name = "pbRecover";
            this.pbRecover.Location = new System.Drawing.Point(15, 60);
            this.pbRecover.Size = new System.Drawing.Size(350, 20);
            // progressBarSearch
            this.progressBarSearch.Name = "progressBarSearch";
            this.progressBarSearch.Location = new System.Drawing.Point(15, 85);
            this.progressBarSearch.Size = new System.Drawing.Size(350, 10);
            // lblRecoverPercent
            this.lblRecoverPercent.Name = "lblRecoverPercent";
            this.lblRecoverPercent.Location = new System.Drawing.Point(15, 100);
            this.lblRecoverPercent.Size = new System.Drawing.Size(100, 16);
            // lblRecoverSuccess
            this.lblRecoverSuccess.Name = "lblRecoverSuccess";
            this.lblRecoverSuccess.Location = new System.Drawing.Point(15, 125);
            this.lblRecoverSuccess.Size = new System.Drawing.Size(350, 16);
            this.lblRecoverSuccess.Visible = false;
            // labelStatus
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Location = new System.Drawing.Point(820, 32);
            this.labelStatus.Size = new System.Drawing.Size(200, 16);
            this.labelStatus.Text = "Messages";
            // listStatus
            this.listStatus.Name = "listStatus";
            this.listStatus.Location = new System.Drawing.Point(820, 52);
            this.listStatus.Size = new System.Drawing.Size(355, 640);
            this.listStatus.HorizontalScrollbar = true;
            // webBrowser1
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Location = new System.Drawing.Point(420, 370);
            this.webBrowser1.Size = new System.Drawing.Size(380, 320);
            // timer1
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // saveFileDialog1
            this.saveFileDialog1.Filter = "Text files|*.txt|All files|*.*";
            // Form1
            this.ClientSize = new System.Drawing.Size(1190, 700);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.groupBoxAccess, this.gbtest, this.gbNuclear, this.cboProtocol, this.pictureBox1, this.gbSerial, this.groupBoxConfig, this.groupBoxCommand, this.labelStatus, this.listStatus, this.webBrowser1, this.menuStrip1 });
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "CDPM Configurator";
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.comboBaud.SelectedIndex = 4;
            this.cboParity.SelectedIndex = 0;
            this.comboBoxHWrange.SelectedIndex = 13;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveScaleAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem accessNormalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem administratorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disableBroadcastToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loggingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setDefaultsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem testingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem repetitiveTestsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem textMsgTestsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recoverAddressToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gettingStartedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configuratorOverviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem meterScalingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cDPMHardwareOverviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem multipleCDPMsConnectedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ComboBox cboProtocol;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.GroupBox gbSerial;
        private System.Windows.Forms.ComboBox comboPort;
        private System.Windows.Forms.ComboBox comboBaud;
        private System.Windows.Forms.ComboBox cboParity;
        private System.Windows.Forms.RadioButton radHex;
        private System.Windows.Forms.RadioButton radDecimal;
        private System.Windows.Forms.Label lblAddress;
        private System.Windows.Forms.TextBox tbAddress;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label lblConnectionStatus;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelModelConnected;
        private System.Windows.Forms.Label labelSerialConnected;
        private System.Windows.Forms.GroupBox groupBoxConfig;
        private System.Windows.Forms.ComboBox comboBoxHWrange;
        private System.Windows.Forms.TextBox textBoxLowApplied;
        private System.Windows.Forms.TextBox textBoxDisplayLow;
        private System.Windows.Forms.TextBox textBoxHighApplied;
        private System.Windows.Forms.TextBox textBoxDisplayHigh;
        private System.Windows.Forms.Label lblLowestAppliedUnits;
        private System.Windows.Forms.Label lblHighestAppliedUnits;
        private System.Windows.Forms.TextBox textBoxScale;
        private System.Windows.Forms.TextBox textBoxPrescale;
        private System.Windows.Forms.TextBox textBoxPostscale;
        private System.Windows.Forms.Button buttonCalculate;
        private System.Windows.Forms.Button buttonSendCDPM;
        private System.Windows.Forms.CheckBox checkBoxNV;
        private System.Windows.Forms.PictureBox pbcheckmark;
        private System.Windows.Forms.Label lblSendSuccess;
        private System.Windows.Forms.GroupBox groupBoxAccess;
        private System.Windows.Forms.TextBox textBoxAccessPassword;
        private System.Windows.Forms.Button buttonAccessSubmit;
        private System.Windows.Forms.Button buttonAccessCancel;
        private System.Windows.Forms.GroupBox groupBoxCommand;
        private System.Windows.Forms.ComboBox comboCommand;
        private System.Windows.Forms.Label labelp1;
        private System.Windows.Forms.Label labelp2;
        private System.Windows.Forms.Label labelp3;
        private System.Windows.Forms.Label labelp4;
        private System.Windows.Forms.TextBox textBoxParam1;
        private System.Windows.Forms.TextBox textBoxParam2;
        private System.Windows.Forms.TextBox textBoxParam3;
        private System.Windows.Forms.ComboBox comboParam;
        private System.Windows.Forms.ComboBox comboParam1;
        private System.Windows.Forms.TrackBar trackBarBrightness;
        private System.Windows.Forms.Button buttonSendCmd;
        private System.Windows.Forms.Label labelsuccess;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Button btnClearCounters;
        private System.Windows.Forms.Button btnListen;
        private System.Windows.Forms.Button btnUnListen;
        private System.Windows.Forms.GroupBox gbtest;
        private System.Windows.Forms.ComboBox cboTestCount;
        private System.Windows.Forms.CheckBox chkInterleave;
        private System.Windows.Forms.TextBox tbInterleave;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.TextBox tbcomplete;
        private System.Windows.Forms.TextBox tbErrorCount;
        private System.Windows.Forms.ListBox lbTestErrors;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.GroupBox gbNuclear;
        private System.Windows.Forms.Button btnRecover;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.ProgressBar pbRecover;
        private System.Windows.Forms.ProgressBar progressBarSearch;
        private System.Windows.Forms.Label lblRecoverPercent;
        private System.Windows.Forms.Label lblRecoverSuccess;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.ListBox listStatus;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private CDPM_CFG.SerialLine serialPort1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    }
}
