// Stand-in for the XAF application model: node classes, user differences, generators and their updaters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;

namespace DevExpress.ExpressApp.Model
{
    public interface IModelNode
    {
        IModelApplication Application { get; }
        IModelNode Parent { get; }
        int? Index { get; set; }
        IModelNode GetNode(string id);
        T AddNode<T>(string id) where T : IModelNode;
        T GetValue<T>(string name);
        void SetValue<T>(string name, T value);
        void Remove();
    }

    public interface IModelApplication : IModelNode
    {
        string Title { get; set; }
        IModelBOModel BOModel { get; }
        IModelNode ActionDesign { get; }
        IModelNode ImageSources { get; }
        IModelNode ViewItems { get; }
        IModelOptions Options { get; }
        IModelNode Localization { get; }
        IModelViews Views { get; }
    }

    public interface IModelOptions : IModelNode
    {
    }

    public interface IModelBOModel : IModelNode, IEnumerable<IModelClass>
    {
        IModelClass this[string name] { get; }
    }

    public interface IModelClass : IModelNode
    {
        string Name { get; }
        string Caption { get; set; }
        string ImageName { get; set; }
        ITypeInfo TypeInfo { get; }
        IModelListView DefaultListView { get; }
        IModelDetailView DefaultDetailView { get; }
    }

    public interface IModelViews : IModelNode, IEnumerable<IModelView>
    {
        IModelView this[string id] { get; }
    }

    public interface IModelView : IModelNode
    {
        string Id { get; }
        string Caption { get; set; }
        string ImageName { get; set; }
    }

    public interface IModelObjectView : IModelView
    {
        IModelClass ModelClass { get; set; }
        bool AllowEdit { get; set; }
    }

    public interface IModelListView : IModelObjectView
    {
        MasterDetailMode MasterDetailMode { get; set; }
        IModelColumns Columns { get; }
        IModelDetailView DetailView { get; set; }
    }

    public interface IModelColumns : IModelNode, IEnumerable<IModelColumn>
    {
    }

    public interface IModelColumn : IModelNode
    {
        string Id { get; }
        string PropertyName { get; set; }
        string Caption { get; set; }
        int Width { get; set; }
    }

    public interface IModelDetailView : IModelObjectView
    {
        IModelViewItems Items { get; }
    }

    public interface IModelViewItems : IModelNode, IEnumerable<IModelViewItem>
    {
        IModelViewItem this[string id] { get; }
    }

    public interface IModelViewItem : IModelNode
    {
        string Id { get; }
        string Caption { get; set; }
    }

    public interface IModelPropertyEditor : IModelViewItem
    {
        string PropertyName { get; set; }
        bool AllowEdit { get; set; }
    }

    public interface IModelStaticText : IModelViewItem
    {
        string Text { get; set; }
    }

    public interface IModelStaticImage : IModelViewItem
    {
        string ImageName { get; set; }
    }

    // Runs on the nodes its generator made, after the generator: NavigationItemNodeGenerator the root navigation
    // items, ModelDetailViewItemsNodesGenerator each detail view's Items (its Parent is the IModelDetailView),
    // ModelViewsNodesGenerator the Views, ImageSourceNodesGenerator the image sources. Add nodes with
    // node.AddNode<IModelX>(id); any model interface works.
    public abstract class ModelNodesGeneratorUpdater<TGenerator> : IModelNodesGeneratorUpdater where TGenerator : ModelNodesGeneratorBase
    {
        public Type GeneratorType => typeof(TGenerator);

        public virtual void UpdateNode(ModelNode node)
        {
        }
    }

    public class ModelOptions : ModelNode, IModelOptions
    {
    }

    public class ModelApplication : ModelApplicationBase, IModelApplication, IModelApplicationNavigationItems, IModelApplicationCreatableItems
    {
        public ModelApplication(ModelOptions options, ModelRootNavigationItems navigationItems)
        {
            AddNode(new ModelBOModel(), "BOModel");
            AddNode(options ?? new ModelOptions(), "Options");
            AddNode(new ModelViews(), "Views");
            AddNode(navigationItems ?? new ModelRootNavigationItems(), "NavigationItems");
            foreach (string id in new[] { "ActionDesign", "ImageSources", "ViewItems", "Localization", "CreatableItems" })
            {
                AddNode(new ModelNode(), id);
            }
        }

