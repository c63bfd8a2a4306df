// Stand-in for XAF controllers, frames, windows and actions (activation by BoolList, execution, shown views).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;

namespace DevExpress.ExpressApp
{
    // Active while it has a frame (a view controller: and a view) and every item of Active is true; its actions are
    // active only while it is.
    public abstract class Controller : Component
    {
        /// <summary>
        /// Controllers are activated once they have a frame (view controllers also need a matching
        /// view) and every item of Active is true, and activation switches the "Controller active"
        /// item of their actions. Frame.SetView takes the view controllers off the old view, gives
        /// them the new one and the template, then disposes the old view. An action runs through
        /// ExecuteCore: Executing may cancel it, then Execute and Executed are raised, and a view
        /// the handlers created is passed to the application's ShowViewStrategy.
        /// </summary>
        private readonly List<ActionBase> actions = new List<ActionBase>();
        private int activationLock;

        protected Controller()
        {
            Active.Changed += delegate { UpdateActivation(); };
        }

        public BoolList Active { get; } = new BoolList();
        public Frame Frame { get; private set; }
        public XafApplication Application { get; set; }
        public bool IsActivated { get; private set; }
        public IEnumerable<ActionBase> Actions => actions;
        protected virtual bool CanActivate => Frame != null;

        internal void AddAction(ActionBase action)
        {
            actions.Add(action);
            action.Controller = this;
            action.Active.SetItemValue("Controller active", IsActivated);
        }

        protected void RegisterActions(IContainer container)
        {
            foreach (ActionBase action in container?.Components.OfType<ActionBase>().Where(a => !actions.Contains(a)) ?? new ActionBase[0])
            {
                AddAction(action);
            }
        }

        internal void SetFrame(Frame frame)
        {
            Frame = frame;
            Application = Application ?? frame.Application;
            OnFrameAssigned();
        }

        protected virtual void OnFrameAssigned()
        {
        }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        internal void LockActivation() => activationLock++;

        internal void UnlockActivation()
        {
            activationLock--;
            UpdateActivation();
        }

        internal void UpdateActivation()
        {
            bool active = CanActivate && Active.ResultValue;
            if (activationLock > 0 || active == IsActivated)
            {
                return;
            }
            IsActivated = active;
            if (active)
            {
                actions.ForEach(a => a.Active.SetItemValue("Controller active", true));
                OnActivated();
            }
            else
            {
                OnDeactivated();
                actions.ForEach(a => a.Active.SetItemValue("Controller active", false));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Active.SetItemValue("Disposed", false);
            }
            base.Dispose(disposing);
        }
    }

    // Active for views of TargetViewType whose object type is TargetObjectType or derives from it.
    public class ViewController : Controller
    {
        public ViewType TargetViewType { get; set; }
        public Type TargetObjectType { get; set; }
        private bool detaching;

        public View View { get; private set; }
        public IObjectSpace ObjectSpace => View?.ObjectSpace;
        protected override bool CanActivate => base.CanActivate && View != null && !detaching;

        internal void SetView(View view)
        {
            if (View != null)
            {
                View.ControlsCreated -= View_ControlsCreated;
                detaching = true;
                UpdateActivation();
                detaching = false;
                View = null;
            }
            if ((View = view) == null)
            {
                return;
            }
            LockActivation();
            Type type = (view as ObjectView)?.ObjectTypeInfo?.Type;
            Active.SetItemValue("ViewType", TargetViewType == ViewType.Any || (TargetViewType == ViewType.ListView && view is ListView) || (TargetViewType == ViewType.DetailView && view is DetailView));
            Active.SetItemValue("ObjectType", TargetObjectType == null || (type != null && TargetObjectType.IsAssignableFrom(type)));
            Active.SetItemValue("ViewClass", IsSuitableView(view));
            view.ControlsCreated += View_ControlsCreated;
            UnlockActivation();
            if (IsActivated && view.Control != null)
            {
                OnViewControlsCreated();
            }
        }

        protected virtual bool IsSuitableView(View view) => true;

        private void View_ControlsCreated(object sender, EventArgs e)
        {
            if (IsActivated)
            {
                OnViewControlsCreated();
            }
        }

        protected virtual void OnViewControlsCreated()
        {
        }
    }

