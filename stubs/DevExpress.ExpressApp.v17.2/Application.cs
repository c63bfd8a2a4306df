// Stand-in for the XAF application (DevExpress.ExpressApp.XafApplication): modules, types info, model, object spaces, logon.
//
// Extension points for the Win assembly (WinApplication, WinWindow, show-view strategies, templates):
//   XafApplication  public virtual  Setup(), Start() (base: Setup when needed, then Logon; the main window
//                                    and the message loop are Win's), Exit() (base: saves the model, closes
//                                    MainWindow), Logon(), Logoff(), AskConfirmation(type), SaveModelChanges(),
//                                    CreateUserModelDifferenceStore(), CreateControllers()
//                   protected virtual CreateWindowCore(context, controllers, isMain) (return a WinWindow),
//                                    CreateShowViewStrategy(), ShowConfirmation(text, caption, buttons),
//                                    OnCreateCustomObjectSpaceProvider(args) (raise CreateCustomObjectSpaceProvider),
//                                    OnCustomCheckCompatibility(args) (raise CustomCheckCompatibility),
//                                    CreateModelOptions() / CreateModelRootNavigationItems() (node subclasses
//                                    adding IModelOptionsWin / IModelRootGroupsStyle), OnSetupComplete(),
//                                    OnLoggingOff(args), CreateObjectSpaceCore(type), IsShownInNavigation(typeInfo)
//   ShowViewStrategyBase  protected virtual ShowViewCore(parameters, source), ShowMessageCore(options);
//                         public virtual CloseAllWindows()
//   Frame / Window  public virtual SetTemplate(template) (hands it the actions, raises TemplateChanged, then
//                   gives it the view), SetView(view, sourceFrame), Window.Close(); protected virtual OnViewClosed()
//   IFrameTemplate (Controllers.cs): SetActions, SetView, SetStatus; SingleChoiceAction.OnCustomizeControl(control)
//   ModificationsController: protected virtual Save(args) (WinModificationsController adds SaveAndClose/SaveAndNew).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.BaseImpl;
using DevExpress.XtraEditors;

namespace DevExpress.ExpressApp
{
    public class XafApplication : Component
    {
        private readonly List<Type> controllerTypes = new List<Type>();
        private ShowViewStrategyBase showViewStrategy;
        private ModelStoreBase userModelStore;
        protected IList<IObjectSpaceProvider> objectSpaceProviders = new List<IObjectSpaceProvider>();

        public event EventHandler<LogonEventArgs> LoggedOn;
        public event EventHandler<LoggingOffEventArgs> LoggingOff;
        public event EventHandler<CreateCustomModelDifferenceStoreEventArgs> CreateCustomUserModelDifferenceStore;
        public event EventHandler<ObjectSpaceCreatedEventArgs> ObjectSpaceCreated;

        public ModuleList Modules { get; } = new ModuleList();
        public IModelApplication Model { get; private set; }
        public ITypesInfo TypesInfo => XafTypesInfo.Instance;
        public string Title { get; set; }
        public string ApplicationName { get; set; }
        public IDbConnection Connection { get; set; }
        public string ConnectionString { get; set; }
        public ISecurityStrategyBase Security { get; set; }
        public DatabaseUpdateMode DatabaseUpdateMode { get; set; } = DatabaseUpdateMode.UpdateOldDatabase;
        public Window MainWindow { get; set; }
        public bool IsSetup { get; private set; }
        public IList<IObjectSpaceProvider> ObjectSpaceProviders => objectSpaceProviders;
        public IObjectSpaceProvider ObjectSpaceProvider => objectSpaceProviders.FirstOrDefault();

        // The types the modules export (the model has classes and views for them).
        public IList<Type> ExportedTypes { get; private set; } = new List<Type>();

        public ShowViewStrategyBase ShowViewStrategy
        {
            get => showViewStrategy ?? (showViewStrategy = CreateShowViewStrategy());
            set => showViewStrategy = value;
        }

