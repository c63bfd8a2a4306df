// Stand-in for the XAF system controllers: new, delete, clone, save, open from a list, navigation, dialogs.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;

namespace DevExpress.ExpressApp.SystemModule
{
    public class ObjectCreatingEventArgs : CancelEventArgs
    {
        public ObjectCreatingEventArgs(Type objectType, IObjectSpace objectSpace)
        {
            ObjectType = objectType;
            ObjectSpace = objectSpace;
        }

        public Type ObjectType { get; }
        public IObjectSpace ObjectSpace { get; }
        public bool ShowDetailView { get; set; } = true;
        public object NewObject { get; set; }
    }

    // What the object-handling controllers share.
    public abstract class ObjectViewControllerBase : ViewController
    {
        protected ITypeInfo ObjectTypeInfo => (View as ObjectView)?.ObjectTypeInfo;

        // Deactivates the action (key "Persistent") for views of a class that is not persistent.
        protected void RequirePersistent(ActionBase action) => action.Active.SetItemValue("Persistent", ObjectTypeInfo?.IsPersistent ?? false);

        // Shows a root detail view of the object; when its object space commits, the list view it came from reads its
        // objects again.
        protected void ShowDetailView(ActionBaseEventArgs args, IObjectSpace objectSpace, object obj, string detailViewId)
        {
            ListView listView = View as ListView;
            if (listView != null && objectSpace != listView.ObjectSpace)
            {
                objectSpace.Committed += delegate
                {
                    if (!listView.IsDisposed)
                    {
                        listView.Refresh();
                    }
                };
            }
            args.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, detailViewId, true, obj);
        }
    }

    // New: makes an object of the view's class in a new object space and shows its detail view, unless an
    // ObjectCreating handler cancels, gives the object (NewObject) or sets ShowDetailView false.
    public class NewObjectViewController : ObjectViewControllerBase
    {
        public NewObjectViewController()
        {
            NewObjectAction = new SimpleAction(this, "New", PredefinedCategory.ObjectsCreation) { Caption = "New", ImageName = "MenuBar_New" };
            NewObjectAction.Execute += (s, e) => New(e);
        }

        public event EventHandler<ObjectCreatingEventArgs> ObjectCreating;

        public SimpleAction NewObjectAction { get; }

        protected override void OnActivated()
        {
            base.OnActivated();
            RequirePersistent(NewObjectAction);
        }

        protected virtual void New(SimpleActionExecuteEventArgs args)
        {
            IObjectSpace objectSpace = Application.CreateObjectSpace(ObjectTypeInfo.Type);
            ObjectCreatingEventArgs creating = new ObjectCreatingEventArgs(ObjectTypeInfo.Type, objectSpace);
            ObjectCreating?.Invoke(this, creating);
            if (creating.Cancel)
            {
                objectSpace.Dispose();
            }
            else if (creating.ShowDetailView)
            {
                ShowDetailView(args, objectSpace, creating.NewObject ?? objectSpace.CreateObject(ObjectTypeInfo.Type), null);
            }
        }
    }

    // Delete: after the application's confirmation deletes the selected objects (a detail view's object) and commits;
    // a root detail view then closes, a list view reads its objects again.
    public class DeleteObjectsViewController : ObjectViewControllerBase
    {
        public DeleteObjectsViewController()
        {
            DeleteAction = new SimpleAction(this, "Delete", PredefinedCategory.Edit) { Caption = "Delete", ImageName = "MenuBar_Delete" };
            DeleteAction.Execute += (s, e) => Delete(e);
        }

        public SimpleAction DeleteAction { get; }

        protected override void OnActivated()
        {
            base.OnActivated();
            RequirePersistent(DeleteAction);
        }

        protected virtual void Delete(SimpleActionExecuteEventArgs args)
        {
            IList objects = args.SelectedObjects;
            if (objects == null || objects.Count == 0 || Application.AskConfirmation(ConfirmationType.Delete) != ConfirmationResult.Yes)
            {
                return;
            }
            objects.Cast<object>().ToList().ForEach(View.ObjectSpace.Delete);
            View.ObjectSpace.CommitChanges();
            if (View is DetailView && View.IsRoot)
            {
                View.Close();
            }
            else
            {
                View.Refresh();
            }
        }
    }

    // Save in detail views: commits the view's object space (WinModificationsController adds Save and Close / Save
    // and New).
    public class ModificationsController : ViewController
    {
        public ModificationsController()
        {
            TargetViewType = ViewType.DetailView;
            SaveAction = new SimpleAction(this, "Save", PredefinedCategory.Edit) { Caption = "Save", ImageName = "MenuBar_Save" };
            SaveAction.Execute += (s, e) => Save(e);
        }

        public SimpleAction SaveAction { get; }

        protected virtual void Save(SimpleActionExecuteEventArgs args) => View.ObjectSpace.CommitChanges();
    }

    public class CustomProcessListViewSelectedItemEventArgs : HandledEventArgs
    {
        public CustomProcessListViewSelectedItemEventArgs(SimpleActionExecuteEventArgs innerArgs)
        {
            InnerArgs = innerArgs;
        }

        public SimpleActionExecuteEventArgs InnerArgs { get; }
    }

    // Opens a list view's current object (double click, Enter, or the Open action): unless a
    // CustomProcessSelectedItem handler handles it, its detail view (the list view's DetailViewId) in a new object
    // space.
    public class ListViewProcessCurrentObjectController : ObjectViewControllerBase
    {
        public ListViewProcessCurrentObjectController()
        {
            TargetViewType = ViewType.ListView;
            ProcessCurrentObjectAction = new SimpleAction(this, "ListViewShowObject", PredefinedCategory.View) { Caption = "Open" };
            ProcessCurrentObjectAction.Execute += (s, e) => ProcessCurrentObject(e);
        }

        public event EventHandler<CustomProcessListViewSelectedItemEventArgs> CustomProcessSelectedItem;

        public SimpleAction ProcessCurrentObjectAction { get; }

        protected override void OnActivated()
        {
            base.OnActivated();
            ((ListView)View).ProcessSelectedItem += View_ProcessSelectedItem;
        }

        protected override void OnDeactivated()
        {
            ((ListView)View).ProcessSelectedItem -= View_ProcessSelectedItem;
            base.OnDeactivated();
        }

        private void View_ProcessSelectedItem(object sender, EventArgs e) => ProcessCurrentObjectAction.DoExecute();

        protected virtual void ProcessCurrentObject(SimpleActionExecuteEventArgs args)
        {
            CustomProcessListViewSelectedItemEventArgs custom = new CustomProcessListViewSelectedItemEventArgs(args);
            CustomProcessSelectedItem?.Invoke(this, custom);
            IObjectSpace objectSpace = custom.Handled || View.CurrentObject == null ? null : Application.CreateObjectSpace(ObjectTypeInfo.Type);
            object obj = objectSpace?.GetObject(View.CurrentObject);
            if (obj != null)
            {
                ShowDetailView(args, objectSpace, obj, ((ListView)View).DetailViewId);
            }
        }
    }

    public class NavigationItemCreatedEventArgs : EventArgs
    {
        public NavigationItemCreatedEventArgs(ChoiceActionItem navigationItem, IModelNavigationItem modelNavigationItem)
        {
            NavigationItem = navigationItem;
            ModelNavigationItem = modelNavigationItem;
        }

        public ChoiceActionItem NavigationItem { get; }
        public IModelNavigationItem ModelNavigationItem { get; }
    }

    public class CustomShowNavigationItemEventArgs : HandledEventArgs
    {
        public CustomShowNavigationItemEventArgs(SingleChoiceActionExecuteEventArgs actionArguments)
        {
            ActionArguments = actionArguments;
        }

        public SingleChoiceActionExecuteEventArgs ActionArguments { get; }
    }

    // The main window's navigation: ShowNavigationItemAction gets an item per visible navigation group of the model
    // with its items under it (Data: the view node; NavigationItemCreated for each). Executing an item shows its view
    // (Application.CreateView) unless a CustomShowNavigationItem handler handles it. When the window gets a template
    // and shows no view, the first item is shown.
    public class ShowNavigationItemController : WindowController
    {
        public ShowNavigationItemController()
        {
            TargetWindowType = WindowType.Main;
            ShowNavigationItemAction = new SingleChoiceAction(this, "ShowNavigationItem", PredefinedCategory.View) { Caption = "Navigation" };
            ShowNavigationItemAction.Execute += (s, e) => ShowNavigationItem(e);
        }

        public event EventHandler<NavigationItemCreatedEventArgs> NavigationItemCreated;
        public event EventHandler<CustomShowNavigationItemEventArgs> CustomShowNavigationItem;

        public SingleChoiceAction ShowNavigationItemAction { get; }

        protected override void OnActivated()
        {
            base.OnActivated();
            Frame.TemplateChanged += Frame_TemplateChanged;
            UpdateItems();
        }

        protected override void OnDeactivated()
        {
            Frame.TemplateChanged -= Frame_TemplateChanged;
            base.OnDeactivated();
        }

        private void Frame_TemplateChanged(object sender, EventArgs e)
        {
            if (Frame.Template != null && Frame.View == null)
            {
                ShowStartupNavigationItem();
            }
        }

        public void UpdateItems()
        {
            ShowNavigationItemAction.Items.Clear();
            IModelRootNavigationItems root = (Application?.Model as IModelApplicationNavigationItems)?.NavigationItems;
            ShowNavigationItemAction.Items.AddRange(root == null ? new ChoiceActionItem[0] : root.Items.Where(n => n.Visible).Select(CreateItem).ToArray());
            ShowNavigationItemAction.RaiseChanged();
        }

        private ChoiceActionItem CreateItem(IModelNavigationItem node)
        {
            ChoiceActionItem item = new ChoiceActionItem(node, node.View);
            item.Items.AddRange(node.Items.Where(n => n.Visible).Select(CreateItem));
            NavigationItemCreated?.Invoke(this, new NavigationItemCreatedEventArgs(item, node));
            return item;
        }

        public void ShowStartupNavigationItem()
        {
            ChoiceActionItem first = ShowNavigationItemAction.Items.SelectMany(i => new[] { i }.Concat(i.Items.Where(c => c.Active.ResultValue)))
                .FirstOrDefault(i => i.Active.ResultValue && i.Data != null);
            if (first != null)
            {
                ShowNavigationItemAction.DoExecute(first);
            }
        }

        protected virtual void ShowNavigationItem(SingleChoiceActionExecuteEventArgs args)
        {
            CustomShowNavigationItemEventArgs custom = new CustomShowNavigationItemEventArgs(args);
            CustomShowNavigationItem?.Invoke(this, custom);
            IModelView view = (args.SelectedChoiceActionItem?.Model as IModelNavigationItem)?.View;
            if (!custom.Handled && view != null)
            {
                args.ShowViewParameters.CreatedView = Application.CreateView(view);
            }
        }

        // The navigation item (id: the view's id) for the view, under the group with this id (made when missing).
        public static IModelNavigationItem GenerateNavigationItem(IModelApplication modelApplication, ViewShortcut shortcut, string groupId)
        {
            IModelNavigationItems items = ((IModelApplicationNavigationItems)modelApplication).NavigationItems.Items;
            IModelNavigationItem group = items[groupId] ?? items.AddNode<IModelNavigationItem>(groupId);
            IModelNavigationItem item = group.Items[shortcut.ViewId];
            if (item == null)
            {
                item = group.Items.AddNode<IModelNavigationItem>(shortcut.ViewId);
                item.View = modelApplication.Views[shortcut.ViewId];
            }
            return item;
        }
    }

    // OK and Cancel of a dialog window: OK commits the view's object space when SaveOnAccept; both close the window.
    public class DialogController : WindowController
    {
        public DialogController()
        {
            AcceptAction = new SimpleAction(this, "DialogOK", PredefinedCategory.View) { Caption = "OK" };
            CancelAction = new SimpleAction(this, "DialogCancel", PredefinedCategory.View) { Caption = "Cancel" };
            AcceptAction.Execute += (s, e) => Accept(e);
            CancelAction.Execute += (s, e) => Cancel(e);
        }

        public SimpleAction AcceptAction { get; }
        public SimpleAction CancelAction { get; }
        public bool SaveOnAccept { get; set; } = true;

        protected virtual void Accept(SimpleActionExecuteEventArgs args)
        {
            if (SaveOnAccept)
            {
                Frame.View?.ObjectSpace?.CommitChanges();
            }
            Window?.Close();
        }

        protected virtual void Cancel(SimpleActionExecuteEventArgs args) => Window?.Close();
    }
}

