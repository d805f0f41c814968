/*
 * Dialog that collects the current and new config password and leaves the change to the
 * PasswordChanging handler. The handler fills the event args, the dialog shows their failure
 * message, and it closes with OK only when they report success.
 */
using System;
using System.Windows.Forms;

namespace EvtaRo
{
    public partial class PasswordForm : Form
    {
        public event PasswordChangingEventHandler PasswordChanging;

        public PasswordForm()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            PasswordChangeEventArgs args = new PasswordChangeEventArgs(passwordTextBox.Text, newPasswordTextBox.Text);
            if (PasswordChanging != null)
            {
                PasswordChanging(this, args);
            }
            messageLabel.Text = args.PasswordChanged ? "" : args.ChangeFailMessage;
            if (args.PasswordChanged)
            {
                this.DialogResult = DialogResult.OK;
            }
        }
    }
}
