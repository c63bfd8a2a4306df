// Stand-in for the DevExpress SplashScreenManager: shows a small wait form without blocking, and closes it; a message
// box or window shown while it is up comes in front of it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraSplashScreen
{
    public static class SplashScreenManager
    {
        private static Form splashForm;
        private static Form defaultWaitForm;

        /// <summary>
        /// useFadeIn and useFadeOut are ignored, so the form appears and closes at once. It also
        /// runs on the calling thread, not on the separate thread DevExpress gives splash forms.
        /// </summary>
        public static void ShowForm(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut)
        {
            CloseForm();
            splashForm = (Form)Activator.CreateInstance(splashFormType);
            Display(splashForm, parentForm);
        }

        public static void ShowForm(Type splashFormType, bool useFadeIn, bool useFadeOut)
        {
            ShowForm(null, splashFormType, useFadeIn, useFadeOut);
        }

        public static void CloseForm()
        {
            Close(splashForm);
            splashForm = null;
        }

        public static void ShowDefaultWaitForm(string caption, string description)
        {
            CloseDefaultWaitForm();
            defaultWaitForm = CreateWaitForm(caption, description);
            Display(defaultWaitForm, Form.ActiveForm);
        }

        public static void CloseDefaultWaitForm()
        {
            Close(defaultWaitForm);
            defaultWaitForm = null;
        }

        private static void Display(Form form, Form parentForm)
        {
            form.ShowInTaskbar = false;
            if (parentForm != null && parentForm.Visible)
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(parentForm.Left + (parentForm.Width - form.Width) / 2, parentForm.Top + (parentForm.Height - form.Height) / 2);
            }
            else
            {
                form.StartPosition = FormStartPosition.CenterScreen;
            }
            form.Show();
            // The caller keeps the thread busy while the form is up, so it is painted now.
            form.Refresh();
        }

        private static void Close(Form form)
        {
            if (form != null && !form.IsDisposed)
            {
                form.Close();
                form.Dispose();
            }
        }

        private static Form CreateWaitForm(string caption, string description)
        {
            Form form = new Form()
            {
                FormBorderStyle = FormBorderStyle.FixedSingle,
                ControlBox = false,
                Text = string.Empty,
                ClientSize = new Size(280, 70)
            };
            Label captionLabel = new Label() { Text = caption, Dock = DockStyle.Top, Height = 28, Padding = new Padding(12, 8, 12, 0) };
            captionLabel.Font = new Font(captionLabel.Font, FontStyle.Bold);
            Label descriptionLabel = new Label() { Text = description, Dock = DockStyle.Fill, Padding = new Padding(12, 4, 12, 0) };
            form.Controls.Add(descriptionLabel);
            form.Controls.Add(captionLabel);
            return form;
        }
    }
}
