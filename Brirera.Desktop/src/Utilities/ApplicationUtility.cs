/*
 * Serves as the desktop program's single application object: it prepares the data file and the
 * generated classes, then builds and starts the XAF WinApplication, and afterwards hands out
 * object spaces, notifications and shutdown. One of the InitializeStartup overloads must run
 * before StartApplication, because it creates the DatabaseService that StartApplication reads.
 * StartApplication creates the WinApplication, offers pending module updates, sets title, splash
 * screen and security, then calls Setup and Start. RepairDatabase and RestoreDatabase only set a
 * flag and close the application. Dispose releases the data service and the shared connection
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Xpo;
using QuabeRa.Core.Singletons;
using QuabeRa.Core.Helpers;
using QuabeRa.Core.Interfaces;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Settings;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Helpers.Builders;
using QuabeRa.Core.Providers;

using DevExpress.Persistent.BaseImpl;
using QuabeRa.Utils;
using DevExpress.ExpressApp.SystemModule;
using Brirera.Desktop.Builder;
using QuabeRa.Security;
using QuabeRa.Utils.Attributes;
using QuabeRa.Utils.Interfaces;
using DevExpress.ExpressApp.Security;
using Brirera.Desktop.Services;
using Brirera.Desktop.Module.Providers;
using Brirera.Desktop.Controllers;
using DevExpress.ExpressApp.Utils;
using Brirera.Desktop.Interfaces;
using IApplication = QuabeRa.Core.Interfaces.IApplication;
using QuabeRa.Core;
using QuabeRa.Data;
using DevExpress.XtraEditors;
using Brirera.Desktop.Forms;
using QuabeRa.Utils.Extensions;
using QuabeRa.Data.Interfaces;


namespace Brirera.Desktop.Utilities
{
    [Singleton]
	public class ApplicationUtility : IApplication, IDisposable, IApplicationObjectSpace
    {
        /// <summary>
        /// Created as soon as the class is first used, so the constructor's type registration runs
        /// then, and Instance normally returns this object without building another.
        /// </summary>
        static ApplicationUtility instance = new ApplicationUtility();
        /// <summary>
        /// Created by whichever InitializeStartup overload runs; StartApplication and Dispose read
        /// it, so StartApplication fails with a NullReferenceException if neither overload ran
        /// first.
        /// </summary>
        protected DatabaseService dataService;

        #region Properties

        public static IApplication Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ApplicationUtility();
                }
                return instance;
            }
        }

        /// <summary>
        /// Set by RepairDatabase or by a successful RepairDataFile, and cleared again once deleted
        /// records have been purged during InitializeStartup.
        /// </summary>
        public bool IsDatabaseRepair { get; protected set; }
        public bool IsDatabaseRestore { get; protected set; }

        #endregion Properties

        #region Fields

        protected string startupPath = System.Windows.Forms.Application.StartupPath;
        #endregion Fields

        #region Constructors and Destructors
        /// <summary>
        /// XPO types are registered with ClassRegistrationHelper before the types info is forced to
        /// initialize, and every flag starts false so a new instance begins in normal mode.
        /// </summary>
        public ApplicationUtility()
		{
			ClassRegistrationHelper.Register(XpoTypesInfoHelper.GetTypesInfo());

            IsDatabaseRepair = false;
            IsDatabaseRestore = false;
            Test = false;
            ExitApp = false;

            XpoTypesInfoHelper.ForceInitialize();
		}

        #endregion Constructors and Destructors
        #region Properties (Interface)

        /// <summary>
        /// Read from the ISoftware entry on each access, so it follows whatever software object
        /// TypeRepository currently holds.
        /// </summary>
        public string ApplicationName
	    {
	        get
	        {
                return TypeRepository.GetItem<ISoftware>().Software.SoftwareTitle;
            }
        }
	    public WinApplication Application { get; protected set; }
        public bool Test { get; set; }
	    public string ImageLocation { get; protected set; }
	    public bool Customizeable { get; protected set; }
	    public string DataLocation { get; set; }
	    public bool ExitApp { get; set; }
	    public SoftwareNameType Version { get; protected set; }

        #endregion Properties (Interface)
        #region Methods (Interface)

        /// <summary>
        /// Default path: DatabaseService finds the data file itself and applies a pending software
        /// update, images come from the images folder beside the executable, and customization is
        /// off. The purge below runs only if IsDatabaseRepair was already set on this instance, for
        /// example by RepairDatabase.
        /// </summary>
        public virtual bool InitializeStartup()
	    {
            dataService = new DatabaseService();
            DataLocation = dataService.DataLocation;
            if (dataService.UpdateAvailable)
            {
                dataService.UpdateSoftware();
            }

            ImageLocation = Path.Combine(System.Windows.Forms.Application.StartupPath, "images");
            Customizeable = false;

            SetFormatOptions();
            CreateClasses();

            if (IsDatabaseRepair)
            {
                DatabaseService.PurgeDeleted(DataLocation);
                IsDatabaseRepair = false;
            }

            return true;
	    }

        public bool InitializeStartup(SoftwareSetting settings)
	    {

            if (settings == null)
            {
                // A null settings object is treated as a missing database and stops startup with a
                // plain Exception.
                throw new Exception("Database was not found");
            }

            DataLocation = settings.Datalocation;
            ImageLocation = settings.ImageLocation;
            Customizeable = settings.CanCustomize;
            Test = settings.Test;

            if (settings.RestoreDatabase)
            {
                // The file named backup.bkp3 is restored into the configured data location before
                // the data service below opens it.
                DatabaseService.RestoreDataFile("backup.bkp3", settings.Datalocation);
                IsDatabaseRestore = false;
            }

            if (settings.RepairDatabase)
            {
                // The flag takes the result of RepairDataFile, so deleted records are purged
                // further down only when the repair reports success.
                IsDatabaseRepair = DatabaseService.RepairDataFile(settings.Datalocation);
            }

            // Built after any restore or repair, so the service opens the data file in its final
            // state; the service of the previous start stops answering events first.
            if (dataService != null)
            {
                dataService.Dispose();
            }
            dataService = new DatabaseService(DataLocation);

            SetFormatOptions();
            CreateClasses();

            if (IsDatabaseRepair)
            {
                DatabaseService.PurgeDeleted(DataLocation);
                IsDatabaseRepair = false;
            }

            return true;
	    }

        /// <summary>
        /// Only modules already present once the LocalWinApplication constructor returns are
        /// offered to the data service, and only when it reports an update.
        /// </summary>
        public void StartApplication()
        {
            Application = new LocalWinApplication();

            // Check to see if the Modules need updates
            if (dataService.UpdateAvailable)
            {
                foreach (var module in Application.Modules)
                {
                    if (module.GetType().InheritsOrImplements(typeof(IUpdateModuleDataService)))
                    {
                        dataService.UpdateModule((IUpdateModuleDataService)module);
                    }
                }
            }

            StartApplication(Application);
        }

        /// <summary>
        /// The connection, title, splash screen and security are all assigned before Setup, and
        /// Setup runs before Start. Any exception in these steps goes to the registered
        /// IExceptionHandler and the method then returns normally, so a caller cannot tell a failed
        /// start from a successful one.
        /// </summary>
        private void StartApplication(XafApplication application)
        {
            // The cast throws InvalidCastException for an XafApplication that is not a
            // WinApplication; the only caller passes a LocalWinApplication.
            Application = (WinApplication)application;
            Application.Connection = DefaultConnectionManager.Instance.Connection.GetConnection();

            try
            {
                SoftwareObject software = TypeRepository.GetItem<ISoftware>().Software;

                SetTitle(software.SoftwareTitle);
                SetSplashScreen(software);
                SetTemplates();
                SetSecurity(software);

                Application.Setup();

                Application.Start();
            }
            catch (Exception e)
            {
                TypeRepository.GetItem<IExceptionHandler>().ShowError(e, "A error occurred on startup", "Application Error");
            }
        }

        /// <summary>
        /// Only closes the application; starting it again is left to whatever runs after the exit.
        /// </summary>
        public virtual void RestartSoftware()
        {
            Close();
        }

        /// <summary>
        /// Opens the model editor only when the running application type implements
        /// IApplicationModel; otherwise nothing happens.
        /// </summary>
        public void ShowModel()
        {
            if (Application.GetType().ImplementsInterface(typeof(IApplicationModel)))
            {
                ((IApplicationModel) Application).ShowModelEditor();
            }
        }

        public void ShowNotification(MessageOptions options)
        {
            Application.ShowViewStrategy.ShowMessage(options);
        }

        /// <summary>
        /// Builds an Info toast shown for 5000 milliseconds, five seconds, meant to be passed to
        /// ShowNotification.
        /// </summary>
        public MessageOptions GetMessageOptions(string message, string caption)
        {
            MessageOptions options = new MessageOptions();
            options.Win.Caption = caption;
            options.Message = message;
            options.Win.Type = WinMessageType.Toast;
            options.Type = InformationType.Info;
            options.Duration = 5000;
            return options;
        }

        public void SetStatusMessage(string message)
        {
            // Replaces the status bar text with a one-item list; this needs a main window whose
            // template already exists.
            Application.MainWindow.Template.SetStatus(new List<string>() {message});
        }

        public void Close()
        {
            // Set before the null check, so code reading ExitApp sees the exit request even when
            // no application was created.
            ExitApp = true;
            if (Application != null)
            {
                Application.Exit();
            }
        }

        public bool IsTestMode()
        {
            return TestModeCheck();
        }

        /// <summary>
        /// Test mode means desktop.xml is absent beside the executable: a missing file returns
        /// true, an existing one false. Being static, it can run before Instance is used.
        /// </summary>
        public static bool TestModeCheck()
        {
            if (!File.Exists(Path.Combine(System.Windows.Forms.Application.StartupPath, "desktop.xml")))
            {
                return true;
            }

            return false;
        }

        #endregion Methods (interface)

        #region Implementation of Interface
        public System.Collections.Generic.IList<IObjectSpaceProvider> ObjectSpaceProviders
        {
            get { return Application.ObjectSpaceProviders; }
        }

        public IObjectSpace CreateObjectSpace()
        {
            // Matches the exact type only, so a subclass of BrireraMainObjectSpaceProvider is not picked
            // and the default provider is used instead.
            IObjectSpaceProvider provider = Application.ObjectSpaceProviders.FirstOrDefault(c => c.GetType() == typeof(BrireraMainObjectSpaceProvider));

            if (provider == null)
            {
                // Without the exact provider, XAF's own CreateObjectSpace chooses the provider.
                return Application.CreateObjectSpace();
            }

            return provider.CreateObjectSpace();
        }

        public IObjectSpace CreateObjectSpace(Type type)
        {
            // XAF chooses the provider registered for the given type.
            return Application.CreateObjectSpace(type);
        }

        #endregion

        public void RepairDatabase()
        {
            // The restart repairs the data file and purges deleted records when this flag is set, so
            // the flag must be set before closing.
            IsDatabaseRepair = true;
            Close();
        }

        public void RestoreDatabase()
        {
            IsDatabaseRestore = true;
            // The message box blocks until the user dismisses it, so the close happens only
            // afterwards.
            XtraMessageBox.Show("Software will restart to begin restoration.");
            Close();
        }

        public bool IsFormOpen(string title)
        {
            // Captions are compared exactly and case-sensitively; the first match is brought to
            // the front and reported, so callers can avoid opening a second copy.
            foreach (Form form in System.Windows.Forms.Application.OpenForms)
            {
                if (form.Text == title)
                {
                    form.BringToFront();
                    return true;
                }
            }
            return false;
        }

        #region Private Methods

        private void SetFormatOptions()
        {
            // For a City of Springfield, a Street of Main St and a StateProvince of IL, the full
            // address reads "City: Springfield, Street: Main St, State IL".
            Address.SetFullAddressFormat("City: {City}, Street: {Street}, State {StateProvince}", "City + Street");
        }

        private void CreateClasses()
        {
            // The class assembly is generated from the software definition and stored on the
            // ISoftware entry before any form type is looked up.
            SoftwareObject software = TypeRepository.GetItem<ISoftware>().Software;

            TypeRepository.GetItem<ISoftware>().ClassAssembly = ClassAssemblyBuilder.GenerateAssembly(software);

            foreach (var form in software.Forms)
            {
                // Forms whose type comes back null are skipped; the others are registered, and a
                // schema update that throws does not stop the loop for the remaining forms.
                Type formType = SoftwareTypeHelper.GetObjectType(form);

                if (formType != null)
                {
                    AvailableTypeRepository.Instance.AddType(formType);

                    try
                    {
                        DefaultConnectionManager.Instance.UpdateSchema(formType);
                    }
                    catch (Exception)
                    {}
                }
            }
        }
        
        private void SetTemplates()
        {
        }

        private void SetSecurity(SoftwareObject software)
        {
            // Roles are checked first; full security is used only when a Security addon exists, is
            // enabled and the version grants access, and every other case gets auto-login
            // security.
            TigerSecurity.CheckRoles();
            SoftwareAddonObject rights = software.Addons.FirstOrDefault(c => c.Addon == SoftwareComponent.Security);

            if (rights != null && rights.IsEnabled && TypeRepository.GetItem<IVersion>().HasAccess(SoftwareComponent.Security))
            {
                Application.Security = TigerSecurity.GetSecurity();
            }
            else
            {
                Application.Security = TigerSecurity.GetAutoLoginSecurity();
            }
        }


        private void SetSplashScreen(SoftwareObject software)
        {
            // Without a splash image the application's splash screen is left as it was.
            if (software.ImageSplashScreen != null)
            {
                Application.SplashScreen = new TigerSplashScreen(software.ImageSplashScreen);
            }
        }

        private void SetTitle(string title)
        {
            // The same title is used for the window title and for ApplicationName.
            Application.Title = title;
            Application.ApplicationName = title;
        }

        #endregion Private Methods

        #region Disposal

        /// <summary>
        /// DefaultConnectionManager.Instance is shared, so disposing this object also disposes the
        /// connection manager used by any other code through that instance.
        /// </summary>
        public virtual void Dispose()
        {
            if (dataService != null)
            {
                dataService.Dispose();
            }
            if (DefaultConnectionManager.Instance != null)
            {
                DefaultConnectionManager.Instance.Dispose();
            }
        }

        #endregion Disposal
    }
}
