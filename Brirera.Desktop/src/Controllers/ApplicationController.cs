/*
 * Connects the desktop program to the base XAF application controller and exposes it through
 * IApplication, the dialog and data interfaces. The explicit IApplication members forward to the
 * base-class members of the same name, so callers that hold the interface read and write the same
 * state. Startup runs in a set order. One InitializeStartup overload sets Config, Customizeable or
 * Test and then calls the base. StartApplication creates the WinApplication and then the
 * notification service before the base start. The dialog service is built on first use from the
 * main window. The application title and splash image are read from the ISoftware item registered
 * in TypeRepository.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using DevExpress.Xpo;

using Brirera.Desktop.Helper;
using DevExpress.ExpressApp;
using QuabeRa.Utils;
using QuabeRa.Utils.Repository;
using QuabeRa.Utils.Extensions;

using QuabeRa.Core.Settings;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Interfaces;
using QuabeRa.Data.Interfaces;
using DevExpress.ExpressApp.Win;
using QuabeRa.ModuleBase.Services;
using QuabeRa.Modules.Controls.Services;
using QuabeRa.ModuleBase;
using DevExpress.ExpressApp.Xpo;
using QuabeRa.ModuleBase.Interfaces;
using QuabeRa.Utils.Attributes;
using QuabeRa.ModuleBase.Extensions;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.DataBuilder.Interfaces;

namespace Brirera.Desktop.Controllers
{
    [Singleton]
    public class ApplicationController : XafApplicationControllerBase, IDataApplication, IApplication, IShowDialog, IApplicationObjectSpace
    {
        /// <summary>
        /// The field is initialized eagerly, so Instance returns this one object on each access;
        /// `new` hides the base class's Instance member of the same name.
        /// </summary>
        static ApplicationController instance = new ApplicationController();
        public new static IApplication Instance
        {
            get
            {
                if (instance == null)
                    instance = new ApplicationController();
                return instance;
            }
        }

        /// <summary>
        /// Stays null until StartApplication(WinApplication) runs, which is why OnDispose checks it
        /// before disposing.
        /// </summary>
        protected AppNotificationService NotificationService;

        #region IApplication

        /// <summary>
        /// Each member in this region only forwards to the base-class member, so reads and writes
        /// through IApplication change the same state as direct calls.
        /// </summary>
        WinApplication IApplication.Application
        {
            get { return Application; }
        }

        Form IApplication.MainForm
        {
            get { return MainForm; }
        }

        bool IApplication.Customizeable
        {
            get { return Customizeable; }
        }

        bool IApplication.Test
        {
            get
            {
                return Test;
            }
            set
            {
                Test = value;
            }
        }

        bool IApplication.SoftwareUpgraded
        {
            get
            {
                return SoftwareUpgraded;
            }
            set
            {
                SoftwareUpgraded = value;
            }
        }

        bool IApplication.IsFormOpen(string title)
        {
            return IsFormOpen(title);
        }

        bool IApplication.ExitApp
        {
            get
            {
                return ExitApp;
            }
            set
            {
                ExitApp = value;
            }
        }

        object IApplication.ShowDetailView(Type objectType, string title)
        {
            return ShowDetailView(objectType, title);
        }

        object IApplication.ShowDetailView(Type objectType, object key, string title)
        {
            return ShowDetailView(objectType, key, title);
        }

        void IApplication.ShowDetailView(IObjectSpace os, object obj, string title)
        {
            ShowDetailView(os, obj, title);
        }

        object IApplication.ShowDetailPopup(Type objectType, string title, bool saveOnOk)
        {
            return ShowDetailPopup(objectType, title, saveOnOk);
        }

        object IApplication.ShowDetailPopup(Type objectType, object key, string title, bool saveOnOk)
        {
            return ShowDetailPopup(objectType, key, title, saveOnOk);
        }

        object IApplication.ShowDetailPopup(Type objectType, Action ok, Action cancel, string title, bool saveOnOk)
        {
            return ShowDetailPopup(objectType, ok, cancel, title, saveOnOk);
        }

        object IApplication.ShowDetailPopup(Type objectType, object key, Action ok, Action cancel, string title, bool saveOnOk)
        {
            return ShowDetailPopup(objectType, key, ok, cancel, title, saveOnOk);
        }

        bool IApplication.ShowDetailPopup(IObjectSpace os, object detailObject, string title, bool saveOnOk)
        {
            return ShowDetailPopup(os, detailObject, title, saveOnOk);
        }

        void IApplication.ShowDetailPopup(IObjectSpace os, object detailObject, Action ok, Action cancel, string title, bool saveOnOk)
        {
            ShowDetailPopup(os, detailObject, ok, cancel, title, saveOnOk);
        }

        void IApplication.ShowListView(Type objectType)
        {
            ShowListView(objectType);
        }

        #endregion

        /// <summary>
        /// Captured once per instance, when the object is constructed, from the executable's
        /// folder.
        /// </summary>
        protected string StartupPath = System.Windows.Forms.Application.StartupPath;

        /// <summary>
        /// Test and ExitApp start false; the InitializeStartup(SoftwareSetting) overload may later
        /// overwrite Test.
        /// </summary>
        public ApplicationController()
        {
            Test = false;
            ExitApp = false;
        }

        /// <summary>
        /// Looked up in TypeRepository on every read and not cached, so ISoftware must be
        /// registered before the name is first needed.
        /// </summary>
        public override string ApplicationName
        {
            get
            {
                return TypeRepository.GetItem<ISoftware>().Software.SoftwareTitle;
            }
        }

        public SoftwareNameType Version { get; protected set; }

        public ISoftwareConfiguration Config { get; set; }

        public Image SplashImage
        {
            get
            {
                return TypeRepository.GetItem<ISoftware>().Software.ImageSplashScreen.ToImage();
            }
        }

        /// <summary>
        /// Forces Customizeable off and leaves Config and Test as they were before calling the base
        /// startup.
        /// </summary>
        public override bool InitializeStartup()
        {
            Customizeable = false;

            return base.InitializeStartup();
        }

        /// <summary>
        /// A null settings object throws before any state is changed; Config is resolved through
        /// TypeRepository with settings.Datalocation, and the flags are copied before the base
        /// startup so it sees them.
        /// </summary>
        public bool InitializeStartup(SoftwareSetting settings)
        {
            if (settings == null)
            {
                throw new Exception("Database was not found");
            }

            Config = TypeRepository.GetItem<ISoftwareConfiguration>(settings.Datalocation);
            Customizeable = settings.CanCustomize;
            Test = settings.Test;

            return base.InitializeStartup();
        }

        /// <summary>
        /// Sets only Config; Customizeable and Test keep whatever values they already had.
        /// </summary>
        public bool InitializeStartup(ISoftwareConfiguration config)
        {
            Config = config;
            return base.InitializeStartup();
        }


        public override void StartApplication()
        {
            // The Application field is assigned here, before the overload below builds the
            // notification service from it.
            Application = new LocalWinApplication();
            StartApplication(Application);
        }

        protected override void StartApplication(WinApplication app)
        {
            // Built from the Application field rather than the app parameter; on the path from
            // StartApplication() these are the same object.
            NotificationService = new AppNotificationService(Application);

            base.StartApplication(app);
        }
        
        public void ShowModel()
        {
            // If the application type does not implement IApplicationModel, this call does
            // nothing.
            if(Application.GetType().ImplementsInterface(typeof(IApplicationModel)))
                ((IApplicationModel)Application).ShowModelEditor();
        }

        public void SaveModelChanges()
        {
            Application.SaveModelChanges();
        }

        IShowDialogService dialogService;
        /// <summary>
        /// Created on first access from the main window's template, so it must not be read before
        /// the main window exists and its template is a Form, or the cast fails; later reads reuse
        /// the same service.
        /// </summary>
        public IShowDialogService DialogService
        {
            get
            {
                if (dialogService == null)
                {
                    dialogService = new DialogService((Form)Application.MainWindow.Template);
                }
                return dialogService;
            }
        }

        /// <summary>
        /// Reading DialogService here may create the service on this first use.
        /// </summary>
        public DialogResult ShowDialog(UserControl control)
        {
            return DialogService.ShowDialog(control);
        }

        public void CloseDialog()
        {
            DialogService.CloseDialog();
        }

        public bool IsTestMode()
        {
            return TestModeCheck();
        }

        /// <summary>
        /// Always reports that sharing is not available.
        /// </summary>
        public bool CanShare()
        {
            return false;
        }

        /// <summary>
        /// Test mode depends only on whether "brirera.exe" exists in the startup folder, and not on
        /// the settings flag.
        /// </summary>
        public static bool TestModeCheck()
        {
            if (File.Exists(Path.Combine(System.Windows.Forms.Application.StartupPath, "brirera.exe")))
            {
                return true;
            }
            else
            {
                return false;
            }            
        }

        protected override void SetSplashScreen()
        {
            SoftwareObject software = TypeRepository.GetItem<ISoftware>().Software;
            // With no splash image on the software object, this override sets no splash screen.
            if (software.ImageSplashScreen != null)
            {
                SetSplashScreen(software.ImageSplashScreen.ToImage());
            }
        }

        protected override void OnDispose()
        {
            if(NotificationService!=null)
            {
                NotificationService.Dispose();
            }

            // The notification service is disposed before the base class runs its own disposal.
            base.OnDispose();
        }

    }
}
