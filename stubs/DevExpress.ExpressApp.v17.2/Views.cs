// Stand-in for XAF views: a list view on a grid, a detail view of view items, property editors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.XtraLayout;

namespace DevExpress.ExpressApp
{
    public abstract class View : IDisposable
    {
        private string caption;
        private object currentObject;

        protected View(IModelView model, IObjectSpace objectSpace, XafApplication application, bool isRoot)
        {
            Model = model;
            ObjectSpace = objectSpace;
            Application = application;
            IsRoot = isRoot;
        }

        public event EventHandler ControlsCreated;
        public event EventHandler Closing;
        public event EventHandler Closed;
        public event EventHandler CaptionChanged;

        public IModelView Model { get; }
        public IObjectSpace ObjectSpace { get; }
        public XafApplication Application { get; }
        public bool IsRoot { get; }
        public bool IsDisposed { get; private set; }
        public BoolList AllowEdit { get; } = new BoolList();
        public object Control { get; private set; }
        public ITypeInfo ObjectTypeInfo { get; protected set; }
        public string Id => Model?.Id;
        public virtual IList SelectedObjects => CurrentObject == null ? new object[0] : new[] { CurrentObject };

        public string Caption
        {
            get => caption ?? Model?.Caption;
            set
            {
                caption = value;
                CaptionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual object CurrentObject
        {
            get => currentObject;
            set
            {
                if (currentObject != value)
                {
                    currentObject = value;
                    OnCurrentObjectChanged();
                }
            }
        }

        protected virtual void OnCurrentObjectChanged()
        {
        }

        // Makes the view's control (once) and raises ControlsCreated.
        public void CreateControls()
        {
            if (Control == null && !IsDisposed)
            {
                Control = CreateControlsCore();
                ControlsCreated?.Invoke(this, EventArgs.Empty);
            }
        }

        protected abstract object CreateControlsCore();

        public virtual void Refresh()
        {
        }

        // Raises Closing and Closed (the frame showing the view lets it go) and disposes the view.
        public void Close()
        {
            if (!IsDisposed)
            {
                Closing?.Invoke(this, EventArgs.Empty);
                Closed?.Invoke(this, EventArgs.Empty);
                Dispose();
            }
        }

        // Disposes the control, and the object space of a root view.
        public virtual void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                (Control as Control)?.Dispose();
                if (IsRoot)
                {
                    ObjectSpace?.Dispose();
                }
            }
        }

        public override string ToString() => Id;
    }

    public abstract class ObjectView : View
    {
        protected ObjectView(IModelObjectView model, IObjectSpace objectSpace, XafApplication application, bool isRoot)
            : base(model, objectSpace, application, isRoot)
        {
            ObjectTypeInfo = model.ModelClass?.TypeInfo;
            AllowEdit.SetItemValue("Model", model.AllowEdit);
        }

        public new IModelObjectView Model => (IModelObjectView)base.Model;
    }

    // A read-only grid of the object space's objects of the type, a column per model column. The current object
    // follows the grid's current row; double click or Enter raises ProcessSelectedItem
    // (ListViewProcessCurrentObjectController opens it). With MasterDetailMode.ListViewAndDetailView the current
    // object's detail view is shown beside it. The object space's Reloaded reads the objects again.
    public class ListView : ObjectView
    {
        /// <summary>
        /// The objects are read once into this list by GetObjects, with deleted ones dropped, and
        /// the grid is a DataGridView filled from the list here. XAF's ListView instead gets its
        /// objects through a CollectionSource and its control from a ListEditor.
        /// </summary>
        private readonly List<object> objects = new List<object>();
        private string detailViewId;
        private Panel detailPanel;
        private DetailView detailView;

        public ListView(IModelListView model, IObjectSpace objectSpace, XafApplication application, bool isRoot)
            : base(model, objectSpace, application, isRoot)
        {
            if (objectSpace != null)
            {
                objectSpace.Reloaded += ObjectSpace_Reloaded;
            }
            LoadObjects();
            CurrentObject = objects.FirstOrDefault();
        }

