// Stand-in for the XAF Windows Forms application (DevExpress.ExpressApp.Win.WinApplication): windows, templates, the message loop.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Win.Core.ModelEditor;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Win.Templates;

namespace DevExpress.ExpressApp.Win
{
    /// <summary>
    /// Start() logs on, shows the main window (its template from CreateCustomTemplate) and runs the
    /// message loop until the main window closes; Exit() closes it.
    /// </summary>
    public class WinApplication : XafApplication, ISupportInitialize
    {
        private ApplicationContext messageLoop;
        private Timer loopWatch;

        public WinApplication()
        {
            Languages = new List<string>();
        }

        public event EventHandler<CreateCustomTemplateEventArgs> CreateCustomTemplate;
        public event EventHandler<CreateCustomObjectSpaceProviderEventArgs> CreateCustomObjectSpaceProvider;
        public event EventHandler<CustomCheckCompatibilityEventArgs> CustomCheckCompatibility;
        public event EventHandler<DatabaseVersionMismatchEventArgs> DatabaseVersionMismatch;
        public event EventHandler<CustomizeLanguagesListEventArgs> CustomizeLanguagesList;

        public bool UseOldTemplates { get; set; }
        public ISplash SplashScreen { get; set; }

        /// <summary>
        /// The languages the application offers: the default one and those CustomizeLanguagesList adds.
        /// </summary>
        public IList<string> Languages { get; private set; }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        /// <summary>
        /// Shows the splash screen (when set) and sets up; the show-view strategy is then made by
        /// CreateShowViewStrategy(), which can read the model.
        /// </summary>
        public override void Setup()
        {
            if (IsSetup)
            {
                return;
            }
            StartSplash();
            base.Setup();
            Languages.Clear();
            Languages.Add("en-US");
            if (CustomizeLanguagesList != null)
            {
                CustomizeLanguagesList(this, new CustomizeLanguagesListEventArgs(Languages));
            }
            ShowViewStrategy = CreateShowViewStrategy();
        }

        /// <summary>
        /// Logs on (raising LoggedOn), shows the startup window and runs the message loop until the
        /// main window is closed or Exit() is called.
        /// </summary>
        public override void Start()
        {
            try
            {
                base.Start();
            }
            finally
            {
                StopSplash();
            }
            ShowStartupWindow();
            RunMessageLoop();
        }

        /// <summary>
        /// Saves the model and closes the main window, which ends the message loop (unless a
        /// window refused to close).
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            WinWindow main = MainWindow as WinWindow;
            if (main == null || main.IsClosed)
            {
                ExitMessageLoop();
            }
        }

        /// <summary>
        /// Creates the main window with the template for TemplateContext.ApplicationWindow (its
        /// window controllers are active) and shows it with the startup view.
        /// </summary>
        public virtual void ShowStartupWindow()
        {
            WinWindow window = (WinWindow)CreateWindow(TemplateContext.ApplicationWindow, null, true);
            MainWindow = window;
            IFrameTemplate template = CreateTemplate(TemplateContext.ApplicationWindow);
            window.Closed += MainWindow_Closed;
            WinShowViewStrategyBase strategy = ShowViewStrategy as WinShowViewStrategyBase;
            if (strategy != null)
            {
                strategy.ShowStartupWindow(window, template);
            }
            else
            {
                window.SetTemplate(template);
                window.Show();
            }
        }

        /// <summary>
        /// The template a handler of CreateCustomTemplate gives for the context, else a PopupForm.
        /// </summary>
        public IFrameTemplate CreateTemplate(TemplateContext context)
        {
            CreateCustomTemplateEventArgs args = new CreateCustomTemplateEventArgs(this, context);
            if (CreateCustomTemplate != null)
            {
                CreateCustomTemplate(this, args);
            }
            return args.Template ?? new PopupForm();
        }

        /// <summary>
        /// A model editor window over the application model; its changes go into the user layer.
        /// </summary>
        public Form CreateModelEditorForm()
        {
            return new ModelEditorForm(Model);
        }

        protected override Window CreateWindowCore(TemplateContext context, List<Controller> controllers, bool isMain)
        {
            return new WinWindow(this, context, controllers, isMain);
        }

        /// <summary>
        /// By the model's UIType: tabbed MDI, one window, or a window per view.
        /// </summary>
        protected override ShowViewStrategyBase CreateShowViewStrategy()
        {
            IModelOptionsWin options = Model == null ? null : Model.Options as IModelOptionsWin;
            UIType uiType = options == null ? UIType.TabbedMDI : options.UIType;
            switch (uiType)
            {
                case UIType.SingleWindowSDI:
                    return new ShowInSingleWindowStrategy(this);
                case UIType.MultipleWindowSDI:
                    return new ShowInMultipleWindowsStrategy(this);
                case UIType.StandardMDI:
                    return new MdiShowViewStrategy(this, MdiMode.Standard);
                default:
                    return new MdiShowViewStrategy(this, MdiMode.Tabbed);
            }
        }

        protected override ModelOptions CreateModelOptions()
        {
            return new ModelOptionsWin();
        }

