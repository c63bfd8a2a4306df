// Stand-in for the QuabeRa splash screen (the software's splash image while the program starts).
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ExpressApp.Win;
using QuabeRa.Utils.Extensions;

namespace QuabeRa.Core.Providers
{
    /// <summary>
    /// A borderless window in the middle of the screen with the splash image and a status line.
    /// </summary>
    public class TigerSplashScreen : ISplash
    {
        private readonly Image image;
        private Form form;
        private Label status;

        public TigerSplashScreen(byte[] imageSplashScreen)
        {
            image = imageSplashScreen.ToImage();
        }

        public bool IsStarted
        {
            get { return form != null; }
        }

        public void Start()
        {
            if (form != null)
            {
                return;
            }
            Size size = image != null ? image.Size : new Size(400, 240);
            form = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, ShowInTaskbar = false, TopMost = true, ClientSize = new Size(size.Width, size.Height + 24), Text = "Splash" };
            status = new Label { Dock = DockStyle.Bottom, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
            form.Controls.Add(new PictureBox { Dock = DockStyle.Fill, Image = image, SizeMode = PictureBoxSizeMode.Zoom });
            form.Controls.Add(status);
            form.Show();
            Application.DoEvents();
        }

        public void Stop()
        {
            if (form != null)
            {
                form.Close();
                form.Dispose();
                form = null;
            }
        }

        public void SetDisplayText(string displayText)
        {
            if (status != null)
            {
                status.Text = displayText;
                Application.DoEvents();
            }
        }
    }
}
