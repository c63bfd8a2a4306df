// Stand-in for the XAF Windows Forms show-view strategies: tabbed MDI, one window, a window per view; messages and flyouts.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.XtraBars.Docking2010.Views.WindowsUI;

namespace DevExpress.ExpressApp.Win
{
    /// <summary>
    /// What the Windows Forms strategies share: the open windows, modal windows, the flyout dialog,
    /// toast messages and closing all windows.
    /// </summary>
    public abstract class WinShowViewStrategyBase : ShowViewStrategyBase
    {
        protected List<WinWindow> windows = new List<WinWindow>();

        protected WinShowViewStrategyBase(XafApplication application)
            : base(application)
        {
        }

        /// <summary>
        /// True while CloseAllWindows closes the windows.
        /// </summary>
        public bool IsClosingAllWindows { get; private set; }

        public IList<WinWindow> Windows
        {
            get { return windows.AsReadOnly(); }
        }

        protected WinWindow MainWinWindow
        {
            get { return Application.MainWindow as WinWindow; }
        }

        /// <summary>
        /// The form dialogs open over: the active form of the application, else the main form.
        /// </summary>
        protected Form OwnerForm
        {
            get
            {
                Form active = Form.ActiveForm;
                if (active != null && active.Visible && !active.IsDisposed)
                {
                    return active;
                }
                WinWindow main = MainWinWindow;
                return main != null && main.Form != null && main.Form.Visible && !main.Form.IsDisposed ? main.Form : null;
            }
        }

        /// <summary>
        /// Gives the main window its template and shows it; the startup view is shown when the
        /// template is set (ShowNavigationItemController).
        /// </summary>
        protected internal virtual void ShowStartupWindow(WinWindow window, IFrameTemplate template)
        {
            window.SetTemplate(template);
            ShowWindow(window);
        }

        protected override void ShowViewCore(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            if (IsModal(parameters))
            {
                ShowModal(parameters, showViewSource);
            }
            else
            {
                ShowInWindow(parameters, showViewSource);
            }
        }

        /// <summary>
        /// Shows a view that is not modal, as the strategy does it.
        /// </summary>
        protected abstract void ShowInWindow(ShowViewParameters parameters, ShowViewSource showViewSource);

        protected static bool IsModal(ShowViewParameters parameters)
        {
            return parameters.TargetWindow == TargetWindow.NewModalWindow || parameters.Context == TemplateContext.PopupWindow
                || parameters.Context == TemplateContext.LookupWindow;
        }

        /// <summary>
        /// A new window (template from CreateCustomTemplate for the context) showing the view.
        /// </summary>
        protected WinWindow CreateViewWindow(ShowViewParameters parameters, TemplateContext context)
        {
            WinWindow window = (WinWindow)Application.CreateWindow(context, parameters.Controllers, false);
            WinApplication winApplication = Application as WinApplication;
            window.SetTemplate(winApplication != null ? winApplication.CreateTemplate(context) : new PopupForm());
            window.SetView(parameters.CreatedView);
            return window;
        }

        /// <summary>
        /// Shows the view in a modal window over the active form; returns when it is closed.
        /// </summary>
        protected void ShowModal(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            TemplateContext context = parameters.Context == TemplateContext.View || parameters.Context == TemplateContext.Undefined ? TemplateContext.PopupWindow : parameters.Context;
            Form owner = OwnerForm;
            WinWindow window = CreateViewWindow(parameters, context);
            window.Closing += Window_Closing;
            window.ShowModal(owner);
            window.Closing -= Window_Closing;
        }

        /// <summary>
        /// The open window that shows the same view (and, for a detail view, the same object).
        /// </summary>
        private WinWindow FindWindow(View view)
        {
            return windows.FirstOrDefault(w => !w.IsClosed && w.View != null && IsSameView(w.View, view));
        }

        /// <summary>
        /// When an open window already shows the view, that window is brought to the front and the new
        /// view is disposed.
        /// </summary>
        protected bool ActivateShownWindow(View view)
        {
            WinWindow existing = FindWindow(view);
            if (existing == null)
            {
                return false;
            }
            view.Dispose();
            ActivateForm(existing.Form);
            return true;
        }