        public string Title { get => GetValue<string>("Title"); set => SetValue("Title", value); }
        public IModelBOModel BOModel => (IModelBOModel)GetNode("BOModel");
        public IModelNode ActionDesign => GetNode("ActionDesign");
        public IModelNode ImageSources => GetNode("ImageSources");
        public IModelNode ViewItems => GetNode("ViewItems");
        public IModelOptions Options => (IModelOptions)GetNode("Options");
        public IModelNode Localization => GetNode("Localization");
        public IModelViews Views => (IModelViews)GetNode("Views");
        public IModelRootNavigationItems NavigationItems => (IModelRootNavigationItems)GetNode("NavigationItems");
        public IModelNode CreatableItems => GetNode("CreatableItems");
    }

    public class ModelBOModel : ModelNodeList<IModelClass>, IModelBOModel
    {
    }

    public class ModelClass : ModelNode, IModelClass
    {
        public string Name => Id;
        public ITypeInfo TypeInfo { get; set; }
        public IModelListView DefaultListView { get; set; }
        public IModelDetailView DefaultDetailView { get; set; }
        public string ImageName { get => GetValue<string>("ImageName"); set => SetValue("ImageName", value); }

        public string Caption
        {
            get => GetValue<string>("Caption") ?? TypeInfo?.FindAttribute<DisplayNameAttribute>()?.DisplayName ?? CaptionHelper.ConvertCompoundName(TypeInfo?.Name ?? Id);
            set => SetValue("Caption", value);
        }
    }

    public class ModelViews : ModelNodeList<IModelView>, IModelViews
    {
    }

    public abstract class ModelObjectView : ModelNode, IModelObjectView
    {
        public IModelClass ModelClass { get; set; }
        public bool AllowEdit { get => GetValue("AllowEdit", true); set => SetValue("AllowEdit", value); }
        public string Caption { get => GetValue<string>("Caption") ?? ModelClass?.Caption ?? Id; set => SetValue("Caption", value); }
        public string ImageName { get => GetValue<string>("ImageName") ?? ModelClass?.ImageName; set => SetValue("ImageName", value); }
    }

    public class ModelListView : ModelObjectView, IModelListView
    {
        public ModelListView()
        {
            AddNode(new ModelColumns(), "Columns");
        }

        public IModelColumns Columns => (IModelColumns)GetNode("Columns");
        public IModelDetailView DetailView { get; set; }
        public MasterDetailMode MasterDetailMode { get => GetValue<MasterDetailMode>("MasterDetailMode"); set => SetValue("MasterDetailMode", value); }
    }

    public class ModelColumns : ModelNodeList<IModelColumn>, IModelColumns
    {
    }

    public class ModelColumn : ModelNode, IModelColumn
    {
        public string PropertyName { get => GetValue<string>("PropertyName"); set => SetValue("PropertyName", value); }
        public string Caption { get => GetValue<string>("Caption") ?? CaptionHelper.ConvertCompoundName(PropertyName ?? Id); set => SetValue("Caption", value); }
        public int Width { get => GetValue("Width", 150); set => SetValue("Width", value); }
    }

    public class ModelDetailView : ModelObjectView, IModelDetailView
    {
        public ModelDetailView()
        {
            AddNode(new ModelViewItems(), "Items");
        }

        public IModelViewItems Items => (IModelViewItems)GetNode("Items");
    }

    public class ModelViewItems : ModelNodeList<IModelViewItem>, IModelViewItems
    {
    }

    public class ModelViewItem : ModelNode, IModelViewItem
    {
        public virtual string Caption { get => GetValue<string>("Caption"); set => SetValue("Caption", value); }
    }

    public class ModelPropertyEditor : ModelViewItem, IModelPropertyEditor
    {
        public string PropertyName { get => GetValue<string>("PropertyName"); set => SetValue("PropertyName", value); }
        public bool AllowEdit { get => GetValue("AllowEdit", true); set => SetValue("AllowEdit", value); }

        public override string Caption
        {
            get => base.Caption ?? ((Parent?.Parent as IModelDetailView)?.ModelClass?.TypeInfo.FindMember(PropertyName ?? Id)?.DisplayName ?? CaptionHelper.ConvertCompoundName(Id));
            set => base.Caption = value;
        }
    }

