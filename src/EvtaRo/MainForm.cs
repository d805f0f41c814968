/*
 * A tray-resident WinForms client for the AlviTix service, reached over net.tcp on the local
 * machine. Each timer tick polls status and UPS readings into the shared upsData, then refreshes
 * the tray icon, the status label and the over-temperature window. ShowApp fetches both settings
 * groups into upsData and copies them into the controls. The apply buttons build fresh settings
 * objects from the controls and send them only after the typed config password passes
 * CheckConfigPassword. Every service call goes through CallService, which creates a channel on
 * demand and discards it when the service cannot be reached, so a later call reconnects.
 */
using System;
using System.Windows.Forms;
using AlviTix;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;

namespace EvtaRo
{
    /// <summary>
    /// Holds the last values fetched from the service; each field stays null until the first
    /// successful call that sets it.
    /// </summary>
    public class UpsData
    {
        public ServiceStatus serviceStatus;
        public UpsMib upsMib;
        public CommSettings commSettings;
        public ShutdownSettings shdnSettings;
    }

    public delegate void PasswordChangingEventHandler(object sender, PasswordChangeEventArgs e);

    /// <summary>
    /// Carries the current and new password in, and carries the outcome back out through
    /// PasswordChanged and ChangeFailMessage, which MainForm's handler fills.
    /// </summary>
    public class PasswordChangeEventArgs : EventArgs
    {
        public readonly string Password;
        public readonly string NewPassword;
        public bool PasswordChanged;

        public string ChangeFailMessage = "";

        public PasswordChangeEventArgs(string password, string newPassword)
        {
            Password = password;
            NewPassword = newPassword;
        }
    }

    public partial class MainForm : Form
    {
        public const string Address = "net.tcp://localhost:8731/AlviTix";
        private const string NotReachable = "AlviTix service not reachable";

        /// <summary>
        /// One factory serves the form's whole lifetime; CallService makes a new channel from it
        /// whenever alviTix is null.
        /// </summary>
        private ChannelFactory<IAlviTix> channelFactory = new ChannelFactory<IAlviTix>(new NetTcpBinding(), Address);
        private IAlviTix alviTix;
        private UpsData upsData = new UpsData();
        private OverTempForm overTempForm;
        private PasswordForm passwordForm = new PasswordForm();

        // The tray icon of each UpsState
        private Icon[] stateIcons = { Properties.Resources.BattBad, Properties.Resources.BattGreen, Properties.Resources.BattGreen_ex,
            Properties.Resources.BattYelow, Properties.Resources.BattYelow_ex, Properties.Resources.BattRed };

        public MainForm()
        {
            InitializeComponent();
            Icon = Icon.FromHandle(Properties.Resources.Icon.GetHicon());
            // The over-temperature window keeps a reference to this form so its button can call
            // back into ShowApp.
            overTempForm = new OverTempForm(this);
            passwordForm.PasswordChanging += passwordForm_PasswordChanging;
        }

        /// <summary>
        /// Shows and focuses the window, then reloads both settings groups. If the service cannot
        /// be reached, the controls keep their earlier contents and only the message label changes.
        /// If the first getter succeeds before a failure, upsData.shdnSettings has already been
        /// replaced.
        /// </summary>
        public void ShowApp()
        {
            Show();
            Activate();
            if (!CallService(() =>
                {
                    upsData.shdnSettings = alviTix.GetShutdownSettings();
                    upsData.commSettings = alviTix.GetCommunicationSettings();
                    Text = "EvtaRo - AlviTix service " + alviTix.GetVersion();
                }))
            {
                messageLabel.Text = NotReachable;
                return;
            }

            ShutdownSettings shdnSettings = upsData.shdnSettings;
            enableUpsShdnCheckBox.Checked = shdnSettings.enableUpsShdn;
            abortUpsShdnCheckBox.Checked = shdnSettings.abortUpsShdn;
            enableWinShdnCheckBox.Checked = shdnSettings.enableWinShdn;
            enableCommLostShdnCheckBox.Checked = shdnSettings.enableCommLostShdn;
            enableOverTempShdnCheckBox.Checked = shdnSettings.enableOverTempShdn;
            enableCustomShdnProgCheckBox.Checked = shdnSettings.enableCustomShdnProg;
            customShdnProgramTextBox.Text = shdnSettings.customShdnProgram;
            warningChargeThNumeric.Value = shdnSettings.warningChargeTh;
            shdnChargeThNumeric.Value = shdnSettings.shdnChargeTh;
            winShdnDelayNumeric.Value = shdnSettings.winShdnDelay;
            upsShdnDelayNumeric.Value = shdnSettings.upsShdnDelay;

            CommSettings commSettings = upsData.commSettings;
            ipTextBox.Text = commSettings.ip.ToString();
            userNameTextBox.Text = commSettings.userName;
            passwordTextBox.Text = commSettings.password;
            md5CheckBox.Checked = commSettings.snmpAuthentication == CommSettings.SnmpAuthentication.MD5;
            desCheckBox.Checked = commSettings.snmpPrivacy == CommSettings.SnmpPrivacy.DES;
        }