    public class ViewController<TView> : ViewController where TView : View
    {
        public new TView View => base.View as TView;
        protected override bool IsSuitableView(View view) => view is TView;
    }

    // Active in windows of TargetWindowType (Main: the main window; Child: the others).
    public class WindowController : Controller
    {
        public WindowType TargetWindowType { get; set; }
        public Window Window => Frame as Window;

        internal void UpdateWindowType()
        {
            Active.SetItemValue("WindowType", TargetWindowType == WindowType.Any || (TargetWindowType == WindowType.Main) == (Window?.IsMain ?? false));
        }
    }

    // Controllers, a view and a template. SetView deactivates the view controllers of the old view (which is
    // disposed) and activates them for the new one.
    public class Frame : IDisposable
    {
        private readonly List<Controller> controllers;

        public Frame(XafApplication application, TemplateContext context, IEnumerable<Controller> controllers)
        {
            Application = application;
            Context = context;
            this.controllers = (controllers ?? new Controller[0]).Where(c => c != null).Distinct().ToList();
            this.controllers.ForEach(c => c.SetFrame(this));
        }

        public event EventHandler TemplateChanged;

        public XafApplication Application { get; }
        public TemplateContext Context { get; set; }
        public View View { get; private set; }
        public IFrameTemplate Template { get; private set; }
        public bool IsDisposed { get; private set; }
        public IEnumerable<Controller> Controllers => controllers;
        public IEnumerable<ActionBase> Actions => controllers.SelectMany(c => c.Actions).ToList();

        public T GetController<T>() where T : Controller => controllers.OfType<T>().FirstOrDefault();

        public virtual void SetTemplate(IFrameTemplate template)
        {
            Template = template;
            template?.SetActions(Actions);
            TemplateChanged?.Invoke(this, EventArgs.Empty);
            if (View != null)
            {
                template?.SetView(View);
            }
        }

        public bool SetView(View view) => SetView(view, null);

        /// <summary>
        /// This always returns true, even when the current view is replaced unconditionally; XAF's
        /// Frame.SetView can return false when the current view cannot be closed.
        /// </summary>
        public virtual bool SetView(View view, Frame sourceFrame)
        {
            View old = View;
            if (old == view)
            {
                return true;
            }
            controllers.OfType<ViewController>().ToList().ForEach(c => c.SetView(null));
            if (old != null)
            {
                old.Closed -= View_Closed;
            }
            if ((View = view) != null)
            {
                view.Closed += View_Closed;
                controllers.OfType<ViewController>().ToList().ForEach(c => c.SetView(view));
            }
            Template?.SetView(view);
            if (old != null && !old.IsDisposed)
            {
                old.Dispose();
            }
            return true;
        }

        private void View_Closed(object sender, EventArgs e) => OnViewClosed();

        // The frame's view was closed: the frame shows no view (a window other than the main one closes).
        protected virtual void OnViewClosed() => SetView(null);

        public virtual void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                SetView(null);
                controllers.ForEach(c => c.Dispose());
            }
        }
    }

    // A frame that is a window; its window controllers are activated when it is made.
    public class Window : Frame
    {
        public Window(XafApplication application, TemplateContext context, IEnumerable<Controller> controllers, bool isMain)
            : base(application, context, controllers)
        {
            IsMain = isMain;
            foreach (WindowController controller in Controllers.OfType<WindowController>())
            {
                controller.UpdateWindowType();
                controller.UpdateActivation();
            }
        }

        public bool IsMain { get; }

        /// <summary>
        /// This disposes the window at once and always returns true; XAF's Window.Close first
        /// raises Closing, whose handlers can cancel it so that it returns false.
        /// </summary>
        public virtual bool Close()
        {
            Dispose();
            return true;
        }

        protected override void OnViewClosed()
        {
            if (IsMain)
            {
                base.OnViewClosed();
            }
            else
            {
                Close();
            }
        }
    }
}

namespace DevExpress.ExpressApp.Actions
{
    public delegate void SimpleActionExecuteEventHandler(object sender, SimpleActionExecuteEventArgs e);
    public delegate void SingleChoiceActionExecuteEventHandler(object sender, SingleChoiceActionExecuteEventArgs e);