    public class ModelStaticText : ModelViewItem, IModelStaticText
    {
        public string Text { get => GetValue<string>("Text"); set => SetValue("Text", value); }
    }

    public class ModelStaticImage : ModelViewItem, IModelStaticImage
    {
        public string ImageName { get => GetValue<string>("ImageName"); set => SetValue("ImageName", value); }
    }
}

namespace DevExpress.ExpressApp.Model.Core
{
    using DevExpress.ExpressApp.Model;

    public interface IModelNodesGeneratorUpdater
    {
        Type GeneratorType { get; }
        void UpdateNode(ModelNode node);
    }

    public class ModelNodesGeneratorUpdaters : List<IModelNodesGeneratorUpdater>
    {
    }

    // A model node: an id, child nodes and named values. Values set after the model was generated are recorded as
    // user differences in the application's LastLayer.
    public class ModelNode : IModelNode
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly List<ModelNode> nodes = new List<ModelNode>();

        public string Id { get; set; }
        public ModelNode Parent { get; private set; }
        IModelNode IModelNode.Parent => Parent;
        public ModelApplicationBase Root => this as ModelApplicationBase ?? Parent?.Root;
        public IModelApplication Application => Root as IModelApplication;
        public int? Index { get => GetValue<int?>("Index"); set => SetValue("Index", value); }

        // The children, those with an Index first in its order, the others as added.
        public IEnumerable<ModelNode> Nodes => nodes.OrderBy(n => n.Index ?? int.MaxValue).ToList();

        internal string Path => Parent == null ? string.Empty : Parent.Parent == null ? Id : Parent.Path + "/" + Id;

        public IModelNode GetNode(string id) => nodes.FirstOrDefault(n => n.Id == id);
        public T AddNode<T>(string id) where T : IModelNode => (T)(object)AddNode(ModelNodeFactory.Create(typeof(T)), id);

        public ModelNode AddNode(ModelNode node, string id)
        {
            node.Remove();
            node.Id = id;
            node.Parent = this;
            nodes.Add(node);
            return node;
        }

        // The child with this id, made (as a node of type T) when missing.
        public T GetChildNode<T>(string id) => (T)(object)(GetNode(id) ?? AddNode(ModelNodeFactory.Create(typeof(T)), id));

        public void Remove()
        {
            Parent?.nodes.Remove(this);
            Parent = null;
        }

        public T GetValue<T>(string name) => GetValue(name, default(T));

        public T GetValue<T>(string name, T defaultValue)
        {
            object value;
            return values.TryGetValue(name, out value) && value is T ? (T)value : defaultValue;
        }

        public void SetValue<T>(string name, T value) => SetValueCore(name, value);

        internal void SetValueCore(string name, object value)
        {
            values[name] = value;
            Root?.OnValueChanged(this, name, value);
        }

        internal ModelNode FindByPath(string path)
        {
            ModelNode node = this;
            foreach (string id in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                node = node?.GetNode(id) as ModelNode;
            }
            return node;
        }