        public event EventHandler ProcessSelectedItem;

        public new IModelListView Model => (IModelListView)base.Model;
        public DataGridView Grid { get; private set; }
        public IList<object> Objects => objects;

        public string DetailViewId
        {
            get => detailViewId ?? Model.DetailView?.Id;
            set => detailViewId = value;
        }

        public override IList SelectedObjects => Grid == null || Grid.SelectedRows.Count == 0 ? base.SelectedObjects : Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Tag).ToList();

        public void OnProcessSelectedItem()
        {
            if (CurrentObject != null)
            {
                ProcessSelectedItem?.Invoke(this, EventArgs.Empty);
            }
        }

        private void LoadObjects()
        {
            objects.Clear();
            if (ObjectSpace != null && ObjectTypeInfo != null)
            {
                objects.AddRange(ObjectSpace.GetObjects(ObjectTypeInfo.Type, null).Cast<object>().Where(o => !ObjectSpace.IsDeletedObject(o)));
            }
        }

        // Reads the objects again; the current object stays current (by key) when still there.
        public override void Refresh()
        {
            object key = CurrentObject == null ? null : ObjectSpace.GetKeyValue(CurrentObject);
            LoadObjects();
            FillGrid();
            CurrentObject = objects.FirstOrDefault(o => key != null && key.Equals(ObjectSpace.GetKeyValue(o))) ?? objects.FirstOrDefault();
            DataGridViewRow row = Grid?.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Tag == CurrentObject);
            if (row != null && row.Cells.Count > 0)
            {
                Grid.CurrentCell = row.Cells[0];
            }
        }

        private void ObjectSpace_Reloaded(object sender, EventArgs e)
        {
            if (!IsDisposed)
            {
                Refresh();
            }
        }

        protected override object CreateControlsCore()
        {
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoGenerateColumns = false, BackgroundColor = SystemColors.Window
            };
            foreach (IModelColumn column in Model.Columns)
            {
                Grid.Columns.Add(new DataGridViewTextBoxColumn { Name = column.Id, HeaderText = column.Caption, Width = column.Width, DataPropertyName = column.PropertyName });
            }
            FillGrid();
            Grid.SelectionChanged += Grid_SelectionChanged;
            Grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) OnProcessSelectedItem(); };
            Grid.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.Handled = true; OnProcessSelectedItem(); } };
            if (Model.MasterDetailMode != MasterDetailMode.ListViewAndDetailView)
            {
                return Grid;
            }
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(Grid);
            detailPanel = split.Panel2;
            ShowDetail();
            return split;
        }

        private void FillGrid()
        {
            Grid?.Rows.Clear();
            foreach (object obj in Grid == null ? new List<object>() : objects)
            {
                object[] values = Grid.Columns.Cast<DataGridViewColumn>().Select(c => ObjectTypeInfo.FindMember(c.DataPropertyName)?.GetValue(obj))
                    .Select(v => (object)(v is bool ? ((bool)v ? "Yes" : "No") : Convert.ToString(v))).ToArray();
                Grid.Rows[Grid.Rows.Add(values)].Tag = obj;
            }
        }

        private void Grid_SelectionChanged(object sender, EventArgs e) => CurrentObject = Grid.CurrentRow?.Tag;

        protected override void OnCurrentObjectChanged()
        {
            base.OnCurrentObjectChanged();
            ShowDetail();
        }

        private void ShowDetail()
        {
            if (detailPanel == null)
            {
                return;
            }
            detailView?.Dispose();
            detailView = null;
            detailPanel.Controls.Clear();
            IModelDetailView model = Application?.FindModelView(DetailViewId) as IModelDetailView;
            if (CurrentObject != null && model != null)
            {
                detailView = new DetailView(model, ObjectSpace, CurrentObject, Application, false);
                detailView.AllowEdit.SetItemValue("MasterDetail", false);
                detailView.CreateControls();
                detailPanel.Controls.Add((Control)detailView.Control);
            }
        }

        public override void Dispose()
        {
            if (ObjectSpace != null)
            {
                ObjectSpace.Reloaded -= ObjectSpace_Reloaded;
            }
            detailView?.Dispose();
            base.Dispose();
        }
    }

    // The items of the model's detail view for one object, in a LayoutControl: a PropertyEditor per property editor
    // node, otherwise an item of the class registered for the node's model interface with
    // [ViewItem(typeof(IModelX))], made with its ctor(IModelX model, Type objectType).
    public class DetailView : ObjectView
    {
        private readonly List<ViewItem> items = new List<ViewItem>();

        public DetailView(IModelDetailView model, IObjectSpace objectSpace, object obj, XafApplication application, bool isRoot)
            : base(model, objectSpace, application, isRoot)
        {
            Type objectType = ObjectTypeInfo?.Type ?? obj.GetType();
            foreach (IModelViewItem node in model.Items)
            {
                ViewItem item = node is IModelPropertyEditor ? new PropertyEditor(objectType, (IModelPropertyEditor)node) : ViewItemAttribute.CreateItem(node, objectType);
                if (item != null)
                {
                    item.View = this;
                    items.Add(item);
                }
            }
            AllowEdit.Changed += delegate { items.OfType<PropertyEditor>().ToList().ForEach(e => e.UpdateReadOnly()); };
            CurrentObject = obj;
        }

        public new IModelDetailView Model => (IModelDetailView)base.Model;
        public IList<ViewItem> Items => items;
        public ViewItem FindItem(string id) => items.FirstOrDefault(i => i.Id == id);

        protected override void OnCurrentObjectChanged()
        {
            base.OnCurrentObjectChanged();
            items.ForEach(i => i.CurrentObject = CurrentObject);
        }

        /// <summary>
        /// Items go into the layout root one after another, in model order. XAF's DetailView
        /// arranges them by the model's Layout node, which this stub ignores.
        /// </summary>
        protected override object CreateControlsCore()
        {
            LayoutControl layout = new LayoutControl { Dock = DockStyle.Fill };
            foreach (ViewItem item in items)
            {
                item.CreateControl();
                if (item.Control is Control)
                {
                    layout.Controls.Add((Control)item.Control);
                    layout.Root.Items.Add(new LayoutControlItem { Name = item.Id, Control = (Control)item.Control, Text = item.Caption ?? string.Empty, TextVisible = !string.IsNullOrEmpty(item.Caption) });
                }
            }
            return layout;
        }

        public override void Refresh() => items.ForEach(i => i.Refresh());

        public override void Dispose()
        {
            items.ForEach(i => i.Dispose());
            base.Dispose();
        }
    }
}