        private static bool IsSameView(View shown, View view)
        {
            if (shown.Id != view.Id || shown.GetType() != view.GetType())
            {
                return false;
            }
            if (!(view is DetailView))
            {
                return true;
            }
            if (view.CurrentObject == null || shown.CurrentObject == null || view.ObjectSpace.IsNewObject(view.CurrentObject))
            {
                return false;
            }
            return Equals(view.ObjectSpace.GetKeyValue(view.CurrentObject), shown.ObjectSpace.GetKeyValue(shown.CurrentObject));
        }

        /// <summary>
        /// Shows a window not yet shown (watching its closing); brings a shown one to the front.
        /// </summary>
        protected virtual void ShowWindow(WinWindow window)
        {
            if (!windows.Contains(window))
            {
                window.Closing += Window_Closing;
                window.Closed += Window_Closed;
                windows.Add(window);
                window.Show();
            }
            else
            {
                ActivateForm(window.Form);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!e.Cancel)
            {
                OnWindowClosing((WinWindow)sender, e);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            WinWindow window = (WinWindow)sender;
            window.Closing -= Window_Closing;
            window.Closed -= Window_Closed;
            OnWindowClosed(window);
        }

        /// <summary>
        /// A window with unsaved changes asks whether to save them: Yes commits, No drops them,
        /// Cancel keeps the window open.
        /// </summary>
        protected virtual void OnWindowClosing(WinWindow window, CancelEventArgs e)
        {
            View view = window.View;
            if (view == null || view.ObjectSpace == null || view.ObjectSpace.IsDisposed || !view.ObjectSpace.IsModified || !view.IsRoot)
            {
                return;
            }
            ConfirmationResult answer = Application.AskConfirmation(ConfirmationType.NeedSaveChanges);
            if (answer == ConfirmationResult.Yes)
            {
                view.ObjectSpace.CommitChanges();
            }
            else if (answer == ConfirmationResult.Cancel)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The window is no longer open; when it is the main window, the others close too.
        /// </summary>
        protected virtual void OnWindowClosed(WinWindow window)
        {
            windows.Remove(window);
            if (window.IsMain && !IsClosingAllWindows)
            {
                foreach (WinWindow other in windows.ToList())
                {
                    other.Close();
                }
            }
        }

        protected void ActivateForm(Form form)
        {
            if (form == null || form.IsDisposed)
            {
                return;
            }
            if (form.WindowState == FormWindowState.Minimized)
            {
                form.WindowState = FormWindowState.Normal;
            }
            form.BringToFront();
            form.Activate();
        }

        /// <summary>
        /// Closes the other windows, then the main window; false (and stops) when one refuses.
        /// </summary>
        public override bool CloseAllWindows()
        {
            IsClosingAllWindows = true;
            try
            {
                WinWindow main = MainWinWindow;
                foreach (WinWindow window in windows.Where(w => w != main).Reverse().ToList())
                {
                    if (!window.Close())
                    {
                        return false;
                    }
                }
                return main == null || main.IsClosed || main.Close();
            }
            finally
            {
                IsClosingAllWindows = false;
            }
        }

        /// <summary>
        /// A modal flyout over the active form, coloured by the properties' back colour, with one
        /// button per command of the action; returns the command pressed.
        /// </summary>
        public DialogResult ShowFlyoutDialog(FlyoutAction flyoutAction, FlyoutProperties flyoutProperties)
        {
            return FlyoutDialog.Show(OwnerForm, flyoutAction, flyoutProperties ?? new FlyoutProperties());
        }

        /// <summary>
        /// Flyout: a flyout with OK (and Cancel when there is a cancel delegate). Toast and Alert:
        /// a notice at the bottom right of the screen that closes after Duration; clicking it runs
        /// the OK delegate.
        /// </summary>
        protected override void ShowMessageCore(MessageOptions options)
        {
            if (options.Win.Type == WinMessageType.Flyout)
            {
                List<DialogResult> commands = new List<DialogResult> { DialogResult.OK };
                if (options.CancelDelegate != null)
                {
                    commands.Add(DialogResult.Cancel);
                }
                FlyoutAction action = new FlyoutAction(commands.ToArray()) { Caption = options.Win.Caption, Description = options.Message };
                FlyoutProperties properties = new FlyoutProperties() { ShowCaption = !string.IsNullOrEmpty(options.Win.Caption), Style = FlyoutStyle.MessageBox };
                properties.Appearance.BackColor = MessageColor(options.Type);
                DialogResult result = ShowFlyoutDialog(action, properties);
                Action answer = result == DialogResult.OK ? options.OkDelegate : result == DialogResult.Cancel ? options.CancelDelegate : null;
                if (answer != null)
                {
                    answer();
                }
                return;
            }
            new ToastForm(options, MessageColor(options.Type)).Show();
        }

        private static Color MessageColor(InformationType type)
        {
            switch (type)
            {
                case InformationType.Success:
                    return Color.FromArgb(0x74, 0xC2, 0x95);
                case InformationType.Warning:
                    return Color.FromArgb(0xDB, 0xD2, 0x5E);
                case InformationType.Error:
                    return Color.FromArgb(0xD4, 0x83, 0xB2);
                default:
                    return Color.FromArgb(0xA1, 0xC5, 0xD1);
            }
        }

        /// <summary>
        /// A message that shows without taking the focus and closes by itself.
        /// </summary>
        private class ToastForm : Form
        {
            private readonly Timer timer;

            public ToastForm(MessageOptions options, Color backColor)
            {
                Name = "ToastForm";
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                TopMost = true;
                StartPosition = FormStartPosition.Manual;
                Size = new Size(320, 90);
                BackColor = backColor;
                Rectangle area = Screen.PrimaryScreen.WorkingArea;
                Location = new Point(area.Right - Width - 12, area.Bottom - Height - 12);
                Label caption = new Label() { Dock = DockStyle.Top, Height = 24, Text = options.Win.Caption, Font = new Font(Font, FontStyle.Bold), Padding = new Padding(8, 6, 8, 0) };
                Label text = new Label() { Dock = DockStyle.Fill, Text = options.Message, Padding = new Padding(8, 4, 8, 4) };
                Controls.Add(text);
                Controls.Add(caption);
                EventHandler click = delegate
                {
                    Close();
                    if (options.OkDelegate != null)
                    {
                        options.OkDelegate();
                    }
                };
                text.Click += click;
                caption.Click += click;
                timer = new Timer() { Interval = Math.Max(options.Duration, 500) };
                timer.Tick += delegate { Close(); };
                timer.Start();
            }

            protected override bool ShowWithoutActivation
            {
                get { return true; }
            }

            protected override void OnFormClosed(FormClosedEventArgs e)
            {
                timer.Dispose();
                base.OnFormClosed(e);
            }
        }
    }

    /// <summary>
    /// Tabbed MDI: the main form is an MDI container; each view opens as a child form of it (in
    /// tabbed mode filling the MDI area, the main template showing a tab per child); an open view
    /// is brought to the front instead of opened again; TargetWindow.Current from a child replaces
    /// the child's view.
    /// </summary>
    public class MdiShowViewStrategy : WinShowViewStrategyBase
    {
        public MdiShowViewStrategy(XafApplication application)
            : this(application, MdiMode.Tabbed)
        {
        }

        public MdiShowViewStrategy(XafApplication application, MdiMode mdiMode)
            : base(application)
        {
            MdiMode = mdiMode;
        }

        public MdiMode MdiMode { get; private set; }

        protected internal override void ShowStartupWindow(WinWindow window, IFrameTemplate template)
        {
            Form form = template as Form;
            if (form != null)
            {
                form.IsMdiContainer = true;
            }
            base.ShowStartupWindow(window, template);
        }

        protected override void ShowInWindow(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            WinWindow main = MainWinWindow;
            WinWindow source = showViewSource.SourceFrame as WinWindow;
            if (parameters.TargetWindow == TargetWindow.Current && source != null && source != main && !source.IsClosed)
            {
                source.SetView(parameters.CreatedView);
                return;
            }
            if (ActivateShownWindow(parameters.CreatedView))
            {
                return;
            }
            WinWindow child = CreateViewWindow(parameters, TemplateContext.View);
            if (main != null && main.Form != null && main.Form.IsMdiContainer && child.Form != null)
            {
                child.Form.MdiParent = main.Form;
                if (MdiMode == MdiMode.Tabbed)
                {
                    // A tab page: the child fills the MDI area, without a frame of its own.
                    child.Form.FormBorderStyle = FormBorderStyle.None;
                    child.Form.Dock = DockStyle.Fill;
                }
            }
            ShowWindow(child);
        }
    }

    /// <summary>
    /// One main window: a shown view replaces the main window's view (TargetWindow.Current from
    /// another window: that window's view); ShowViewInNewWindow opens a separate window.
    /// </summary>
    public class ShowInSingleWindowStrategy : WinShowViewStrategyBase
    {
        public ShowInSingleWindowStrategy(XafApplication application)
            : base(application)
        {
        }

        protected override void ShowInWindow(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            if (parameters.TargetWindow == TargetWindow.NewWindow)
            {
                ShowViewInNewWindow(parameters, showViewSource);
                return;
            }
            WinWindow source = showViewSource.SourceFrame as WinWindow;
            WinWindow target = parameters.TargetWindow == TargetWindow.Current && source != null && !source.IsClosed ? source : MainWinWindow;
            if (target == null)
            {
                ShowViewInNewWindow(parameters, showViewSource);
                return;
            }
            if (!CanReplaceView(target))
            {
                parameters.CreatedView.Dispose();
                return;
            }
            target.SetView(parameters.CreatedView);
        }

        /// <summary>
        /// Shows the view in a window of its own (modal for TargetWindow.NewModalWindow).
        /// </summary>
        public void ShowViewInNewWindow(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            if (IsModal(parameters))
            {
                ShowModal(parameters, showViewSource);
                return;
            }
            if (ActivateShownWindow(parameters.CreatedView))
            {
                return;
            }
            ShowWindow(CreateViewWindow(parameters, TemplateContext.View));
        }

        /// <summary>
        /// Unsaved changes of the view being replaced are saved or dropped as the user answers;
        /// Cancel keeps it.
        /// </summary>
        private bool CanReplaceView(WinWindow target)
        {
            View current = target.View;
            if (current == null || current.ObjectSpace == null || current.ObjectSpace.IsDisposed || !current.IsRoot || !current.ObjectSpace.IsModified)
            {
                return true;
            }
            ConfirmationResult answer = Application.AskConfirmation(ConfirmationType.NeedSaveChanges);
            if (answer == ConfirmationResult.Yes)
            {
                current.ObjectSpace.CommitChanges();
            }
            return answer != ConfirmationResult.Cancel;
        }
    }

    /// <summary>
    /// A window per view: the startup view fills the main window; every other view opens in a new
    /// window (explorers for list views, inspectors for detail views), an open view is brought to
    /// the front, and TargetWindow.Current replaces the view of the window it came from.
    /// </summary>
    public class ShowInMultipleWindowsStrategy : WinShowViewStrategyBase
    {
        public ShowInMultipleWindowsStrategy(XafApplication application)
            : base(application)
        {
            Explorers = new List<WinWindow>();
            Inspectors = new List<WinWindow>();
        }

        public IList<WinWindow> Explorers { get; private set; }
        public IList<WinWindow> Inspectors { get; private set; }

        protected override void ShowInWindow(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            WinWindow main = MainWinWindow;
            WinWindow source = showViewSource.SourceFrame as WinWindow;
            if (parameters.TargetWindow == TargetWindow.Current && source != null && !source.IsClosed)
            {
                source.SetView(parameters.CreatedView);
                return;
            }
            if (main != null && !main.IsClosed && main.View == null)
            {
                main.SetView(parameters.CreatedView);
                return;
            }
            if (ActivateShownWindow(parameters.CreatedView))
            {
                return;
            }
            ShowWindow(CreateViewWindow(parameters, TemplateContext.View));
        }

        protected override void ShowWindow(WinWindow window)
        {
            if (!windows.Contains(window))
            {
                (IsExplorer(window) ? Explorers : Inspectors).Add(window);
            }
            base.ShowWindow(window);
        }

        /// <summary>
        /// The main window and windows of list views are explorers; the others are inspectors.
        /// </summary>
        protected bool IsExplorer(WinWindow window)
        {
            return window.IsMain || window.View is ListView;
        }

        protected override void OnWindowClosed(WinWindow window)
        {
            Explorers.Remove(window);
            Inspectors.Remove(window);
            base.OnWindowClosed(window);
        }
    }
}