        public override string ToString() => Id;
    }

    // A node whose children are all of one kind, found by id.
    public class ModelNodeList<T> : ModelNode, IEnumerable<T>
    {
        public T this[string id] => GetNode(id) is T ? (T)GetNode(id) : default(T);
        public IEnumerator<T> GetEnumerator() => Nodes.OfType<T>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CurrentAspectProvider
    {
        public CurrentAspectProvider(string aspect)
        {
            CurrentAspect = aspect;
        }

        public string CurrentAspect { get; set; }
    }

    // The model root. Its LastLayer is the user layer: the node values changed since the model was generated, as
    // (node path, name) = text, written and read as XML (GetXml, LoadXml).
    public class ModelApplicationBase : ModelNode
    {
        private readonly Dictionary<string, string> differences = new Dictionary<string, string>();
        private ModelApplicationBase master;
        private ModelApplicationBase lastLayer;

        public CurrentAspectProvider CurrentAspectProvider { get; set; } = new CurrentAspectProvider(string.Empty);
        public bool IsGenerated { get; set; }
        internal XafApplication Owner { get; set; }
        public ModelApplicationBase LastLayer => master != null ? this : lastLayer ?? (lastLayer = new ModelApplicationBase { master = this, Id = "UserDifferences" });

        internal void OnValueChanged(ModelNode node, string name, object value)
        {
            if (master == null && IsGenerated && !(value is IModelNode))
            {
                LastLayer.differences[node.Path + "|" + name] = value == null ? null : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
            }
        }

        public string GetXml()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = (XmlElement)document.AppendChild(document.CreateElement("Application"));
            foreach (KeyValuePair<string, string> difference in LastLayer.differences)
            {
                XmlElement element = (XmlElement)root.AppendChild(document.CreateElement("Value"));
                element.SetAttribute("Node", difference.Key.Split('|')[0]);
                element.SetAttribute("Name", difference.Key.Split('|')[1]);
                if (difference.Value != null)
                {
                    element.SetAttribute("Text", difference.Value);
                }
            }
            return document.OuterXml;
        }

        // Applies stored differences to the model (of a layer: to its model); nodes no longer there are skipped.
        public void LoadXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            foreach (XmlElement element in document.DocumentElement.GetElementsByTagName("Value"))
            {
                ModelNode node = (master ?? this).FindByPath(element.GetAttribute("Node"));
                string name = element.GetAttribute("Name");
                string text = element.HasAttribute("Text") ? element.GetAttribute("Text") : null;
                PropertyInfo property = node?.GetType().GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null);
                node?.SetValueCore(name, text == null || property == null ? text : TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text));
            }
        }
    }

    public abstract class ModelStoreBase
    {
        public virtual string Name => GetType().Name;
        public abstract void Load(ModelApplicationBase model);

        public virtual void SaveDifference(ModelApplicationBase model)
        {
        }
    }

    // Makes nodes for model interfaces: the class registered for the interface, or one emitted at run time over the
    // class of its nearest registered base interface, whose new properties keep their values in the node (node-typed
    // ones give child nodes).
    public static class ModelNodeFactory
    {
        private static readonly Dictionary<Type, Type> classes = new Dictionary<Type, Type>
        {
            { typeof(IModelNode), typeof(ModelNode) }, { typeof(IModelViewItem), typeof(ModelViewItem) },
            { typeof(IModelPropertyEditor), typeof(ModelPropertyEditor) }, { typeof(IModelStaticText), typeof(ModelStaticText) },
            { typeof(IModelStaticImage), typeof(ModelStaticImage) }, { typeof(IModelNavigationItem), typeof(ModelNavigationItem) },
            { typeof(IModelListView), typeof(ModelListView) }, { typeof(IModelDetailView), typeof(ModelDetailView) },
            { typeof(IModelColumn), typeof(ModelColumn) }, { typeof(IModelClass), typeof(ModelClass) }
        };
        private static ModuleBuilder module;

        public static ModelNode Create(Type type)
        {
            lock (classes)
            {
                Type nodeClass;
                if (!type.IsClass && !classes.TryGetValue(type, out nodeClass))
                {
                    classes[type] = nodeClass = Emit(type);
                }
                return (ModelNode)Activator.CreateInstance(type.IsClass ? type : classes[type]);
            }
        }

        private static Type Emit(Type modelInterface)
        {
            Type baseClass = classes.Where(c => c.Key.IsAssignableFrom(modelInterface)).OrderByDescending(c => c.Key.GetInterfaces().Length).First().Value;
            module = module ?? AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ModelNodes"), AssemblyBuilderAccess.Run).DefineDynamicModule("ModelNodes");
            TypeBuilder type = module.DefineType("ModelNodes." + modelInterface.FullName, TypeAttributes.Public | TypeAttributes.Class, baseClass, new[] { modelInterface });
            type.DefineDefaultConstructor(MethodAttributes.Public);
            MethodInfo getValue = typeof(ModelNode).GetMethods().First(m => m.Name == "GetValue" && m.GetParameters().Length == 1);
            const MethodAttributes attributes = MethodAttributes.Private | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot;
            foreach (PropertyInfo property in new[] { modelInterface }.Concat(modelInterface.GetInterfaces()).Where(i => !i.IsAssignableFrom(baseClass)).SelectMany(i => i.GetProperties()))
            {
                PropertyInfo inherited = baseClass.GetProperties().FirstOrDefault(p => p.Name == property.Name && p.PropertyType == property.PropertyType);
                string name = property.DeclaringType.FullName + ".";
                if (property.GetGetMethod() != null)
                {
                    ILGenerator il = DefineOverride(type, name + "get_" + property.Name, attributes, property.PropertyType, Type.EmptyTypes, property.GetGetMethod());
                    if (inherited?.GetGetMethod() != null)
                    {
                        il.Emit(OpCodes.Call, inherited.GetGetMethod());
                    }
                    else
                    {
                        il.Emit(OpCodes.Ldstr, property.Name);
                        MethodInfo method = typeof(IModelNode).IsAssignableFrom(property.PropertyType) ? typeof(ModelNode).GetMethod("GetChildNode") : getValue;
                        il.Emit(OpCodes.Call, method.MakeGenericMethod(property.PropertyType));
                    }
                    il.Emit(OpCodes.Ret);
                }
                if (property.GetSetMethod() != null)
                {
                    ILGenerator il = DefineOverride(type, name + "set_" + property.Name, attributes, typeof(void), new[] { property.PropertyType }, property.GetSetMethod());
                    if (inherited?.GetSetMethod() != null)
                    {
                        il.Emit(OpCodes.Ldarg_1);
                        il.Emit(OpCodes.Call, inherited.GetSetMethod());
                    }
                    else
                    {
                        il.Emit(OpCodes.Ldstr, property.Name);
                        il.Emit(OpCodes.Ldarg_1);
                        il.Emit(OpCodes.Call, typeof(ModelNode).GetMethod("SetValue").MakeGenericMethod(property.PropertyType));
                    }
                    il.Emit(OpCodes.Ret);
                }
            }
            return type.CreateType();
        }

        private static ILGenerator DefineOverride(TypeBuilder type, string name, MethodAttributes attributes, Type returnType, Type[] parameters, MethodInfo declaration)
        {
            MethodBuilder method = type.DefineMethod(name, attributes, returnType, parameters);
            type.DefineMethodOverride(method, declaration);
            ILGenerator il = method.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            return il;
        }
    }

    public static class ApplicationModelManager
    {
        /// <summary>
        /// This stub's method does nothing and leaves the types info unchanged. In XAF it reads the
        /// custom members declared in the model's BOModel and adds them to the type infos.
        /// </summary>
        public static void AddCustomMembersFromModelToTypeInfo(IModelApplication model)
        {
        }
    }

    public abstract class ModelNodesGeneratorBase
    {
        protected internal abstract void GenerateNodesCore(ModelNode node);

        // Members shown in views: visible, not the key, no collection; stored ones of a persistent class, writable
        // ones of another class.
        protected static IEnumerable<IMemberInfo> ViewMembers(ITypeInfo info) => info.Members.Where(m => m.IsVisible && !m.IsKey && !m.IsList && (info.IsPersistent ? m.IsPersistent : !m.IsReadOnly));
    }
}

