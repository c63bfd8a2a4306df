// Stand-in for the XAF Windows Forms system module: its module class and the About, skin and save controllers.
using System;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;

namespace DevExpress.ExpressApp.Win.SystemModule
{
    /// <summary>
    /// The Windows Forms system module: requires the core system module; its controllers are those
    /// of this assembly.
    /// </summary>
    public class SystemWindowsFormsModule : ModuleBase
    {
        public SystemWindowsFormsModule()
        {
            RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.SystemModule.SystemModule));
        }
    }

    /// <summary>
    /// The About action of the main window: shows the AboutInfo detail view in a modal popup window.
    /// </summary>
    public class AboutInfoController : WindowController
    {
        public AboutInfoController()
        {
            TargetWindowType = WindowType.Main;
            AboutInfoAction = new SimpleAction(this, "About", "Tools") { Caption = "About", ImageName = "Action_AboutInfo" };
            AboutInfoAction.Execute += AboutInfoAction_Execute;
        }

        public SimpleAction AboutInfoAction { get; private set; }

        private void AboutInfoAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            IObjectSpace objectSpace = Application.CreateObjectSpace(typeof(AboutInfo));
            e.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, AboutInfo.Instance, true);
            e.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;
            e.ShowViewParameters.Context = TemplateContext.PopupWindow;
        }
    }

    /// <summary>
    /// Active on the AboutInfo detail view; OnAboutInfoViewControlsCreated runs once its controls
    /// (a LayoutControl with the Logo and AboutText items) exist.
    /// </summary>
    public class AboutInfoFormController : ViewController<DetailView>
    {
        public AboutInfoFormController()
        {
            TargetObjectType = typeof(AboutInfo);
            TargetViewType = ViewType.DetailView;
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            OnAboutInfoViewControlsCreated(View, EventArgs.Empty);
        }

        protected virtual void OnAboutInfoViewControlsCreated(object sender, EventArgs e)
        {
        }
    }

    /// <summary>
    /// The skin choice of the main window. The stand-in controls draw with the system look, so it
    /// has no action; it can be turned off through Active.
    /// </summary>
    public class ChooseSkinController : WindowController
    {
        public ChooseSkinController()
        {
            TargetWindowType = WindowType.Main;
        }
    }

    /// <summary>
    /// Save, Save and Close (saves, then closes the view and so its window) and Save and New (saves,
    /// then shows a new object of the same type in the same window; available only while the frame's
    /// New action is). After a save the list views of the other windows read their objects again.
    /// </summary>
    public class WinModificationsController : ModificationsController
    {
        private SimpleAction newObjectAction;

        public WinModificationsController()
        {
            SaveAndCloseAction = new SimpleAction(this, "SaveAndClose", PredefinedCategory.Edit) { Caption = "Save and Close", ImageName = "MenuBar_SaveAndClose" };
            SaveAndNewAction = new SimpleAction(this, "SaveAndNew", PredefinedCategory.Edit) { Caption = "Save and New", ImageName = "MenuBar_SaveAndNew" };
            SaveAndCloseAction.Execute += (s, e) => SaveAndClose(e);
            SaveAndNewAction.Execute += (s, e) => SaveAndNew(e);
        }

        public SimpleAction SaveAndCloseAction { get; private set; }
        public SimpleAction SaveAndNewAction { get; private set; }

        /// <summary>
        /// The save actions are for views of persistent objects (not, say, the About view).
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            ObjectView view = View as ObjectView;
            bool persistent = view != null && view.ObjectTypeInfo != null && view.ObjectTypeInfo.IsPersistent;
            SaveAction.Active.SetItemValue("Persistent", persistent);
            SaveAndCloseAction.Active.SetItemValue("Persistent", persistent);
            SaveAndNewAction.Active.SetItemValue("Persistent", persistent);
            newObjectAction = Frame.GetController<NewObjectViewController>()?.NewObjectAction;
            if (newObjectAction != null)
            {
                newObjectAction.Active.Changed += NewObjectAction_ActiveChanged;
                NewObjectAction_ActiveChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnDeactivated()
        {
            if (newObjectAction != null)
            {
                newObjectAction.Active.Changed -= NewObjectAction_ActiveChanged;
            }
            base.OnDeactivated();
        }

        private void NewObjectAction_ActiveChanged(object sender, EventArgs e) => SaveAndNewAction.Active.SetItemValue("NewObjectAction", newObjectAction.Active);

        protected override void Save(SimpleActionExecuteEventArgs args)
        {
            base.Save(args);
            RefreshListViews();
        }

        protected virtual void SaveAndClose(SimpleActionExecuteEventArgs args)
        {
            Save(args);
            View.Close();
        }

        protected virtual void SaveAndNew(SimpleActionExecuteEventArgs args)
        {
            Save(args);
            Type type = ((ObjectView)View).ObjectTypeInfo.Type;
            IObjectSpace objectSpace = Application.CreateObjectSpace(type);
            DetailView detailView = Application.CreateDetailView(objectSpace, objectSpace.CreateObject(type), true);
            Frame.SetView(detailView);
        }

        private void RefreshListViews()
        {
            WinShowViewStrategyBase strategy = Application.ShowViewStrategy as WinShowViewStrategyBase;
            if (strategy == null || View == null)
            {
                return;
            }
            foreach (WinWindow window in strategy.Windows.Where(w => w != Frame && !w.IsClosed))
            {
                ListView listView = window.View as ListView;
                if (listView != null && !listView.IsDisposed && listView.ObjectSpace != View.ObjectSpace)
                {
                    listView.Refresh();
                }
            }
        }
    }
}
