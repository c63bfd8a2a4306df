/*
 * Sets up the Windows desktop application: registers its modules, picks window templates and a
 * view-showing strategy from the current software settings, and routes object space requests to
 * one of two providers. The constructor calls InitializeComponent first, which adds the modules
 * and the language and version-mismatch handlers, and then attaches the template, provider and
 * compatibility handlers. The provider handler creates a local persistent provider and a main
 * provider, and CreateObjectSpaceCore chooses between them for each requested type. Template
 * creation and CreateShowViewStrategy both read the SoftwareInterface value from TypeRepository,
 * so the two must stay consistent when a new interface style is added. The remaining public
 * methods wrap the splash-screen manager for wait forms and run the model editor against the
 * current model.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Core.ModelEditor;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Xpo;
using DevExpress.LookAndFeel;
using Brirera.Desktop.Forms;
using Brirera.Desktop.Services;
using Brirera.Desktop.Templates;
using Brirera.Desktop.Views;
using QuabeRa.Core;
using QuabeRa.Core.Attributes;
using QuabeRa.Core.Interfaces;
using QuabeRa.Core.Providers;
using QuabeRa.Data;
using QuabeRa.Data.Providers;
using QuabeRa.Utils;
using Brirera.Desktop.Module.Providers;
using QuabeRa.Utils.Extensions;
using QuabeRa.Utils.Interfaces;
using DevExpress.XtraSplashScreen;

namespace Brirera.Desktop
{
    /// <summary>
    /// Main application module instance used for the Win platform.
    /// </summary>
    public class LocalWinApplication : WinApplication, Interfaces.IApplicationModel, ISplashScreen
    {
        BrireraNonPersistentService nonPersistentService;
        private System.ComponentModel.IContainer components;
        private DevExpress.ExpressApp.SystemModule.SystemModule module1;
        private DevExpress.ExpressApp.Win.SystemModule.SystemWindowsFormsModule module2;
        private QuabeRa.Core.CoreModule module3;
        private BRIRERAWindowsFormsModule module4;
        private DevExpress.ExpressApp.Security.SecurityModule securityModule1;
        /// <summary>
        /// Initiates the main instance of the application module.
        /// </summary>
        public LocalWinApplication()
        {          
            // Modules and the mismatch and language handlers are registered here, before the
            // handlers below are attached.
            InitializeComponent();
            DatabaseUpdateMode = DevExpress.ExpressApp.DatabaseUpdateMode.UpdateDatabaseAlways;
            this.CreateCustomTemplate += LocalWinApplication_CreateCustomTemplate;                        
            CreateCustomObjectSpaceProvider += Application_CreateCustomObjectSpaceProvider;
            // The compatibility handler always marks the event handled, so the framework's own
            // compatibility check does not decide anything.
            CustomCheckCompatibility += LocalWinApplication_CustomCheckCompatibility;          
        }
      
        protected override void OnSetupComplete()
        {
            base.OnSetupComplete();
        }

        /// <summary>
        /// The local provider wraps a connection taken from DefaultConnectionManager and becomes
        /// the primary provider; the main provider receives TypesInfo and that local provider, and
        /// is added as an extra provider. A new non-persistent service replaces any earlier one
        /// each time this event fires.
        /// </summary>
        void Application_CreateCustomObjectSpaceProvider(object sender, CreateCustomObjectSpaceProviderEventArgs e)
        {
            var local = new BrireraPersistentObjectSpaceProvider(new AutoCreateConnectionDataProvider(DefaultConnectionManager.Instance.Connection.GetConnection()));
            var client = new BrireraMainObjectSpaceProvider(TypesInfo, null, local);
            e.ObjectSpaceProvider = local;
            e.ObjectSpaceProviders.Add(client);
            nonPersistentService = new BrireraNonPersistentService();
        }

        protected override DevExpress.ExpressApp.IObjectSpace CreateObjectSpaceCore(Type objectType)
        {
            DevExpress.ExpressApp.IObjectSpace newObjectSpace = null;
            // A null type skips all routing and falls through to the first registered provider.
            if (objectType != null)
            {
                // Types marked with ApiClassAttribute always go to the BrireraMainObjectSpaceProvider,
                // matched by exact runtime type, so a subclass of that provider is not found here.
                // If none is registered, the fallback below hands back the first provider instead.
                if (objectType.HasAttribute<ApiClassAttribute>())
                {
                    var provider = objectSpaceProviders.FirstOrDefault(c => c.GetType() == typeof(BrireraMainObjectSpaceProvider));
                    if (provider != null)
                        newObjectSpace = provider.CreateObjectSpace();
                } else
                {
                    foreach (IObjectSpaceProvider provider in objectSpaceProviders)
                    {
                        // Providers are tried in list order and the first whose entity store has
                        // registered the type's original type wins, so a type registered in
                        // several stores always gets the earlier provider.
                        Type type = provider.EntityStore.GetOriginalType(objectType);
                        if ((type != null) && provider.EntityStore.RegisteredEntities.Contains(type))
                        {
                            newObjectSpace = provider.CreateObjectSpace();
                            break;
                        }
                    }
                }
            }

            // Any type that no provider claimed uses the first provider; with no providers at all
            // the method returns null.
            if (newObjectSpace == null && objectSpaceProviders.Count > 0)
            {
                newObjectSpace = objectSpaceProviders[0].CreateObjectSpace(); 
            }
            return newObjectSpace;
        }

        /// <summary>
        /// In the application window context the main template depends on the interface style:
        /// Modern and Outlook both use MainOutlookTemplate and every other style uses MainTemplate.
        /// The skin from the software settings is applied and the ribbon form style is forced to
        /// Standard. View windows get DetailTemplate, and any other context leaves the template
        /// unset.
        /// </summary>
        void LocalWinApplication_CreateCustomTemplate(object sender, CreateCustomTemplateEventArgs e)
        {
            var software = TypeRepository.GetItem<ISoftware>().Software;
            if (e.Context == TemplateContext.ApplicationWindow)
            {
                if (software.SoftwareInterface == QuabeRa.Core.BusinessObjects.SoftwareObject.DocumentInterface.Modern|| software.SoftwareInterface == QuabeRa.Core.BusinessObjects.SoftwareObject.DocumentInterface.Outlook)
                    e.Template = new MainOutlookTemplate();
                else                                  
                    e.Template = new MainTemplate();
                UserLookAndFeel.Default.SetSkinStyle(software.SoftwareSkin);
                (Model.Options as IModelOptionsWin).FormStyle = DevExpress.XtraBars.Ribbon.RibbonFormStyle.Standard;
            }           
            else if (e.Context == TemplateContext.View)
            {
                e.Template = new DetailTemplate();
            }
        }
       
        /// <summary>
        /// Besides returning the strategy, this writes UIType and the navigation root-group style
        /// into the model options as a side effect. For example Outlook gives SingleWindowSDI, List
        /// root groups and the SDI strategy, while Modern gives the same but with Tabs. Any style
        /// not matched below, MultipleTabs included, falls to the tabbed MDI branch.
        /// </summary>
        protected override DevExpress.ExpressApp.ShowViewStrategyBase CreateShowViewStrategy()
        {
            var software = TypeRepository.GetItem<ISoftware>().Software;
            var options = (Model.Options as IModelOptionsWin);
            // The cast assumes the model's navigation items node supports IModelRootGroupsStyle;
            // otherwise navigationItems is null and the assignments below throw.
            var navigationItems = ((DevExpress.ExpressApp.SystemModule.IModelApplicationNavigationItems)Model).NavigationItems as IModelRootGroupsStyle;
            if (software.SoftwareInterface == QuabeRa.Core.BusinessObjects.SoftwareObject.DocumentInterface.MdiWindowss)
            {
                options.UIType = DevExpress.ExpressApp.UIType.MultipleWindowSDI;
                navigationItems.RootGroupsStyle = DevExpress.ExpressApp.Win.Templates.Navigation.RootGroupsStyle.Auto;
                return new BrireraShowInMultipleWindowStrategy(this);
            } else if (software.SoftwareInterface == QuabeRa.Core.BusinessObjects.SoftwareObject.DocumentInterface.Sdi)
            {
                options.UIType = DevExpress.ExpressApp.UIType.SingleWindowSDI;
                navigationItems.RootGroupsStyle = DevExpress.ExpressApp.Win.Templates.Navigation.RootGroupsStyle.Auto;
                return new BrireraSdiViewStrategy(this);
            } else if (software.SoftwareInterface == QuabeRa.Core.BusinessObjects.SoftwareObject.DocumentInterface.Outlook || software.SoftwareInterface == QuabeRa.Core.BusinessObjects.SoftwareObject.DocumentInterface.Modern)
            {
                options.UIType = DevExpress.ExpressApp.UIType.SingleWindowSDI;
                if (software.SoftwareInterface == QuabeRa.Core.BusinessObjects.SoftwareObject.DocumentInterface.Outlook)
                    navigationItems.RootGroupsStyle = DevExpress.ExpressApp.Win.Templates.Navigation.RootGroupsStyle.List;
                else
                    navigationItems.RootGroupsStyle = DevExpress.ExpressApp.Win.Templates.Navigation.RootGroupsStyle.Tabs;
                return new BrireraSdiViewStrategy(this);
            }
            else
            {
                options.UIType = DevExpress.ExpressApp.UIType.TabbedMDI;
                navigationItems.RootGroupsStyle = DevExpress.ExpressApp.Win.Templates.Navigation.RootGroupsStyle.Auto;
                return new BrireraMdiViewStrategy(this,DevExpress.ExpressApp.Win.Templates.MdiMode.Tabbed);
            }
           
        }      

     

        /// <summary>
        /// Adds the thread's UI culture to the language list unless it is en-US or already listed;
        /// for example de-DE is added once and a second call leaves the list unchanged.
        /// </summary>
        void BRIRERAWindowsFormsApplication_CustomizeLanguagesList(object sender, CustomizeLanguagesListEventArgs e)
        {
            string userLanguageName = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            if (userLanguageName != "en-US" && e.Languages.IndexOf(userLanguageName) == -1)
            {
                e.Languages.Add(userLanguageName);
            }
        }
        /// <summary>
        /// With a debugger attached the database is updated in place and the event is marked
        /// handled; without one the mismatch becomes an InvalidOperationException and startup
        /// stops.
        /// </summary>
        void BRIRERAWindowsFormsApplication_DatabaseVersionMismatch(object sender, DatabaseVersionMismatchEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                e.Updater.Update();
                e.Handled = true;
            }
            else
            {
                throw new InvalidOperationException(
                    "The application cannot connect to the specified database, because the latter doesn't exist or its version is older than that of the application.\r\n" +
                    "This error occurred  because the automatic database update was disabled when the application was started without debugging.\r\n" +
                    "To avoid this error, you should either start the application under Visual Studio in debug mode, or modify the source code of the 'DatabaseVersionMismatch' event handler to enable automatic database update, " +
                    "or manually create a database using the 'DBUpdater' tool.\r\n" +
                    "Anyway, refer to the 'Update Application and Database Versions' help topic at http://www.devexpress.com/Help/?document=ExpressApp/CustomDocument2795.htm " +
                    "for more detailed information. If this doesn't help, please contact our Support Team at http://www.devexpress.com/Support/Center/");
            }
        }

     

        /// <summary>
        /// These three overrides return null instead of a file path for the model assembly, the
        /// domain-component assembly and the modules version info.
        /// </summary>
        protected override string GetModelAssemblyFilePath()
        {
            return null;
        }

        protected override string GetDcAssemblyFilePath()
        {
            return null;
        }

        protected override string GetModulesVersionInfoFilePath()
        {
            return null;
        }

        public void ShowModelEditor()
        {

            // All windows must close before editing; if any window refuses, the editor is not
            // shown and nothing is saved.
            if (!ShowViewStrategy.CloseAllWindows())
            {
                return;
            }
            // The current user layer is saved before the editor opens so the editor starts from
            // the latest user changes.
            var modelDifferenceStore = CreateUserModelDifferenceStore();
            if (modelDifferenceStore != null)
            {
                modelDifferenceStore.SaveDifference(((ModelApplicationBase)Model).LastLayer);
            }
            // A fresh aspect provider with the same current aspect is installed for the editor,
            // and the finally block restores the previous one even if the editor throws.
            var previousAspectProvider = ((ModelApplicationBase)Model).CurrentAspectProvider;
            try
            {
                ((ModelApplicationBase)Model).CurrentAspectProvider = new CurrentAspectProvider(previousAspectProvider.CurrentAspect);
                using (var window = CreateModelEditorForm())
                {
                    window.Text = "Model Editor";
                    window.ShowDialog();
                    // User differences are saved again only when the editor form implements
                    // IModelEditorSettings and a difference store exists.
                    if (window is IModelEditorSettings && modelDifferenceStore != null)
                    {
                        modelDifferenceStore.SaveDifference(((ModelApplicationBase)Model).LastLayer);
                    }
                }
                // Custom members added in the editor are pushed into the type information before
                // windows are reopened.
                ApplicationModelManager.AddCustomMembersFromModelToTypeInfo(Model);
            }
            finally
            {
                ((ModelApplicationBase)Model).CurrentAspectProvider = previousAspectProvider;
            }
            // The startup window is reopened after editing; if that fails, the error is shown
            // through the registered exception handler and the application exits.
            try
            {
                ShowStartupWindow();
            }
            catch (Exception ex)
            {
                TypeRepository.GetItem<IExceptionHandler>().ShowError(ex);
                Application.Exit();
            }
        }

        public void ShowWaitForm()
        {
            try
            {
                // The loading form is parented to the main window's template; if there is no main
                // window or its template is not a Form, the exception is caught and nothing is
                // shown.
                SplashScreenManager.ShowForm((Form)this.MainWindow.Template, typeof(LoadingForm), true, true);
            }
            catch (Exception)
            {
            }

        }

        public void ShowDefaultWaitForm(string caption, string message)

        {
            try
            {

                // The discarded cast makes the call throw when there is no main window or its
                // template is not a Form, so the default wait form is then skipped.
                _ = (Form)this.MainWindow.Template;
                SplashScreenManager.ShowDefaultWaitForm(caption, message);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Shows the given form type without a parent form; errors are swallowed like the other
        /// wait-form helpers.
        /// </summary>
        public void ShowWaitForm(Type type)
        {
            try
            {
                SplashScreenManager.ShowForm(type, true, true);
            }
            catch (Exception)
            {
            }
            

        }

        /// <summary>
        /// Closes the form opened by ShowDefaultWaitForm; errors such as no open form are ignored.
        /// </summary>
        public void StopDefaultWaitForm()
        {
            try
            {
                SplashScreenManager.CloseDefaultWaitForm();
            }
            catch (Exception)
            {
            }
            
        }


        /// <summary>
        /// Closes a form opened by either ShowWaitForm overload, ignoring any exception.
        /// </summary>
        public void StopWaitForm()
        {
            try
            {
                SplashScreenManager.CloseForm();
            }
            catch (Exception)
            {
            }
         
        }

        void LocalWinApplication_CustomCheckCompatibility(object sender, CustomCheckCompatibilityEventArgs e)
        {
            e.Handled = true;
        }


        /// <summary>
        /// Only the MultipleTabs interface closes all windows before the base log-off runs; other
        /// styles go straight to the base implementation.
        /// </summary>
        protected override void OnLoggingOff(DevExpress.ExpressApp.LoggingOffEventArgs args)
        {
            if (TypeRepository.GetItem<ISoftware>().Software.SoftwareInterface == QuabeRa.Core.BusinessObjects.SoftwareObject.DocumentInterface.MultipleTabs)
                ShowViewStrategy.CloseAllWindows();
            base.OnLoggingOff(args);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region CodeMain
        /// <summary>
        /// Modules are added in this order: system, Windows system, core, security, then the
        /// application's own Windows module last. BeginInit and EndInit bracket the setup, and
        /// new-style templates are enabled.
        /// </summary>
        private void InitializeComponent()
        {
            module1 = new DevExpress.ExpressApp.SystemModule.SystemModule();
            module2 = new DevExpress.ExpressApp.Win.SystemModule.SystemWindowsFormsModule();
            module3 = new QuabeRa.Core.CoreModule();
            module4 = new BRIRERAWindowsFormsModule();
            securityModule1 = new DevExpress.ExpressApp.Security.SecurityModule();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            ApplicationName = "BRIRERA";
            Modules.Add(module1);
            Modules.Add(module2);
            Modules.Add(module3);
            Modules.Add(securityModule1);
            Modules.Add(module4);
            UseOldTemplates = false;
            DatabaseVersionMismatch += BRIRERAWindowsFormsApplication_DatabaseVersionMismatch;
            CustomizeLanguagesList += BRIRERAWindowsFormsApplication_CustomizeLanguagesList;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