namespace DevExpress.ExpressApp.Model.NodeGenerators
{
    using DevExpress.ExpressApp.Model;

    // Views: a list view (a column per shown member) and a detail view per class that is not abstract.
    public class ModelViewsNodesGenerator : ModelNodesGeneratorBase
    {
        protected internal override void GenerateNodesCore(ModelNode node)
        {
            foreach (ModelClass modelClass in node.Application.BOModel.OfType<ModelClass>().Where(c => !c.TypeInfo.IsAbstract && node.GetNode(c.TypeInfo.Name + "_ListView") == null))
            {
                ModelListView listView = (ModelListView)node.AddNode(new ModelListView { ModelClass = modelClass }, modelClass.TypeInfo.Name + "_ListView");
                ModelDetailView detailView = (ModelDetailView)node.AddNode(new ModelDetailView { ModelClass = modelClass }, modelClass.TypeInfo.Name + "_DetailView");
                int index = 0;
                foreach (IMemberInfo member in ViewMembers(modelClass.TypeInfo).Where(m => m.MemberType != typeof(byte[])))
                {
                    ((ModelNode)listView.Columns).AddNode(new ModelColumn { PropertyName = member.Name, Index = index++ }, member.Name);
                }
                modelClass.DefaultListView = listView;
                modelClass.DefaultDetailView = listView.DetailView = detailView;
            }
        }
    }