        // Calls the service; when it cannot be reached, the next call tries a new channel.
        private bool CallService(Action call)
        {
            // Only communication, timeout and socket failures are caught and turned into false;
            // any other exception from the call reaches the caller.
            try
            {
                // Reuses the open channel, or creates one on first use or after a failure.
                alviTix = alviTix ?? channelFactory.CreateChannel();
                call();
                return true;
            }
            catch (Exception e) when (e is CommunicationException || e is TimeoutException || e is SocketException)
            {
                (alviTix as IClientChannel)?.Abort();
                // Dropping the reference after the abort makes the next call create a fresh
                // channel instead of reusing a faulted one.
                alviTix = null;
                return false;
            }
        }

        /// <summary>
        /// Polls the service. When it cannot be reached, the tray icon and the status label say so,
        /// and upsData keeps its older values.
        /// </summary>
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            if (!CallService(() =>
                {
                    upsData.serviceStatus = alviTix.GetServiceStatus();
                    upsData.upsMib = alviTix.GetUpsMib();
                }))
            {
                notifyIcon.Icon = Properties.Resources.BattBad;
                notifyIcon.Text = statusLabel.Text = NotReachable;
                return;
            }

            ServiceStatus status = upsData.serviceStatus;
            UpsMib mib = upsData.upsMib;
            // A shutdown in progress overrides the state icon; otherwise the icon is chosen by the
            // state's numeric value, so OnBatt (3) selects BattYelow.
            notifyIcon.Icon = status.ShuttingDown ? Properties.Resources.BattRed_ex : stateIcons[(int)status.upsState];
            notifyIcon.Text = "UPS " + status.upsState + (status.ShuttingDown ? ", shutting down" : "");
            // Inactive alarms are null and are filtered out below, so with no alarm set the line
            // ends right after "Alarms: ".
            string[] alarms = { mib.upsAlarmBatteryBad ? "battery bad" : null, mib.upsAlarmLowBattery ? "low battery" : null,
                mib.upsAlarmDepletedBattery ? "battery depleted" : null, mib.upsAlarmTempBad ? "over temperature" : null,
                mib.upsAlarmInputBad ? "input bad" : null, mib.upsAlarmChargerFailed ? "charger failed" : null };
            // The error descriptions and the shutdown reason are added only while their flags are
            // set.
            statusLabel.Text = "UPS state: " + status.upsState
                + (status.CommProblem ? "\nCommunication problem: " + status.shortErrorDescription + "\n" + status.longErrorDescription : "")
                + (status.ShuttingDown ? "\nShutting down: " + status.shdnReason : "")
                + "\nInput: " + mib.upsInput + ", output: " + mib.upsOutputStatus
                + "\nCharge: " + mib.ChargeLevelString() + ", load: " + mib.LoadLevelString()
                + "\nTemperature: " + mib.upsAmbTemperature + " C"
                + "\nShutdown delay: " + mib.upsShutdownDelay + " s, battle mode lease: " + mib.upsBattlemodeLease + " s"
                + "\nAlarms: " + string.Join(", ", alarms.Where(a => a != null))
                + "\n\n" + mib.sysName + "\n" + mib.sysContact + "\n" + mib.sysLocation;
            // Battle mode is taken to mean a positive lease; the over-temperature window itself
            // decides whether to show or hide.
            overTempForm.setStatus(mib.upsAlarmTempBad, status.ShuttingDown, mib.upsBattlemodeLease > 0);
        }

