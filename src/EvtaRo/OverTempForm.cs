/*
 * A topmost warning window that MainForm drives through setStatus on each status poll. It appears
 * when the UPS reports over temperature and no shutdown is in progress, and it hides again once
 * the over-temperature flag clears. The displayed flag records that it has been shown. Its message
 * switches to the battle-mode warning whenever battle mode is reported.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvtaRo
{
    public partial class OverTempForm : Form
    {
        public static string BattleModeWarningMsg = "Over Temp Shutdown is overridden by Battle Mode Command\nContinued Operation may Damage the UPS";
        public static string NormalWarningMsg = "UPS will shutdown shortly";

        private MainForm mainForm;
        private bool shutingDown;
        private bool overTemp;
        private bool battleMode;
        private bool displayed;

        public OverTempForm(MainForm mainForm)
        {
            this.mainForm = mainForm;
            InitializeComponent();
            this.pictureBox1.Image = Bitmap.FromHicon(SystemIcons.Exclamation.Handle);
        }

        public void setStatus(bool overTemp, bool shutingDown, bool battleMode)
        {
            this.overTemp = overTemp;
            this.shutingDown = shutingDown;
            this.battleMode = battleMode;
            UpdateMsg();

            // After the user hides the window, displayed stays true, so it does not come back
            // until over temperature clears and is then reported again.
            if (!displayed)
            {
                if (overTemp && shutingDown == false)
                {
                    this.Show();
                    displayed = true;
                }
            }
            else
            {
                if (overTemp == false)
                {
                    displayed = false;
                    this.Hide();
                }
            }
        }

        private void UpdateMsg()
        {
            msgLabel.Text = battleMode ? BattleModeWarningMsg : NormalWarningMsg;
        }

        /// <summary>
        /// A close by the user only hides the window, keeping the instance that MainForm reuses.
        /// </summary>
        private void OverTempForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void hideButton_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        private void openMainButton_Click(object sender, EventArgs e)
        {
            mainForm.ShowApp();
            this.Hide();
        }
    }
}
