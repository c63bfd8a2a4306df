// Stand-in for QuabeRa.Security (the logon of the program's user).
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;

namespace QuabeRa.Security
{
    public class QuabeRaSecurityModule : DevExpress.ExpressApp.ModuleBase
    {
    }

    public static class TigerSecurity
    {
        /// <summary>
        /// The name the program treats as its administrator.
        /// </summary>
        public const string AdminName = "Admin";

        /// <summary>
        /// The stand-in keeps no role or user records, so there are no roles to check.
        /// </summary>
        public static void CheckRoles()
        {
        }

        /// <summary>
        /// A logon that asks for the user's name.
        /// </summary>
        public static ISecurityStrategyBase GetSecurity()
        {
            return new NamedLogonSecurity();
        }

        /// <summary>
        /// The administrator is logged on by itself.
        /// </summary>
        public static ISecurityStrategyBase GetAutoLoginSecurity()
        {
            return new AutoLogonSecurity(AdminName, UserId(AdminName));
        }

        /// <summary>
        /// The same id for the same user name at every start.
        /// </summary>
        public static Guid UserId(string userName)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(userName.ToLowerInvariant())));
            }
        }
    }

    /// <summary>
    /// Logs on the user whose name is typed into the logon window; Cancel ends the logon.
    /// </summary>
    public class NamedLogonSecurity : ISecurityStrategyBase
    {
        public string UserName { get; private set; }
        public object UserId { get; private set; }
        public bool IsAuthenticated { get; private set; }

        public void Logon(IObjectSpace objectSpace)
        {
            using (Form form = new Form { Text = "Log On", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(300, 90), MinimizeBox = false, MaximizeBox = false })
            {
                TextBox name = new TextBox { Left = 10, Top = 12, Width = 280, Text = TigerSecurity.AdminName };
                Button ok = new Button { Text = "Log On", Left = 130, Top = 50, DialogResult = DialogResult.OK };
                Button cancel = new Button { Text = "Cancel", Left = 215, Top = 50, DialogResult = DialogResult.Cancel };
                form.Controls.AddRange(new Control[] { name, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK || string.IsNullOrWhiteSpace(name.Text))
                {
                    throw new UnauthorizedAccessException("The logon was cancelled.");
                }
                UserName = name.Text.Trim();
                UserId = TigerSecurity.UserId(UserName);
                IsAuthenticated = true;
            }
        }

        public void Logoff()
        {
            IsAuthenticated = false;
        }
    }
}
