using System.Drawing;
using System.Windows.Forms;

namespace EvtaRo
{
    partial class PasswordForm
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.passwordLabel = new Label();
            this.passwordTextBox = new TextBox();
            this.newPasswordLabel = new Label();
            this.newPasswordTextBox = new TextBox();
            this.okButton = new Button();
            this.messageLabel = new Label();
            this.SuspendLayout();
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new Point(12, 15);
            this.passwordLabel.Text = "Current password";
            this.passwordTextBox.Location = new Point(120, 12);
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Size = new Size(150, 20);
            this.newPasswordLabel.AutoSize = true;
            this.newPasswordLabel.Location = new Point(12, 41);
            this.newPasswordLabel.Text = "New password";
            this.newPasswordTextBox.Location = new Point(120, 38);
            this.newPasswordTextBox.PasswordChar = '*';
            this.newPasswordTextBox.Size = new Size(150, 20);
            this.okButton.Location = new Point(195, 64);
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            this.messageLabel.AutoSize = true;
            this.messageLabel.ForeColor = Color.Red;
            this.messageLabel.Location = new Point(12, 69);
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 99);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.newPasswordTextBox);
            this.Controls.Add(this.newPasswordLabel);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.passwordLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Change Config Password";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Label passwordLabel;
        private TextBox passwordTextBox;
        private Label newPasswordLabel;
        private TextBox newPasswordTextBox;
        private Button okButton;
        private Label messageLabel;
    }
}
