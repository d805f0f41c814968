using System;
using System.Windows.Forms;
using AlviTix;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;

namespace EvtaRo
{
    public class UpsData
    {
        public ServiceStatus serviceStatus;
        public UpsMib upsMib;
        public CommSettings commSettings;
        public ShutdownSettings shdnSettings;
    }

    public delegate void PasswordChangingEventHandler(object sender, PasswordChangeEventArgs e);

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
}
