using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvtaRo
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new Container();
            this.notifyIcon = new NotifyIcon(this.components);
            this.trayMenu = new ContextMenuStrip(this.components);
            this.openMenuItem = new ToolStripMenuItem();
            this.exitMenuItem = new ToolStripMenuItem();
            this.updateTimer = new Timer(this.components);
            this.logoPictureBox = new PictureBox();
            this.statusLabel = new Label();
            this.resetShdnButton = new Button();
            this.changePasswordButton = new Button();
            this.enableUpsShdnCheckBox = new CheckBox();
            this.abortUpsShdnCheckBox = new CheckBox();
            this.enableWinShdnCheckBox = new CheckBox();
            this.enableCommLostShdnCheckBox = new CheckBox();
            this.enableOverTempShdnCheckBox = new CheckBox();
            this.enableCustomShdnProgCheckBox = new CheckBox();
            this.customShdnProgramTextBox = new TextBox();
            this.chargeThLabel = new Label();
            this.warningChargeThNumeric = new NumericUpDown();
            this.shdnChargeThNumeric = new NumericUpDown();
            this.shdnDelayLabel = new Label();
            this.winShdnDelayNumeric = new NumericUpDown();
            this.upsShdnDelayNumeric = new NumericUpDown();
            this.applyShdnButton = new Button();
            this.commLabel = new Label();
            this.ipTextBox = new TextBox();
            this.userNameTextBox = new TextBox();
            this.passwordTextBox = new TextBox();
            this.md5CheckBox = new CheckBox();
            this.desCheckBox = new CheckBox();
            this.applyCommButton = new Button();
            this.configPasswordLabel = new Label();
            this.configPasswordTextBox = new TextBox();
            this.messageLabel = new Label();
            this.SuspendLayout();
            this.notifyIcon.ContextMenuStrip = this.trayMenu;
            this.notifyIcon.Icon = global::EvtaRo.Properties.Resources.BattBad;
            this.notifyIcon.Visible = true;
            this.notifyIcon.DoubleClick += new System.EventHandler(this.openMenuItem_Click);
            this.trayMenu.Items.AddRange(new ToolStripItem[] {
            this.openMenuItem,
            this.exitMenuItem});
            this.openMenuItem.Text = "Open";
            this.openMenuItem.Click += new System.EventHandler(this.openMenuItem_Click);
            this.exitMenuItem.Text = "Exit";
            this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
            this.updateTimer.Enabled = true;
            this.updateTimer.Interval = 1000;
            this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
            this.logoPictureBox.Image = global::EvtaRo.Properties.Resources.MPSlogo;
            this.logoPictureBox.Location = new Point(12, 12);
            this.logoPictureBox.Size = new Size(120, 40);
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new Point(12, 60);
            this.statusLabel.Text = "AlviTix service not reachable";
            this.resetShdnButton.Location = new Point(12, 270);
            this.resetShdnButton.Size = new Size(100, 23);
            this.resetShdnButton.Text = "Reset Shutdown";
            this.resetShdnButton.Click += new System.EventHandler(this.resetShdnButton_Click);
            this.changePasswordButton.Location = new Point(118, 270);
            this.changePasswordButton.Size = new Size(110, 23);
            this.changePasswordButton.Text = "Change Password";
            this.changePasswordButton.Click += new System.EventHandler(this.changePasswordButton_Click);
            this.enableUpsShdnCheckBox.AutoSize = true;
            this.enableUpsShdnCheckBox.Location = new Point(300, 12);
            this.enableUpsShdnCheckBox.Text = "UPS shutdown";
            this.abortUpsShdnCheckBox.AutoSize = true;
            this.abortUpsShdnCheckBox.Location = new Point(420, 12);
            this.abortUpsShdnCheckBox.Text = "Abort it when input returns";
            this.enableWinShdnCheckBox.AutoSize = true;
            this.enableWinShdnCheckBox.Location = new Point(300, 35);
            this.enableWinShdnCheckBox.Text = "OS shutdown";
            this.enableCommLostShdnCheckBox.AutoSize = true;
            this.enableCommLostShdnCheckBox.Location = new Point(420, 35);
            this.enableCommLostShdnCheckBox.Text = "Shutdown on comm lost";
            this.enableOverTempShdnCheckBox.AutoSize = true;
            this.enableOverTempShdnCheckBox.Location = new Point(300, 58);
            this.enableOverTempShdnCheckBox.Text = "Shutdown on over temp";
            this.enableCustomShdnProgCheckBox.AutoSize = true;
            this.enableCustomShdnProgCheckBox.Location = new Point(300, 83);
            this.enableCustomShdnProgCheckBox.Text = "Custom program";
            this.customShdnProgramTextBox.Location = new Point(420, 81);
            this.customShdnProgramTextBox.Size = new Size(168, 20);
            this.chargeThLabel.AutoSize = true;
            this.chargeThLabel.Location = new Point(300, 110);
            this.chargeThLabel.Text = "Warning / shutdown charge (%)";
            this.warningChargeThNumeric.Location = new Point(470, 107);
            this.warningChargeThNumeric.Size = new Size(55, 20);
            this.shdnChargeThNumeric.Location = new Point(533, 107);
            this.shdnChargeThNumeric.Size = new Size(55, 20);
            this.shdnDelayLabel.AutoSize = true;
            this.shdnDelayLabel.Location = new Point(300, 136);
            this.shdnDelayLabel.Text = "OS / UPS shutdown delay (s)";
            this.winShdnDelayNumeric.Location = new Point(470, 133);
            this.winShdnDelayNumeric.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.winShdnDelayNumeric.Size = new Size(55, 20);
            this.upsShdnDelayNumeric.Location = new Point(533, 133);
            this.upsShdnDelayNumeric.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.upsShdnDelayNumeric.Size = new Size(55, 20);
            this.applyShdnButton.Location = new Point(513, 159);
            this.applyShdnButton.Text = "Apply";
            this.applyShdnButton.Click += new System.EventHandler(this.applyShdnButton_Click);
            this.commLabel.AutoSize = true;
            this.commLabel.Location = new Point(300, 195);
            this.commLabel.Text = "UPS IP, user, password";
            this.ipTextBox.Location = new Point(300, 213);
            this.userNameTextBox.Location = new Point(405, 213);
            this.userNameTextBox.Size = new Size(80, 20);
            this.passwordTextBox.Location = new Point(490, 213);
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Size = new Size(98, 20);
            this.md5CheckBox.AutoSize = true;
            this.md5CheckBox.Location = new Point(300, 241);
            this.md5CheckBox.Text = "MD5 authentication";
            this.desCheckBox.AutoSize = true;
            this.desCheckBox.Location = new Point(420, 241);
            this.desCheckBox.Text = "DES privacy";
            this.applyCommButton.Location = new Point(513, 239);
            this.applyCommButton.Text = "Apply";
            this.applyCommButton.Click += new System.EventHandler(this.applyCommButton_Click);
            this.configPasswordLabel.AutoSize = true;
            this.configPasswordLabel.Location = new Point(300, 275);
            this.configPasswordLabel.Text = "Config password";
            this.configPasswordTextBox.Location = new Point(400, 272);
            this.configPasswordTextBox.PasswordChar = '*';
            this.messageLabel.AutoSize = true;
            this.messageLabel.ForeColor = Color.Red;
            this.messageLabel.Location = new Point(300, 305);
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(600, 330);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.configPasswordTextBox);
            this.Controls.Add(this.configPasswordLabel);
            this.Controls.Add(this.applyCommButton);
            this.Controls.Add(this.desCheckBox);
            this.Controls.Add(this.md5CheckBox);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.userNameTextBox);
            this.Controls.Add(this.ipTextBox);
            this.Controls.Add(this.commLabel);
            this.Controls.Add(this.applyShdnButton);
            this.Controls.Add(this.upsShdnDelayNumeric);
            this.Controls.Add(this.winShdnDelayNumeric);
            this.Controls.Add(this.shdnDelayLabel);
            this.Controls.Add(this.shdnChargeThNumeric);
            this.Controls.Add(this.warningChargeThNumeric);
            this.Controls.Add(this.chargeThLabel);
            this.Controls.Add(this.customShdnProgramTextBox);
            this.Controls.Add(this.enableCustomShdnProgCheckBox);
            this.Controls.Add(this.enableOverTempShdnCheckBox);
            this.Controls.Add(this.enableCommLostShdnCheckBox);
            this.Controls.Add(this.enableWinShdnCheckBox);
            this.Controls.Add(this.abortUpsShdnCheckBox);
            this.Controls.Add(this.enableUpsShdnCheckBox);
            this.Controls.Add(this.changePasswordButton);
            this.Controls.Add(this.resetShdnButton);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.logoPictureBox);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "EvtaRo";
            this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private NotifyIcon notifyIcon;
        private ContextMenuStrip trayMenu;
        private ToolStripMenuItem openMenuItem;
        private ToolStripMenuItem exitMenuItem;
        private Timer updateTimer;
        private PictureBox logoPictureBox;
        private Label statusLabel;
        private Button resetShdnButton;
        private Button changePasswordButton;
        private CheckBox enableUpsShdnCheckBox;
        private CheckBox abortUpsShdnCheckBox;
        private CheckBox enableWinShdnCheckBox;
        private CheckBox enableCommLostShdnCheckBox;
        private CheckBox enableOverTempShdnCheckBox;
        private CheckBox enableCustomShdnProgCheckBox;
        private TextBox customShdnProgramTextBox;
        private Label chargeThLabel;
        private NumericUpDown warningChargeThNumeric;
        private NumericUpDown shdnChargeThNumeric;
        private Label shdnDelayLabel;
        private NumericUpDown winShdnDelayNumeric;
        private NumericUpDown upsShdnDelayNumeric;
        private Button applyShdnButton;
        private Label commLabel;
        private TextBox ipTextBox;
        private TextBox userNameTextBox;
        private TextBox passwordTextBox;
        private CheckBox md5CheckBox;
        private CheckBox desCheckBox;
        private Button applyCommButton;
        private Label configPasswordLabel;
        private TextBox configPasswordTextBox;
        private Label messageLabel;
    }
}