    // Available while every item of Active and Enabled is true. After it ran, a view put into the arguments'
    // ShowViewParameters is shown through the application's ShowViewStrategy.
    public abstract class ActionBase : Component
    {
        private string caption;

        protected ActionBase(Controller owner, string id, PredefinedCategory category)
            : this(owner, id, category.ToString())
        {
        }

        protected ActionBase(Controller owner, string id, string category)
        {
            Id = id;
            Category = category;
            Active.Changed += delegate { RaiseChanged(); };
            Enabled.Changed += delegate { RaiseChanged(); };
            owner?.AddAction(this);
        }

        public event EventHandler Changed;
        public event CancelEventHandler Executing;
        public event EventHandler<ActionBaseEventArgs> Executed;

        public string Id { get; }
        public string Category { get; set; }
        public string ToolTip { get; set; }
        public string ImageName { get; set; }
        public BoolList Active { get; } = new BoolList();
        public BoolList Enabled { get; } = new BoolList();
        public Controller Controller { get; internal set; }
        public XafApplication Application => Controller?.Application;
        public bool Available => Active.ResultValue && Enabled.ResultValue;
        protected View CurrentView => (Controller as ViewController)?.View ?? Controller?.Frame?.View;

        public string Caption
        {
            get => caption ?? CaptionHelper.ConvertCompoundName(Id);
            set
            {
                caption = value;
                RaiseChanged();
            }
        }

        public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        protected bool ExecuteCore(ActionBaseEventArgs args, Action raiseExecute)
        {
            CancelEventArgs executing = new CancelEventArgs();
            if (Available)
            {
                Executing?.Invoke(this, executing);
            }
            if (!Available || executing.Cancel)
            {
                return false;
            }
            raiseExecute();
            Executed?.Invoke(this, args);
            if (args.ShowViewParameters.CreatedView != null)
            {
                Application?.ShowViewStrategy.ShowView(args.ShowViewParameters, new ShowViewSource(Controller.Frame, this));
            }
            return true;
        }
    }

    public class ActionBaseEventArgs : EventArgs
    {
        public ActionBaseEventArgs(ActionBase action)
        {
            Action = action;
        }

        public ActionBase Action { get; }
        public ShowViewParameters ShowViewParameters { get; } = new ShowViewParameters();
    }

    public class SimpleActionExecuteEventArgs : ActionBaseEventArgs
    {
        public SimpleActionExecuteEventArgs(ActionBase action, object currentObject, IList selectedObjects)
            : base(action)
        {
            CurrentObject = currentObject;
            SelectedObjects = selectedObjects;
        }

        public object CurrentObject { get; }
        public IList SelectedObjects { get; }
    }

    public class SimpleAction : ActionBase
    {
        public SimpleAction(Controller owner, string id, PredefinedCategory category)
            : base(owner, id, category)
        {
        }

        public SimpleAction(Controller owner, string id, string category)
            : base(owner, id, category)
        {
        }

        public event SimpleActionExecuteEventHandler Execute;

        public bool DoExecute()
        {
            SimpleActionExecuteEventArgs args = new SimpleActionExecuteEventArgs(this, CurrentView?.CurrentObject, CurrentView?.SelectedObjects ?? new object[0]);
            return ExecuteCore(args, () => Execute?.Invoke(this, args));
        }
    }

    // An item of a choice action; for a navigation item Model is its IModelNavigationItem, whose Caption and
    // ImageName it shows unless set here.
    public class ChoiceActionItem
    {
        private string caption;
        private string imageName;

        public ChoiceActionItem(string id, string caption, object data)
        {
            Id = id;
            this.caption = caption;
            Data = data;
        }

        public ChoiceActionItem(DevExpress.ExpressApp.Model.IModelNode model, object data)
            : this((model as SystemModule.IModelNavigationItem)?.Id, null, data)
        {
            Model = model;
        }

        public string Id { get; set; }
        public object Data { get; set; }
        public object Model { get; set; }
        public BoolList Active { get; } = new BoolList();
        public BoolList Enabled { get; } = new BoolList();
        public List<ChoiceActionItem> Items { get; } = new List<ChoiceActionItem>();
        public string Caption { get => caption ?? (Model as SystemModule.IModelNavigationItem)?.Caption ?? Id; set => caption = value; }
        public string ImageName { get => imageName ?? (Model as SystemModule.IModelNavigationItem)?.ImageName; set => imageName = value; }
        public override string ToString() => Caption;
    }

