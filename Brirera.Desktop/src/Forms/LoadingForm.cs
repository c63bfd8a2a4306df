using System.Drawing;
using System.Windows.Forms;

namespace Brirera.Desktop.Forms
{
    /// <summary>
    /// Small wait window shown over the main window while the program is busy.
    /// </summary>
    public class LoadingForm : Form
    {
        public LoadingForm()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            Text = string.Empty;
            ClientSize = new Size(240, 60);
            StartPosition = FormStartPosition.CenterScreen;

            Label loading = new Label()
            {
                Dock = DockStyle.Fill,
                Text = "Loading...",
                TextAlign = ContentAlignment.MiddleCenter
            };
            loading.Font = new Font(loading.Font.FontFamily, 12f);
            Controls.Add(loading);
        }
    }
}