    // A detail view's Items: a property editor per shown member of its class.
    public class ModelDetailViewItemsNodesGenerator : ModelNodesGeneratorBase
    {
        protected internal override void GenerateNodesCore(ModelNode node)
        {
            IModelClass modelClass = (node.Parent as IModelDetailView)?.ModelClass;
            foreach (IMemberInfo member in modelClass == null ? new IMemberInfo[0] : ViewMembers(modelClass.TypeInfo).Where(m => node.GetNode(m.Name) == null))
            {
                node.AddNode(new ModelPropertyEditor { PropertyName = member.Name }, member.Name);
            }
        }
    }

    public class ImageSourceNodesGenerator : ModelNodesGeneratorBase
    {
        /// <summary>
        /// This stub's generator adds no nodes, so the application's ImageSources node stays empty
        /// until an updater fills it. In XAF this generator fills the model's image sources.
        /// </summary>
        protected internal override void GenerateNodesCore(ModelNode node)
        {
        }
    }
}

namespace DevExpress.ExpressApp.SystemModule
{
    using DevExpress.ExpressApp.Model;
    using DevExpress.ExpressApp.Templates.ActionContainers;

    public interface IModelApplicationNavigationItems : IModelNode
    {
        IModelRootNavigationItems NavigationItems { get; }
    }

    public interface IModelApplicationCreatableItems : IModelNode
    {
        IModelNode CreatableItems { get; }
    }

    public interface IModelRootNavigationItems : IModelNode
    {
        IModelNavigationItems Items { get; }
        NavigationStyle NavigationStyle { get; set; }
        bool ShowImages { get; set; }
    }

    public interface IModelNavigationItems : IModelNode, IEnumerable<IModelNavigationItem>
    {
        IModelNavigationItem this[string id] { get; }
    }

    public interface IModelNavigationItem : IModelNode
    {
        string Id { get; }
        string Caption { get; set; }
        string ImageName { get; set; }
        bool Visible { get; set; }
        IModelView View { get; set; }
        IModelNavigationItems Items { get; }
    }

    public class ModelRootNavigationItems : ModelNode, IModelRootNavigationItems
    {
        public ModelRootNavigationItems()
        {
            AddNode(new ModelNavigationItems(), "Items");
        }

        public IModelNavigationItems Items => (IModelNavigationItems)GetNode("Items");
        public NavigationStyle NavigationStyle { get => GetValue<NavigationStyle>("NavigationStyle"); set => SetValue("NavigationStyle", value); }
        public bool ShowImages { get => GetValue("ShowImages", true); set => SetValue("ShowImages", value); }
    }

    public class ModelNavigationItems : ModelNodeList<IModelNavigationItem>, IModelNavigationItems
    {
    }

    public class ModelNavigationItem : ModelNode, IModelNavigationItem
    {
        public ModelNavigationItem()
        {
            AddNode(new ModelNavigationItems(), "Items");
        }

        public IModelNavigationItems Items => (IModelNavigationItems)GetNode("Items");
        public IModelView View { get => GetValue<IModelView>("View"); set => SetValue("View", value); }
        public bool Visible { get => GetValue("Visible", true); set => SetValue("Visible", value); }
        public string Caption { get => GetValue<string>("Caption") ?? View?.Caption ?? Id; set => SetValue("Caption", value); }
        public string ImageName { get => GetValue<string>("ImageName") ?? View?.ImageName; set => SetValue("ImageName", value); }
    }

    // The root navigation items: a "Default" group with an item per list view of a class the application shows in
    // navigation (XafApplication.IsShownInNavigation).
    public class NavigationItemNodeGenerator : ModelNodesGeneratorBase
    {
        protected internal override void GenerateNodesCore(ModelNode node)
        {
            IModelNavigationItems items = ((IModelRootNavigationItems)node).Items;
            IModelNavigationItem group = items["Default"] ?? items.AddNode<IModelNavigationItem>("Default");
            foreach (IModelClass modelClass in node.Application.BOModel.Where(c => c.DefaultListView != null && group.Items[c.DefaultListView.Id] == null))
            {
                if (node.Root.Owner == null || node.Root.Owner.IsShownInNavigation(modelClass.TypeInfo))
                {
                    group.Items.AddNode<IModelNavigationItem>(modelClass.DefaultListView.Id).View = modelClass.DefaultListView;
                }
            }
        }
    }
}