    public class SingleChoiceActionExecuteEventArgs : ActionBaseEventArgs
    {
        public SingleChoiceActionExecuteEventArgs(ActionBase action, ChoiceActionItem selectedChoiceActionItem)
            : base(action)
        {
            SelectedChoiceActionItem = selectedChoiceActionItem;
        }

        public ChoiceActionItem SelectedChoiceActionItem { get; }
    }

    public class CustomizeControlEventArgs : EventArgs
    {
        public CustomizeControlEventArgs(object control)
        {
            Control = control;
        }

        public object Control { get; }
    }

    public class SingleChoiceAction : ActionBase
    {
        public SingleChoiceAction(Controller owner, string id, PredefinedCategory category)
            : base(owner, id, category)
        {
        }

        public event SingleChoiceActionExecuteEventHandler Execute;
        public event EventHandler<CustomizeControlEventArgs> CustomizeControl;

        public List<ChoiceActionItem> Items { get; } = new List<ChoiceActionItem>();
        public ChoiceActionItem SelectedItem { get; set; }

        public bool DoExecute(ChoiceActionItem item)
        {
            SelectedItem = item;
            SingleChoiceActionExecuteEventArgs args = new SingleChoiceActionExecuteEventArgs(this, item);
            return ExecuteCore(args, () => Execute?.Invoke(this, args));
        }

        // A template calls this with the control it made for the action.
        public void OnCustomizeControl(object control) => CustomizeControl?.Invoke(this, new CustomizeControlEventArgs(control));
    }
}

namespace DevExpress.ExpressApp.Utils
{
    // Named flags; ResultValue is true while every item is true. Changed is raised when ResultValue changes.
    public class BoolList
    {
        private readonly Dictionary<string, bool> items = new Dictionary<string, bool>();

        public event EventHandler Changed;

        public bool ResultValue => items.Values.All(v => v);
        public bool this[string key] { get => !items.ContainsKey(key) || items[key]; set => SetItemValue(key, value); }

        public void SetItemValue(string key, bool value) => Change(() => items[key ?? string.Empty] = value);

        public void RemoveItem(string key) => Change(() => items.Remove(key));

        private void Change(Action change)
        {
            bool old = ResultValue;
            change();
            if (old != ResultValue)
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public static implicit operator bool(BoolList list) => list.ResultValue;
        public override string ToString() => string.Join(", ", items.Select(i => i.Key + "=" + i.Value));
    }

    public static class Guard
    {
        public static void ArgumentNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }

    public static class CaptionHelper
    {
        // The text for a localization id: its words split ("DataRepairCaption": "Data Repair Caption").
        public static string GetLocalizedText(string groupPath, string itemName) => ConvertCompoundName(itemName);

        public static string ConvertCompoundName(string name)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            for (int i = 0; i < (name ?? string.Empty).Length; i++)
            {
                bool wordStart = i > 0 && char.IsUpper(name[i]) && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]) && char.IsUpper(name[i - 1])));
                result.Append(wordStart ? " " : string.Empty).Append(name[i] == '_' ? ' ' : name[i]);
            }
            return name == null ? null : result.ToString().Replace("  ", " ").Trim();
        }
    }
}

namespace DevExpress.ExpressApp.Templates
{
    // A frame's template. Frame.SetTemplate hands it the frame's actions once (show those that are Available, follow
    // ActionBase.Changed) and the view on every SetView (call view.CreateControls() and place (Control)view.Control;
    // null: no view).
    public interface IFrameTemplate
    {
        void SetActions(IEnumerable<ActionBase> actions);
        void SetView(View view);
        void SetStatus(IEnumerable<string> statusMessages);
    }

    public interface ISupportStoreSettings
    {
        event EventHandler SettingsReloaded;
        void ReloadSettings();
        void SaveSettings();
    }
}

namespace DevExpress.ExpressApp.Templates.ActionContainers
{
    public enum NavigationStyle { NavBar, TreeList, Accordion }
}