        protected override ModelRootNavigationItems CreateModelRootNavigationItems()
        {
            return new ModelRootNavigationItemsWin();
        }

        protected override void OnCreateCustomObjectSpaceProvider(CreateCustomObjectSpaceProviderEventArgs args)
        {
            base.OnCreateCustomObjectSpaceProvider(args);
            if (CreateCustomObjectSpaceProvider != null)
            {
                CreateCustomObjectSpaceProvider(this, args);
            }
        }

        protected override void OnCustomCheckCompatibility(CustomCheckCompatibilityEventArgs args)
        {
            base.OnCustomCheckCompatibility(args);
            if (CustomCheckCompatibility != null)
            {
                CustomCheckCompatibility(this, args);
            }
        }

        /// <summary>
        /// Unless CustomCheckCompatibility handles it: with DatabaseUpdateMode.Never a
        /// DatabaseVersionMismatch handler decides (unhandled, the start fails); otherwise the
        /// database is updated.
        /// </summary>
        protected override void CheckCompatibility()
        {
            if (DatabaseUpdateMode != DatabaseUpdateMode.Never)
            {
                base.CheckCompatibility();
                return;
            }
            CustomCheckCompatibilityEventArgs args = new CustomCheckCompatibilityEventArgs();
            OnCustomCheckCompatibility(args);
            if (args.Handled || ObjectSpaceProvider == null)
            {
                return;
            }
            DatabaseVersionMismatchEventArgs mismatch = new DatabaseVersionMismatchEventArgs(new DatabaseUpdater(this));
            if (DatabaseVersionMismatch != null)
            {
                DatabaseVersionMismatch(this, mismatch);
            }
            if (!mismatch.Handled)
            {
                throw new InvalidOperationException("The database is not updated: DatabaseUpdateMode is Never and no DatabaseVersionMismatch handler updated it.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopSplash();
                WinWindow main = MainWindow as WinWindow;
                if (main != null && main.Form != null && !main.Form.IsDisposed)
                {
                    main.Closed -= MainWindow_Closed;
                    main.Close();
                }
            }
            base.Dispose(disposing);
        }

        private void StartSplash()
        {
            if (SplashScreen != null && !SplashScreen.IsStarted)
            {
                SplashScreen.Start();
            }
        }

        private void StopSplash()
        {
            if (SplashScreen != null && SplashScreen.IsStarted)
            {
                SplashScreen.Stop();
            }
        }

        private void RunMessageLoop()
        {
            WinWindow main = MainWindow as WinWindow;
            if (main == null || main.Form == null || main.Form.IsDisposed || messageLoop != null)
            {
                return;
            }
            messageLoop = new ApplicationContext();
            // The loop also ends when no window is left open (CloseAllWindows without a new
            // startup window).
            loopWatch = new Timer() { Interval = 500 };
            loopWatch.Tick += delegate
            {
                if (System.Windows.Forms.Application.OpenForms.Count == 0)
                {
                    ExitMessageLoop();
                }
            };
            loopWatch.Start();
            // An error in an event handler is shown and the program goes on.
            System.Windows.Forms.Application.ThreadException -= ShowError;
            System.Windows.Forms.Application.ThreadException += ShowError;
            try
            {
                System.Windows.Forms.Application.Run(messageLoop);
            }
            finally
            {
                loopWatch.Dispose();
                loopWatch = null;
                messageLoop = null;
            }
        }

        private static void ShowError(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            XtraEditors.XtraMessageBox.Show(e.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void ExitMessageLoop()
        {
            // Once only: each ExitThread posts a quit, and a second one would end the next loop at once.
            if (messageLoop != null)
            {
                messageLoop.ExitThread();
                messageLoop = null;
            }
        }

        /// <summary>
        /// Closing the main window ends the loop, except while the strategy closes all windows
        /// (the model editor shows a new main window afterwards).
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            WinWindow window = (WinWindow)sender;
            window.Closed -= MainWindow_Closed;
            WinShowViewStrategyBase strategy = ShowViewStrategy as WinShowViewStrategyBase;
            if (strategy == null || !strategy.IsClosingAllWindows)
            {
                ExitMessageLoop();
            }
        }
    }
}

namespace DevExpress.ExpressApp.Win.SystemModule
{
    using DevExpress.ExpressApp.Model;
    using DevExpress.XtraBars.Ribbon;

    /// <summary>
    /// The model's Options with the Windows Forms options. These are set by code at each start, so
    /// they are not recorded as user differences.
    /// </summary>
    public class ModelOptionsWin : ModelOptions, IModelOptionsWin
    {
        public ModelOptionsWin()
        {
            UIType = UIType.TabbedMDI;
        }

        public RibbonFormStyle FormStyle { get; set; }
        public UIType UIType { get; set; }
    }

    /// <summary>
    /// The root navigation items with the style of their root groups (set by code at each start).
    /// </summary>
    public class ModelRootNavigationItemsWin : ModelRootNavigationItems, IModelRootGroupsStyle
    {
        public DevExpress.ExpressApp.Win.Templates.Navigation.RootGroupsStyle RootGroupsStyle { get; set; }
    }
}