        // Orders the modules (required ones first, made when missing), registers the exported types, lets each
        // module customize the types info and set up, collects the controllers of the modules' assemblies (a class
        // is left out when another collected one derives from it), creates the object space providers and the
        // model, and checks the database.
        public virtual void Setup()
        {
            if (IsSetup)
            {
                return;
            }
            ApplicationModulesManager manager = new ApplicationModulesManager(this);
            manager.Load();
            ExportedTypes = Modules.SelectMany(m => m.GetExportedTypes()).Where(t => t != null && t.IsClass && !t.ContainsGenericParameters).Distinct().ToList();
            foreach (Type type in ExportedTypes)
            {
                TypesInfo.RegisterEntity(type);
            }
            foreach (ModuleBase module in Modules)
            {
                module.CustomizeTypesInfo(TypesInfo);
            }
            foreach (ModuleBase module in Modules)
            {
                module.Setup(manager);
                module.Setup(this);
            }
            List<Type> declared = Modules.SelectMany(m => m.GetDeclaredControllerTypes()).Distinct().ToList();
            controllerTypes.AddRange(declared.Where(t => !declared.Any(other => other != t && t.IsAssignableFrom(other))));
            CreateObjectSpaceProviders();
            Model = CreateModel();
            IsSetup = true;
            CheckCompatibility();
            OnSetupComplete();
        }

        protected virtual void OnSetupComplete()
        {
        }

        public virtual void Start()
        {
            Setup();
            Logon();
        }

        public virtual void Exit()
        {
            SaveModelChanges();
            MainWindow?.Close();
        }

        // Logs on through Security (SecuritySystem then names the user), loads the user's model differences and
        // raises LoggedOn.
        public virtual void Logon()
        {
            // No logon window is shown and no logon parameters are read in this stub: the strategy
            // logs on at once, whereas XAF asks for logon parameters when the security strategy
            // needs them.
            if (Security != null)
            {
                using (IObjectSpace objectSpace = ObjectSpaceProvider?.CreateObjectSpace())
                {
                    Security.Logon(objectSpace);
                }
            }
            SecuritySystem.SetInstance(Security);
            userModelStore = CreateUserModelDifferenceStore();
            if (userModelStore != null && Model != null)
            {
                userModelStore.Load((ModelApplicationBase)Model);
            }
            LoggedOn?.Invoke(this, new LogonEventArgs(null));
        }

        public virtual void Logoff()
        {
            SaveModelChanges();
            // A handler's Cancel is not read and no LoggedOff event follows in this stub, unlike
            // XAF, which also raises LoggedOff after logging off.
            OnLoggingOff(new LoggingOffEventArgs(null, false));
            Security?.Logoff();
            SecuritySystem.SetInstance(null);
        }

        protected virtual void OnLoggingOff(LoggingOffEventArgs args) => LoggingOff?.Invoke(this, args);

        // The store a CreateCustomUserModelDifferenceStore handler gives, else none.
        public virtual ModelStoreBase CreateUserModelDifferenceStore()
        {
            CreateCustomModelDifferenceStoreEventArgs args = new CreateCustomModelDifferenceStoreEventArgs();
            CreateCustomUserModelDifferenceStore?.Invoke(this, args);
            return args.Store;
        }

        public virtual void SaveModelChanges()
        {
            if (userModelStore != null && Model != null)
            {
                userModelStore.SaveDifference(((ModelApplicationBase)Model).LastLayer);
            }
        }

        public virtual ConfirmationResult AskConfirmation(ConfirmationType confirmationType)
        {
            string text = confirmationType == ConfirmationType.NeedSaveChanges ? "Do you want to save changes?"
                : confirmationType == ConfirmationType.CancelChanges ? "Do you want to cancel your changes?" : "You are about to delete the selected record(s). Do you want to proceed?";
            DialogResult result = ShowConfirmation(text, Title ?? ApplicationName, confirmationType == ConfirmationType.NeedSaveChanges ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo);
            return result == DialogResult.Yes ? ConfirmationResult.Yes : result == DialogResult.No ? ConfirmationResult.No : ConfirmationResult.Cancel;
        }

