// Stand-in for the XAF Windows Forms window (DevExpress.ExpressApp.Win.WinWindow) and its popup template (PopupForm).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Templates;

namespace DevExpress.ExpressApp.Win
{
    /// <summary>
    /// A window whose template is a Form: the form shows the window's view and actions; closing the
    /// form raises Closing (cancelable) and Closed, then the window is disposed with its view.
    /// </summary>
    public class WinWindow : Window
    {
        public WinWindow(XafApplication application, TemplateContext context, IEnumerable<Controller> controllers, bool isMain)
            : base(application, context, controllers, isMain)
        {
        }

        public event CancelEventHandler Closing;
        public event EventHandler Closed;

        public Form Form { get; private set; }

        public bool IsClosed { get; private set; }

        public override void SetTemplate(IFrameTemplate template)
        {
            if (Form != null)
            {
                Form.FormClosing -= Form_FormClosing;
                Form.FormClosed -= Form_FormClosed;
            }
            Form = template as Form;
            if (Form != null)
            {
                Form.FormClosing += Form_FormClosing;
                Form.FormClosed += Form_FormClosed;
            }
            UpdateCaption(View);
            base.SetTemplate(template);
        }

        /// <summary>
        /// The form takes the view's caption first, so that the view's controllers can change it.
        /// </summary>
        public override bool SetView(View view, Frame sourceFrame)
        {
            if (View != null)
            {
                View.CaptionChanged -= View_CaptionChanged;
            }
            if (view != null)
            {
                view.CaptionChanged -= View_CaptionChanged;
                view.CaptionChanged += View_CaptionChanged;
            }
            UpdateCaption(view);
            return base.SetView(view, sourceFrame);
        }

        /// <summary>
        /// Shows the form (not modal).
        /// </summary>
        public void Show()
        {
            if (Form != null && !Form.IsDisposed)
            {
                Form.Show();
            }
        }

        /// <summary>
        /// Shows the form as a modal dialog over the owner; the window is closed afterwards.
        /// </summary>
        public DialogResult ShowModal(IWin32Window owner)
        {
            if (Form == null || Form.IsDisposed)
            {
                return DialogResult.None;
            }
            DialogResult result = owner != null ? Form.ShowDialog(owner) : Form.ShowDialog();
            if (!IsClosed)
            {
                OnFormClosed();
            }
            Form.Dispose();
            return result;
        }

        /// <summary>
        /// Closes the form; false when a Closing handler cancelled it.
        /// </summary>
        public override bool Close()
        {
            if (Form != null && !Form.IsDisposed && !IsClosed)
            {
                Form.Close();
                return IsClosed;
            }
            if (!IsDisposed)
            {
                Dispose();
            }
            return true;
        }

        private void UpdateCaption(View view)
        {
            if (Form == null || Form.IsDisposed)
            {
                return;
            }
            string caption = IsMain ? (Application.Title ?? Application.ApplicationName) : (view != null ? view.Caption : null);
            if (!string.IsNullOrEmpty(caption))
            {
                Form.Text = caption;
            }
        }

        private void View_CaptionChanged(object sender, EventArgs e)
        {
            UpdateCaption((View)sender);
        }

        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Closing != null)
            {
                Closing(this, e);
            }
        }

        private void Form_FormClosed(object sender, FormClosedEventArgs e)
        {
            OnFormClosed();
        }

        private void OnFormClosed()
        {
            if (IsClosed)
            {
                return;
            }
            IsClosed = true;
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
            Dispose();
        }
    }
}

namespace DevExpress.ExpressApp.Win.Templates
{
    /// <summary>
    /// The template of popup windows (and of any window no CreateCustomTemplate handler gives one
    /// to): the view above a row of buttons for the available actions of the window's window
    /// controllers (a dialog's OK and Cancel).
    /// </summary>
    public class PopupForm : Form, IFrameTemplate
    {
        private readonly Panel viewSite;
        private readonly FlowLayoutPanel buttons;
        private readonly Label status;
        private List<ActionBase> actions = new List<ActionBase>();

        public PopupForm()
        {
            Size = new Size(560, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            viewSite = new Panel() { Name = "viewSite", Dock = DockStyle.Fill, Padding = new Padding(6) };
            buttons = new FlowLayoutPanel() { Name = "buttons", Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
            status = new Label() { Dock = DockStyle.Bottom, Height = 18, Visible = false };
            Controls.Add(viewSite);
            Controls.Add(status);
            Controls.Add(buttons);
        }

        public void SetActions(IEnumerable<ActionBase> newActions)
        {
            foreach (ActionBase action in actions)
            {
                action.Changed -= Action_Changed;
            }
            // This stub makes buttons only for simple actions of window controllers, whereas the
            // XAF popup template places actions in its action containers by their category,
            // whatever their kind or controller.
            actions = (newActions ?? new ActionBase[0]).Where(a => a is SimpleAction && a.Controller is WindowController).ToList();
            foreach (ActionBase action in actions)
            {
                action.Changed += Action_Changed;
            }
            UpdateButtons();
        }

        public void SetView(View view)
        {
            viewSite.Controls.Clear();
            if (view != null && !view.IsDisposed)
            {
                view.CreateControls();
                Control control = view.Control as Control;
                if (control != null)
                {
                    control.Dock = DockStyle.Fill;
                    viewSite.Controls.Add(control);
                }
            }
            UpdateButtons();
        }

        public void SetStatus(IEnumerable<string> statusMessages)
        {
            status.Text = string.Join("  ", statusMessages ?? new string[0]);
            status.Visible = status.Text.Length > 0;
        }

        private void Action_Changed(object sender, EventArgs e)
        {
            if (!IsDisposed)
            {
                UpdateButtons();
            }
        }

        private void UpdateButtons()
        {
            buttons.Controls.Clear();
            foreach (SimpleAction action in actions.OfType<SimpleAction>().Where(a => a.Available).Reverse())
            {
                SimpleAction current = action;
                Button button = new Button() { Name = action.Id, Text = action.Caption, AutoSize = true };
                button.Click += delegate { current.DoExecute(); };
                buttons.Controls.Add(button);
            }
        }
    }
}