namespace DevExpress.ExpressApp.CloneObject
{
    // Clone: copies the stored properties of the current object (but those marked NonCloneable) into a new object of
    // its class in a new object space and shows its detail view. Inactive (key "NonCloneable") for a class marked
    // NonCloneable.
    public class CloneObjectViewController : ObjectViewControllerBase
    {
        public CloneObjectViewController()
        {
            CloneObjectAction = new SimpleAction(this, "CloneObject", PredefinedCategory.ObjectsCreation) { Caption = "Clone", ImageName = "Action_CloneMerge_Clone_Object" };
            CloneObjectAction.Execute += (s, e) => Clone(e);
        }

        public SimpleAction CloneObjectAction { get; }

        protected override void OnActivated()
        {
            base.OnActivated();
            RequirePersistent(CloneObjectAction);
            CloneObjectAction.Active.SetItemValue("NonCloneable", ObjectTypeInfo?.FindAttribute<NonCloneableAttribute>() == null);
        }

        protected virtual void Clone(SimpleActionExecuteEventArgs args)
        {
            if (View.CurrentObject == null)
            {
                return;
            }
            IObjectSpace objectSpace = Application.CreateObjectSpace(ObjectTypeInfo.Type);
            object source = objectSpace.GetObject(View.CurrentObject) ?? View.CurrentObject;
            object clone = objectSpace.CreateObject(ObjectTypeInfo.Type);
            foreach (IMemberInfo member in ObjectTypeInfo.Members.Where(m => m.IsPersistent && !m.IsKey && !m.IsReadOnly && m.FindAttribute<NonCloneableAttribute>() == null))
            {
                object value = member.GetValue(source);
                member.SetValue(clone, value is DevExpress.Xpo.PersistentBase ? objectSpace.GetObject(value) : value);
            }
            ShowDetailView(args, objectSpace, clone, null);
        }
    }
}