        // Asks through XtraMessageBox (a test answers through XtraMessageBox.Answers).
        protected virtual DialogResult ShowConfirmation(string text, string caption, MessageBoxButtons buttons) => XtraMessageBox.Show(text, caption ?? string.Empty, buttons, MessageBoxIcon.Question);

        // The handler's providers (ObjectSpaceProvider first), else one XPO provider over Connection or
        // ConnectionString.
        private void CreateObjectSpaceProviders()
        {
            CreateCustomObjectSpaceProviderEventArgs args = new CreateCustomObjectSpaceProviderEventArgs(ConnectionString, Connection);
            OnCreateCustomObjectSpaceProvider(args);
            foreach (IObjectSpaceProvider provider in new[] { args.ObjectSpaceProvider }.Concat(args.ObjectSpaceProviders).Where(p => p != null && !objectSpaceProviders.Contains(p)))
            {
                objectSpaceProviders.Add(provider);
            }
            if (objectSpaceProviders.Count == 0 && (Connection != null || !string.IsNullOrEmpty(ConnectionString)))
            {
                objectSpaceProviders.Add(new XPObjectSpaceProvider(ConnectionString, Connection));
            }
        }

        protected virtual void OnCreateCustomObjectSpaceProvider(CreateCustomObjectSpaceProviderEventArgs args)
        {
        }

        public IObjectSpace CreateObjectSpace() => CreateObjectSpace(null);

        public IObjectSpace CreateObjectSpace(Type objectType)
        {
            IObjectSpace objectSpace = CreateObjectSpaceCore(objectType);
            if (objectSpace != null)
            {
                ObjectSpaceCreated?.Invoke(this, new ObjectSpaceCreatedEventArgs(objectSpace));
            }
            return objectSpace;
        }

        // From the first provider whose entity store has the type, else from the first provider.
        protected virtual IObjectSpace CreateObjectSpaceCore(Type objectType)
        {
            IObjectSpaceProvider provider = objectType == null ? null : objectSpaceProviders.FirstOrDefault(p => p.EntityStore != null && p.EntityStore.RegisteredEntities.Contains(p.EntityStore.GetOriginalType(objectType)));
            return (provider ?? ObjectSpaceProvider)?.CreateObjectSpace();
        }

        // Unless a handler marks it handled, updates the schema and runs the module updaters (not with
        // DatabaseUpdateMode.Never).
        protected virtual void CheckCompatibility()
        {
            CustomCheckCompatibilityEventArgs args = new CustomCheckCompatibilityEventArgs();
            OnCustomCheckCompatibility(args);
            // This stub raises no DatabaseVersionMismatch event, and it treats UpdateOldDatabase
            // and UpdateDatabaseAlways alike by updating under any mode but Never. XAF raises that
            // event on a version mismatch.
            if (!args.Handled && DatabaseUpdateMode != DatabaseUpdateMode.Never && ObjectSpaceProvider != null)
            {
                new DatabaseUpdater(this).Update();
            }
        }

        protected virtual void OnCustomCheckCompatibility(CustomCheckCompatibilityEventArgs args)
        {
        }

        protected virtual ModelOptions CreateModelOptions() => new ModelOptions();

        protected virtual ModelRootNavigationItems CreateModelRootNavigationItems() => new ModelRootNavigationItems();

        // The classes with a navigation item: the generated form classes (namespace QuabeRa.Builder.Client.UI).
        protected internal virtual bool IsShownInNavigation(ITypeInfo typeInfo) => typeInfo.Type.Namespace?.StartsWith("QuabeRa.Builder.Client.UI", StringComparison.Ordinal) ?? false;