namespace DevExpress.ExpressApp.Editors
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ViewItemAttribute : Attribute
    {
        private static readonly Dictionary<Type, Type> itemClasses = new Dictionary<Type, Type>();
        private static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

        public ViewItemAttribute(Type modelInterface)
        {
            ModelInterface = modelInterface;
        }

        public Type ModelInterface { get; }

        // An item of the class registered for the most derived model interface the node has (null when none).
        public static ViewItem CreateItem(IModelViewItem model, Type objectType)
        {
            lock (itemClasses)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && scanned.Add(a)))
                {
                    foreach (Type type in ModuleHelper.CollectExportedTypesFromAssembly(assembly, t => typeof(ViewItem).IsAssignableFrom(t)))
                    {
                        foreach (ViewItemAttribute attribute in type.GetCustomAttributes(typeof(ViewItemAttribute), false))
                        {
                            itemClasses[attribute.ModelInterface] = type;
                        }
                    }
                }
                Type itemClass = itemClasses.Where(c => c.Key.IsInstanceOfType(model)).OrderByDescending(c => c.Key.GetInterfaces().Length).Select(c => c.Value).FirstOrDefault();
                ConstructorInfo constructor = itemClass?.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 2
                    && c.GetParameters()[0].ParameterType.IsInstanceOfType(model) && c.GetParameters()[1].ParameterType == typeof(Type));
                return (ViewItem)constructor?.Invoke(new object[] { model, objectType });
            }
        }
    }

    public abstract class ViewItem : IDisposable
    {
        private object currentObject;

        protected ViewItem(Type objectType, string id)
        {
            ObjectType = objectType;
            Id = id;
        }

        public string Id { get; }
        public Type ObjectType { get; }
        public object Control { get; private set; }
        public View View { get; internal set; }
        public virtual string Caption { get; set; }
        public bool IsDisposed { get; private set; }

        public object CurrentObject
        {
            get => currentObject;
            set
            {
                currentObject = value;
                if (Control != null)
                {
                    Refresh();
                }
            }
        }

        public void CreateControl()
        {
            if (Control == null)
            {
                Control = CreateControlCore();
            }
        }

        protected abstract object CreateControlCore();

        public virtual void Refresh()
        {
        }

        public void SaveModel() => SaveModelCore();

        protected virtual void SaveModelCore()
        {
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                Dispose(true);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                (Control as Control)?.Dispose();
            }
        }
    }

    // Edits one property of the current object: a text box (text, numbers, Guids), check box, date picker, or a
    // drop-down for enums and references. Changes are written into the object at once. Read-only while AllowEdit, the
    // view's AllowEdit or the model forbid editing.
    public class PropertyEditor : ViewItem
    {
        private bool reading;

        public PropertyEditor(Type objectType, IModelPropertyEditor model)
            : base(objectType, model.Id)
        {
            Model = model;
            PropertyName = model.PropertyName ?? model.Id;
            AllowEdit.Changed += delegate { UpdateReadOnly(); };
        }

        public IModelPropertyEditor Model { get; }
        public string PropertyName { get; }
        public BoolList AllowEdit { get; } = new BoolList();
        public override string Caption { get => base.Caption ?? Model.Caption; set => base.Caption = value; }
        public IMemberInfo MemberInfo => XafTypesInfo.Instance.FindTypeInfo(ObjectType).FindMember(PropertyName);
        public object PropertyValue => MemberInfo?.GetValue(CurrentObject);
        public bool IsReadOnly => MemberInfo == null || MemberInfo.IsReadOnly || !AllowEdit.ResultValue || !Model.AllowEdit || (View != null && !View.AllowEdit.ResultValue);
        private Type ValueType => MemberInfo == null ? typeof(string) : Nullable.GetUnderlyingType(MemberInfo.MemberType) ?? MemberInfo.MemberType;

        protected override object CreateControlCore()
        {
            Control control;
            if (ValueType == typeof(bool))
            {
                CheckBox box = new CheckBox { AutoSize = true };
                box.CheckedChanged += (s, e) => WriteValue(box.Checked);
                control = box;
            }
            else if (ValueType == typeof(DateTime))
            {
                DateTimePicker picker = new DateTimePicker { Width = 200 };
                picker.ValueChanged += (s, e) => WriteValue(picker.Value);
                control = picker;
            }
            else if (ValueType.IsEnum || typeof(DevExpress.Xpo.PersistentBase).IsAssignableFrom(ValueType))
            {
                // Reference properties get a plain drop-down of every object of the type in the
                // view's object space, after a (none) entry. XAF's WinForms application uses a
                // lookup property editor with its own list view for them.
                ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
                combo.SelectedIndexChanged += (s, e) => WriteValue(combo.SelectedItem is string ? null : combo.SelectedItem);
                control = combo;
            }
            else
            {
                TextBox box = new TextBox { Width = 300 };
                box.TextChanged += (s, e) => WriteText(box.Text);
                control = box;
            }
            ReadValue(control);
            return control;
        }

        public override void Refresh()
        {
            if (Control != null)
            {
                ReadValue((Control)Control);
            }
        }

        private void ReadValue(Control control)
        {
            reading = true;
            object value = PropertyValue;
            if (control is CheckBox)
            {
                ((CheckBox)control).Checked = value is bool && (bool)value;
            }
            else if (control is DateTimePicker)
            {
                DateTime date = value is DateTime ? (DateTime)value : DateTime.Today;
                ((DateTimePicker)control).Value = date < DateTimePicker.MinimumDateTime ? DateTimePicker.MinimumDateTime : date;
            }
            else if (control is ComboBox)
            {
                ComboBox combo = (ComboBox)control;
                combo.Items.Clear();
                combo.Items.AddRange(ValueType.IsEnum ? Enum.GetValues(ValueType).Cast<object>().ToArray()
                    : new object[] { "(none)" }.Concat(View?.ObjectSpace?.GetObjects(ValueType, null).Cast<object>() ?? new object[0]).ToArray());
                combo.SelectedItem = value ?? combo.Items[0];
            }
            else
            {
                control.Text = Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            reading = false;
            UpdateReadOnly(control);
        }

        internal void UpdateReadOnly() => UpdateReadOnly(Control as Control);

        private void UpdateReadOnly(Control control)
        {
            if (control is TextBox)
            {
                ((TextBox)control).ReadOnly = IsReadOnly;
            }
            else if (control != null)
            {
                control.Enabled = !IsReadOnly;
            }
        }

        private void WriteText(string text)
        {
            try
            {
                object value = string.IsNullOrEmpty(text) && ValueType != typeof(string) ? null : ValueType == typeof(Guid) ? new Guid(text) : Convert.ChangeType(text, ValueType, CultureInfo.CurrentCulture);
                WriteValue(value == null && MemberInfo.MemberType.IsValueType && Nullable.GetUnderlyingType(MemberInfo.MemberType) == null ? Activator.CreateInstance(ValueType) : value);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
            }
        }

        // Writes a value into the current object and marks it modified in the view's object space.
        public void WriteValue(object value)
        {
            // XAF's PropertyEditor.WriteValue takes no argument and copies the control's value
            // into the object. Here the value is passed in, and the control's change handlers call
            // this on every keystroke, tick or pick.
            if (!reading && !IsReadOnly && CurrentObject != null && !Equals(PropertyValue, value))
            {
                MemberInfo.SetValue(CurrentObject, value);
                View?.ObjectSpace?.SetModified(CurrentObject);
            }
        }
    }

    [ViewItem(typeof(IModelStaticText))]
    public class StaticTextViewItem : ViewItem
    {
        public StaticTextViewItem(IModelStaticText model, Type objectType)
            : base(objectType, model.Id)
        {
            Model = model;
        }

        public IModelStaticText Model { get; }
        protected override object CreateControlCore() => new DevExpress.XtraEditors.LabelControl { Text = Model.Text, AutoSize = true };
    }

    [ViewItem(typeof(IModelStaticImage))]
    public class StaticImageViewItem : ViewItem
    {
        public StaticImageViewItem(IModelStaticImage model, Type objectType)
            : base(objectType, model.Id)
        {
            Model = model;
        }

        public IModelStaticImage Model { get; }

        // The image file ImageName names (a path, or a file in the program's images folder).
        protected override object CreateControlCore()
        {
            // ImageName is read as a file path, or as a file in the images folder beside the
            // program. XAF looks the name up through its ImageLoader among images embedded in
            // modules.
            string path = Model.ImageName == null ? null : Path.Combine(Application.StartupPath, "images", Model.ImageName);
            return new PictureBox { SizeMode = PictureBoxSizeMode.AutoSize, Image = File.Exists(Model.ImageName) ? Image.FromFile(Model.ImageName) : File.Exists(path) ? Image.FromFile(path) : null };
        }
    }
}