        // Sets settings behind the config password typed on the window.
        private void Apply(Func<bool> setSettings)
        {
            // Stays NotReachable when CallService fails, because the lambda never gets to assign
            // it; this also covers a failure inside setSettings after the password check has
            // passed.
            string message = NotReachable;
            // The password is checked in its own call first, and setSettings runs only if it
            // passes; the Set call then sends the same password again.
            CallService(() => message = !alviTix.CheckConfigPassword(configPasswordTextBox.Text) ? "Wrong config password"
                : setSettings() ? "Settings applied" : "Settings not applied");
            messageLabel.Text = message;
        }

        private void applyShdnButton_Click(object sender, EventArgs e)
        {
            // Because this is a new object, the setters clamp the typed values before sending; for
            // example, a Windows delay of 5 becomes 10.
            ShutdownSettings shdnSettings = new ShutdownSettings
            {
                enableUpsShdn = enableUpsShdnCheckBox.Checked,
                abortUpsShdn = abortUpsShdnCheckBox.Checked,
                enableWinShdn = enableWinShdnCheckBox.Checked,
                enableCommLostShdn = enableCommLostShdnCheckBox.Checked,
                enableOverTempShdn = enableOverTempShdnCheckBox.Checked,
                enableCustomShdnProg = enableCustomShdnProgCheckBox.Checked,
                customShdnProgram = customShdnProgramTextBox.Text,
                warningChargeTh = (uint)warningChargeThNumeric.Value,
                shdnChargeTh = (uint)shdnChargeThNumeric.Value,
                winShdnDelay = (uint)winShdnDelayNumeric.Value,
                upsShdnDelay = (uint)upsShdnDelayNumeric.Value
            };
            Apply(() => alviTix.SetShutdownSettings(shdnSettings, configPasswordTextBox.Text));
        }

        private void applyCommButton_Click(object sender, EventArgs e)
        {
            IPAddress ip;
            // A bad address is rejected before any service call, so the config password is never
            // checked.
            if (!IPAddress.TryParse(ipTextBox.Text, out ip))
            {
                messageLabel.Text = "Invalid UPS IP address";
                return;
            }
            CommSettings commSettings = new CommSettings
            {
                ip = ip,
                userName = userNameTextBox.Text,
                password = passwordTextBox.Text,
                snmpAuthentication = md5CheckBox.Checked ? CommSettings.SnmpAuthentication.MD5 : CommSettings.SnmpAuthentication.Non,
                snmpPrivacy = desCheckBox.Checked ? CommSettings.SnmpPrivacy.DES : CommSettings.SnmpPrivacy.Non
            };
            Apply(() => alviTix.SetCommunicationSettings(commSettings, configPasswordTextBox.Text));
        }

        private void resetShdnButton_Click(object sender, EventArgs e)
        {
            // ResetShdn takes no config password, so only reachability decides the message.
            messageLabel.Text = CallService(() => alviTix.ResetShdn()) ? "Shutdown reset" : NotReachable;
        }

        private void changePasswordButton_Click(object sender, EventArgs e)
        {
            passwordForm.ShowDialog(this);
        }

        /// <summary>
        /// Runs while the password dialog is open. An unreachable service and a false result get
        /// different messages, and in the unreachable case PasswordChanged keeps its default of
        /// false.
        /// </summary>
        private void passwordForm_PasswordChanging(object sender, PasswordChangeEventArgs e)
        {
            if (!CallService(() => e.PasswordChanged = alviTix.ChangeConfigPassword(e.Password, e.NewPassword)))
            {
                e.ChangeFailMessage = NotReachable;
            }
            else if (!e.PasswordChanged)
            {
                e.ChangeFailMessage = "Wrong current password";
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close by the user only hides the window, keeping the form alive behind the tray
            // icon; other close reasons go ahead.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void openMenuItem_Click(object sender, EventArgs e)
        {
            ShowApp();
        }

        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            // Program starts the message loop without a main form, so Application.Exit is what
            // ends the application here; the tray icon is hidden first so it is removed right
            // away.
            notifyIcon.Visible = false;
            Application.Exit();
        }
    }
}
