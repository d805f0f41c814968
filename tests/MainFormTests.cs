/*
 * Runs MainForm and its dialogs against a real AlviTixService served over NetTcpBinding at
 * MainForm.Address, so the form's calls go through WCF. Private controls and handlers are reached
 * by reflection. Get reads a private field; Click invokes a named handler with a null sender and
 * returns the text of the label that handler writes to. Dispose closes the form and aborts the
 * host so the next test instance can open the address again.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using EvtaRo;
using Xunit;

namespace AlviTix.Tests
{
    // The client against the service class, hosted as the service hosts it, on the UPS stand-in.
    [Collection("Ups")]
    public class MainFormTests : IDisposable
    {
        readonly UpsStandIn ups;
        readonly AlviTixService alviTix;
        readonly ServiceHost serviceHost;
        readonly MainForm mainForm = new MainForm();

        public MainFormTests(UpsStandIn ups)
        {
            this.ups = ups;
            alviTix = new AlviTixService(ups.NewSettingsFile());
            serviceHost = new ServiceHost(alviTix);
            serviceHost.AddServiceEndpoint(typeof(IAlviTix), new NetTcpBinding(), MainForm.Address);
            serviceHost.Open();
        }

        public void Dispose()
        {
            mainForm.Dispose();
            serviceHost.Abort();
        }

        static T Get<T>(object form, string field)
        {
            // If the form's runtime type has no private instance field with this name, GetField
            // returns null and GetValue throws NullReferenceException.
            return (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        static string Click(object form, string handler)
        {
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            // Timer ticks report to statusLabel and button handlers to messageLabel, chosen by
            // whether the handler name contains "Tick".
            return Get<Label>(form, handler.Contains("Tick") ? "statusLabel" : "messageLabel").Text;
        }

        static Color Colour(Icon icon)
        {
            // One pixel at (8,8) serves as a fingerprint of which resource icon is shown; GetPixel
            // throws if the bitmap is smaller than 9×9.
            return icon.ToBitmap().GetPixel(8, 8);
        }

        [Fact]
        public void TrayIconAndStatusFollowTheService()
        {
            ups.SetState(",\"upsInput\": 2, \"upsChargeLevel\": 6");
            alviTix.Poll();
            // Input 2 with charge 6 gives LowBatt, which the tick shows as "Charge: 50%", the
            // yellow icon and the tooltip "UPS LowBatt".
            Assert.Contains("Charge: 50%", Click(mainForm, "updateTimer_Tick"));
            NotifyIcon notifyIcon = Get<NotifyIcon>(mainForm, "notifyIcon");
            Assert.Equal(Colour(EvtaRo.Properties.Resources.BattYelow_ex), Colour(notifyIcon.Icon));
            Assert.Equal("UPS LowBatt", notifyIcon.Text);

            // With the host aborted, the next tick's call fails, and the form reports that as
            // unreachable with the BattBad icon.
            serviceHost.Abort();
            Assert.Equal("AlviTix service not reachable", Click(mainForm, "updateTimer_Tick"));
            Assert.Equal(Colour(EvtaRo.Properties.Resources.BattBad), Colour(notifyIcon.Icon));
        }

        [Fact]
        public void PasswordDialogAndSettingsApplyUseTheConfigPassword()
        {
            PasswordForm passwordForm = Get<PasswordForm>(mainForm, "passwordForm");
            Get<TextBox>(passwordForm, "passwordTextBox").Text = "wrong";
            Get<TextBox>(passwordForm, "newPasswordTextBox").Text = "secret";
            // A wrong current password keeps the dialog from closing; with "", accepted while no
            // password is set, OK sets DialogResult.OK.
            Assert.Equal("Wrong current password", Click(passwordForm, "okButton_Click"));
            Get<TextBox>(passwordForm, "passwordTextBox").Text = "";
            Click(passwordForm, "okButton_Click");
            Assert.Equal(DialogResult.OK, passwordForm.DialogResult);

            mainForm.ShowApp();
            Get<NumericUpDown>(mainForm, "upsShdnDelayNumeric").Value = 300;
            // The empty config password box is rejected, so upsShdnDelay stays at its default of
            // 120 until "secret" is entered.
            Assert.Equal("Wrong config password", Click(mainForm, "applyShdnButton_Click"));
            Assert.Equal(120u, alviTix.GetShutdownSettings().upsShdnDelay);
            Get<TextBox>(mainForm, "configPasswordTextBox").Text = "secret";
            Assert.Equal("Settings applied", Click(mainForm, "applyShdnButton_Click"));
            Assert.Equal(300u, alviTix.GetShutdownSettings().upsShdnDelay);

            // The octet 300 is above 255, so the form rejects the address before calling the
            // service.
            Get<TextBox>(mainForm, "ipTextBox").Text = "127.0.0.300";
            Assert.Equal("Invalid UPS IP address", Click(mainForm, "applyCommButton_Click"));
            Get<TextBox>(mainForm, "ipTextBox").Text = "127.0.0.2";
            // This succeeds with configPasswordTextBox still holding "secret" from the step above.
            Click(mainForm, "applyCommButton_Click");
            Assert.Equal("127.0.0.2", alviTix.GetCommunicationSettings().ip.ToString());
        }

        [Theory]
        [InlineData(0, "UPS will shutdown shortly")]
        [InlineData(600, "Over Temp Shutdown is overridden by Battle Mode Command\nContinued Operation may Damage the UPS")]
        public void OverTempWarningTellsOfBattleMode(int upsBattlemodeLease, string message)
        {
            ups.SetState(",\"alarms\": [\"1.3.6.1.2.1.33.1.6.3.5\"], \"upsBattlemodeLease\": " + upsBattlemodeLease);
            alviTix.Poll();
            // One tick fetches the status and fills overTempForm's msgLabel with the text chosen
            // by the battle-mode lease.
            Click(mainForm, "updateTimer_Tick");
            Assert.Equal(message, Get<Label>(Get<OverTempForm>(mainForm, "overTempForm"), "msgLabel").Text);
        }
    }
}