        // A class per exported or registered type, then views, detail view items, navigation and image sources, each
        // generator followed by the updaters the modules add for it.
        protected virtual IModelApplication CreateModel()
        {
            ModelNodesGeneratorUpdaters updaters = new ModelNodesGeneratorUpdaters();
            foreach (ModuleBase module in Modules)
            {
                module.AddGeneratorUpdaters(updaters);
            }
            ModelApplication model = new ModelApplication(CreateModelOptions(), CreateModelRootNavigationItems()) { Owner = this, Title = Title };
            foreach (Type type in ExportedTypes.Concat(((TypesInfo)TypesInfo).Entities.ToList()).Where(t => t.IsClass).Distinct())
            {
                ((ModelNode)model.BOModel).AddNode(new ModelClass { TypeInfo = TypesInfo.FindTypeInfo(type) }, type.FullName);
            }
            Generate(new ModelViewsNodesGenerator(), model.Views, updaters);
            foreach (IModelDetailView detailView in model.Views.OfType<IModelDetailView>().ToList())
            {
                Generate(new ModelDetailViewItemsNodesGenerator(), detailView.Items, updaters);
            }
            Generate(new NavigationItemNodeGenerator(), model.NavigationItems, updaters);
            Generate(new ImageSourceNodesGenerator(), model.ImageSources, updaters);
            model.IsGenerated = true;
            return model;
        }

        private static void Generate(ModelNodesGeneratorBase generator, IModelNode node, ModelNodesGeneratorUpdaters updaters)
        {
            generator.GenerateNodesCore((ModelNode)node);
            foreach (IModelNodesGeneratorUpdater updater in updaters.Where(u => u.GeneratorType.IsInstanceOfType(generator)))
            {
                updater.UpdateNode((ModelNode)node);
            }
        }

        public IModelClass FindModelClass(Type type) => type == null ? null : Model?.BOModel[type.FullName];
        public string GetListViewId(Type type) => FindModelClass(type)?.DefaultListView?.Id;
        public string GetDetailViewId(Type type) => FindModelClass(type)?.DefaultDetailView?.Id;
        public IModelView FindModelView(string viewId) => viewId == null ? null : Model?.Views[viewId];

        public DetailView CreateDetailView(IObjectSpace objectSpace, object obj) => CreateDetailView(objectSpace, obj, true);

        public DetailView CreateDetailView(IObjectSpace objectSpace, object obj, bool isRoot) => CreateDetailView(objectSpace, null, isRoot, obj);

        // The detail view with this id, or the object's default detail view when there is no such view.
        public DetailView CreateDetailView(IObjectSpace objectSpace, string detailViewId, bool isRoot, object obj)
        {
            IModelDetailView model = (FindModelView(detailViewId) ?? FindModelView(GetDetailViewId(obj.GetType()))) as IModelDetailView;
            return new DetailView(model ?? throw new InvalidOperationException("No detail view for " + obj.GetType()), objectSpace, obj, this, isRoot);
        }

        public ListView CreateListView(IObjectSpace objectSpace, Type objectType, bool isRoot) => CreateListView((IModelListView)FindModelView(GetListViewId(objectType)), objectSpace, isRoot);

        public ListView CreateListView(IModelListView model, IObjectSpace objectSpace, bool isRoot) => new ListView(model ?? throw new ArgumentNullException(nameof(model)), objectSpace, this, isRoot);

        // A root view for a view node in a new object space: a list view, or a detail view of the class's first
        // object (made when there is none).
        public View CreateView(IModelView viewModel)
        {
            Type type = (viewModel as IModelObjectView)?.ModelClass?.TypeInfo.Type;
            if (type == null)
            {
                return null;
            }
            IObjectSpace objectSpace = CreateObjectSpace(type);
            if (viewModel is IModelListView)
            {
                return CreateListView((IModelListView)viewModel, objectSpace, true);
            }
            return new DetailView((IModelDetailView)viewModel, objectSpace, objectSpace.FindObject(type, null) ?? objectSpace.CreateObject(type), this, true);
        }

        public T CreateController<T>() where T : Controller, new() => new T { Application = this };

        // A new instance of every controller class collected by Setup.
        public virtual List<Controller> CreateControllers()
        {
            return controllerTypes.Select(t => (Controller)Activator.CreateInstance(t)).Select(c => { c.Application = this; return c; }).ToList();
        }

        // A window with all controllers plus the given ones; its window controllers are active at once.
        public Window CreateWindow(TemplateContext context, ICollection<Controller> controllers, bool isMain)
        {
            return CreateWindowCore(context, CreateControllers().Concat(controllers ?? new Controller[0]).ToList(), isMain);
        }

        protected virtual Window CreateWindowCore(TemplateContext context, List<Controller> controllers, bool isMain) => new Window(this, context, controllers, isMain);

        protected virtual ShowViewStrategyBase CreateShowViewStrategy() => new ShowViewStrategyBase(this);

        protected virtual string GetModelAssemblyFilePath() => null;

        protected virtual string GetDcAssemblyFilePath() => null;

        protected virtual string GetModulesVersionInfoFilePath() => null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Modules.ToList().ForEach(m => m.Dispose());
            }
            base.Dispose(disposing);
        }
    }

    public class ModuleList : Collection<ModuleBase>
    {
        public T FindModule<T>() where T : ModuleBase => this.OfType<T>().FirstOrDefault();
    }

    // Puts the modules in load order: each module after the modules it requires (those missing are made).
    public class ApplicationModulesManager
    {
        public ApplicationModulesManager(XafApplication application)
        {
            Application = application;
        }

        public XafApplication Application { get; }
        public ModuleList Modules => Application.Modules;

        public void Load()
        {
            List<ModuleBase> ordered = new List<ModuleBase>();
            Modules.ToList().ForEach(m => Visit(m, ordered, new HashSet<ModuleBase>()));
            Modules.Clear();
            ordered.ForEach(Modules.Add);
        }

        private void Visit(ModuleBase module, List<ModuleBase> ordered, HashSet<ModuleBase> visiting)
        {
            if (ordered.Contains(module) || !visiting.Add(module))
            {
                return;
            }
            module.Application = Application;
            foreach (Type required in module.RequiredModuleTypes.ToList())
            {
                ModuleBase present = ordered.Concat(Modules).Concat(visiting).FirstOrDefault(required.IsInstanceOfType);
                if (present != null || !required.IsAbstract)
                {
                    Visit(present ?? (ModuleBase)Activator.CreateInstance(required), ordered, visiting);
                }
            }
            ordered.Add(module);
        }
    }

    public class ViewShortcut
    {
        public ViewShortcut(string viewId, string objectKey)
        {
            ViewId = viewId;
            ObjectKey = objectKey;
        }

        public string ViewId { get; set; }
        public string ObjectKey { get; set; }
    }

    public static class SecuritySystem
    {
        public static ISecurityStrategyBase Instance { get; private set; }
        public static string CurrentUserName => Instance?.UserName;
        public static object CurrentUserId => Instance?.UserId;
        public static void SetInstance(ISecurityStrategyBase security) => Instance = security;
    }

    // The user's model differences as XML in a ModelDifference row per user (the empty user when shared) and context,
    // through an object space of the application.
    public class ModelDifferenceDbStore : ModelStoreBase
    {
        public ModelDifferenceDbStore(XafApplication application, Type modelDifferenceType, bool isSharedModelDifference)
            : this(application, modelDifferenceType, isSharedModelDifference, string.Empty)
        {
        }

        public ModelDifferenceDbStore(XafApplication application, Type modelDifferenceType, bool isSharedModelDifference, string contextId)
        {
            Application = application;
            ModelDifferenceType = modelDifferenceType;
            IsShared = isSharedModelDifference;
            ContextId = contextId ?? string.Empty;
        }

        protected XafApplication Application { get; }
        protected Type ModelDifferenceType { get; }
        protected bool IsShared { get; }
        protected string ContextId { get; }
        protected virtual string UserId => IsShared ? string.Empty : Convert.ToString(SecuritySystem.CurrentUserId);

        public override void Load(ModelApplicationBase model)
        {
            using (IObjectSpace objectSpace = Application.CreateObjectSpace(ModelDifferenceType))
            {
                model.LoadXml(Find(objectSpace)?.Xml);
            }
        }

        public override void SaveDifference(ModelApplicationBase model)
        {
            using (IObjectSpace objectSpace = Application.CreateObjectSpace(ModelDifferenceType))
            {
                ModelDifference difference = Find(objectSpace) ?? (ModelDifference)objectSpace.CreateObject(ModelDifferenceType);
                difference.UserId = UserId;
                difference.ContextId = ContextId;
                // The whole difference is written as one Xml value on the ModelDifference row in
                // this stub, whereas the XAF store keeps the XML in ModelDifferenceAspect rows
                // under it.
                difference.Xml = model.GetXml();
                objectSpace.SetModified(difference);
                objectSpace.CommitChanges();
            }
        }

        private ModelDifference Find(IObjectSpace objectSpace) => objectSpace.FindObject(ModelDifferenceType, CriteriaOperator.Parse("UserId = ? And ContextId = ?", UserId, ContextId)) as ModelDifference;
    }

    public class LogonEventArgs : EventArgs
    {
        public LogonEventArgs(object logonParameters)
        {
            LogonParameters = logonParameters;
        }

        public object LogonParameters { get; }
    }

    public class LoggingOffEventArgs : CancelEventArgs
    {
        public LoggingOffEventArgs(object logonParameters, bool canCancel)
        {
            LogonParameters = logonParameters;
            CanCancel = canCancel;
        }

        public object LogonParameters { get; }
        public bool CanCancel { get; }
    }

    public class CreateCustomModelDifferenceStoreEventArgs : HandledEventArgs
    {
        public ModelStoreBase Store { get; set; }
    }

    public class CreateCustomObjectSpaceProviderEventArgs : EventArgs
    {
        public CreateCustomObjectSpaceProviderEventArgs(string connectionString, IDbConnection connection)
        {
            ConnectionString = connectionString;
            Connection = connection;
        }

        public string ConnectionString { get; }
        public IDbConnection Connection { get; }
        public IObjectSpaceProvider ObjectSpaceProvider { get; set; }
        public IList<IObjectSpaceProvider> ObjectSpaceProviders { get; } = new List<IObjectSpaceProvider>();
    }

    public class CustomCheckCompatibilityEventArgs : HandledEventArgs
    {
    }

    public class CustomizeLanguagesListEventArgs : EventArgs
    {
        public CustomizeLanguagesListEventArgs(IList<string> languages)
        {
            Languages = languages;
        }

        public IList<string> Languages { get; }
    }

    public class DatabaseVersionMismatchEventArgs : HandledEventArgs
    {
        public DatabaseVersionMismatchEventArgs(DatabaseUpdater updater)
        {
            Updater = updater;
        }

        public DatabaseUpdater Updater { get; }
    }

    public class CreateCustomTemplateEventArgs : EventArgs
    {
        public CreateCustomTemplateEventArgs(XafApplication application, TemplateContext context)
        {
            Application = application;
            Context = context;
        }

        public XafApplication Application { get; }
        public TemplateContext Context { get; }
        public Templates.IFrameTemplate Template { get; set; }
    }

    public enum ViewType { Any, ListView, DetailView, DashboardView }
    public enum WindowType { Any, Main, Child }
    /// <summary>
    /// TemplateContext is an enum in this stub, while in XAF it is a struct whose named contexts
    /// are static fields, so a context other than these cannot be made here.
    /// </summary>
    public enum TemplateContext { Undefined, ApplicationWindow, View, PopupWindow, LookupWindow, LookupControl, NestedFrame }
    public enum TargetWindow { Default, Current, NewWindow, NewModalWindow }
    public enum MasterDetailMode { ListViewOnly, ListViewAndDetailView }
    public enum ConfirmationType { NeedSaveChanges, CancelChanges, Delete }
    public enum ConfirmationResult { Yes, No, Cancel }
    public enum InformationType { Success, Info, Warning, Error }
    public enum WinMessageType { Alert, Flyout, Toast }
    public enum DatabaseUpdateMode { Never, UpdateOldDatabase, UpdateDatabaseAlways }
    public enum UIType { SingleWindowSDI, MultipleWindowSDI, TabbedMDI, StandardMDI }

    public class ShowViewParameters
    {
        public ShowViewParameters()
        {
        }

        public ShowViewParameters(View view)
        {
            CreatedView = view;
        }

        public View CreatedView { get; set; }
        public TargetWindow TargetWindow { get; set; }
        public TemplateContext Context { get; set; } = TemplateContext.View;
        public List<Controller> Controllers { get; } = new List<Controller>();
    }

    public class ShowViewSource
    {
        public ShowViewSource(Frame sourceFrame, Actions.ActionBase sourceAction)
        {
            SourceFrame = sourceFrame;
            SourceAction = sourceAction;
        }

        public Frame SourceFrame { get; }
        public Actions.ActionBase SourceAction { get; }
    }

    public class WinMessageOptions
    {
        public string Caption { get; set; }
        public WinMessageType Type { get; set; }
    }

    public class MessageOptions
    {
        public string Message { get; set; }
        public InformationType Type { get; set; } = InformationType.Info;
        public int Duration { get; set; } = 5000;
        public WinMessageOptions Win { get; } = new WinMessageOptions();
        public Action OkDelegate { get; set; }
        public Action CancelDelegate { get; set; }
    }

    // Shows views and messages. This base puts a view into the source frame (TargetWindow.Current) or the main
    // window, a new-window view into a new Window; the Win strategies override it.
    public class ShowViewStrategyBase
    {
        public ShowViewStrategyBase(XafApplication application)
        {
            Application = application;
        }

        public XafApplication Application { get; }

        public void ShowView(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            if (parameters?.CreatedView != null)
            {
                ShowViewCore(parameters, showViewSource ?? new ShowViewSource(null, null));
            }
        }

        protected virtual void ShowViewCore(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            bool newWindow = parameters.TargetWindow == TargetWindow.NewWindow || parameters.TargetWindow == TargetWindow.NewModalWindow || Application.MainWindow == null;
            Frame target = parameters.TargetWindow == TargetWindow.Current ? showViewSource.SourceFrame : null;
            (target ?? (newWindow ? Application.CreateWindow(parameters.Context, parameters.Controllers, false) : Application.MainWindow)).SetView(parameters.CreatedView, showViewSource.SourceFrame);
        }

        public void ShowMessage(MessageOptions options) => ShowMessageCore(options);

        // A message box with OK (and Cancel when there is a cancel delegate); runs the pressed button's delegate.
        protected virtual void ShowMessageCore(MessageOptions options)
        {
            // Duration, Type and Win.Type are ignored in this stub, which always shows a message
            // box, whereas the XAF Windows Forms strategy shows an alert, flyout or toast as
            // Win.Type asks.
            DialogResult result = XtraMessageBox.Show(options.Message, options.Win.Caption ?? string.Empty, options.CancelDelegate != null ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK);
            (result == DialogResult.OK ? options.OkDelegate : result == DialogResult.Cancel ? options.CancelDelegate : null)?.Invoke();
        }

        /// <summary>
        /// No window is closed and the result is always true in this stub, whereas XAF closes the
        /// open windows and returns false when one of them refuses to close.
        /// </summary>
        public virtual bool CloseAllWindows() => true;
    }
}

namespace DevExpress.ExpressApp.Security
{
    public interface ISecurityStrategyBase
    {
        string UserName { get; }
        object UserId { get; }
        bool IsAuthenticated { get; }
        void Logon(IObjectSpace objectSpace);
        void Logoff();
    }

    public class AutoLogonSecurity : ISecurityStrategyBase
    {
        public AutoLogonSecurity(string userName, Guid userId)
        {
            UserName = userName;
            UserId = userId;
        }

        public string UserName { get; }
        public object UserId { get; }
        public bool IsAuthenticated { get; private set; }
        public virtual void Logon(IObjectSpace objectSpace) => IsAuthenticated = true;
        public virtual void Logoff() => IsAuthenticated = false;
    }

    public class SecurityModule : ModuleBase
    {
    }
}
