// Stand-in for the XAF types info (DevExpress.ExpressApp.DC): type and member descriptions over reflection.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp.DC
{
    public interface ITypesInfo
    {
        IEnumerable<ITypeInfo> PersistentTypes { get; }
        ITypeInfo FindTypeInfo(Type type);
        ITypeInfo FindTypeInfo(string typeName);
        ITypeInfo RegisterEntity(Type type);
        void RefreshInfo(Type type);
        void RefreshInfo(ITypeInfo info);
    }

    public interface ITypeInfo
    {
        string Name { get; }
        string FullName { get; }
        Type Type { get; }
        bool IsPersistent { get; }
        bool IsAbstract { get; }
        IMemberInfo KeyMember { get; }
        IEnumerable<IMemberInfo> Members { get; }
        IMemberInfo FindMember(string name);
        T FindAttribute<T>() where T : Attribute;
        void AddAttribute(Attribute attribute);
    }

    public interface IMemberInfo
    {
        string Name { get; }
        Type MemberType { get; }
        ITypeInfo MemberTypeInfo { get; }
        ITypeInfo Owner { get; }
        bool IsPersistent { get; }
        bool IsReadOnly { get; }
        bool IsVisible { get; }
        bool IsKey { get; }
        bool IsList { get; }
        string DisplayName { get; }
        T FindAttribute<T>() where T : Attribute;
        void AddAttribute(Attribute attribute);
        object GetValue(object obj);
        void SetValue(object obj, object value);
    }

    // Which types a store (an object space provider) handles.
    public interface IEntityStore
    {
        ICollection<Type> RegisteredEntities { get; }
        Type GetOriginalType(Type type);
    }

    // One TypeInfo per type, made on first request; attributes added at run time stay with it. Entities are the types
    // registered (exported types are registered by XafApplication.Setup).
    public class TypesInfo : ITypesInfo
    {
        private readonly Dictionary<Type, TypeInfo> types = new Dictionary<Type, TypeInfo>();
        internal readonly List<Type> Entities = new List<Type>();

        public IEnumerable<ITypeInfo> PersistentTypes => Entities.ToList().Select(FindTypeInfo).Where(t => t.IsPersistent).ToList();

        public ITypeInfo FindTypeInfo(Type type)
        {
            if (type == null)
            {
                return null;
            }
            lock (types)
            {
                TypeInfo info;
                if (!types.TryGetValue(type, out info))
                {
                    types[type] = info = new TypeInfo(this, type);
                }
                return info;
            }
        }

        // By full name, among the loaded assemblies; null when there is no such type.
        public ITypeInfo FindTypeInfo(string typeName)
        {
            Type type = string.IsNullOrEmpty(typeName) ? null : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName, false)).FirstOrDefault(t => t != null);
            return FindTypeInfo(type);
        }

        public ITypeInfo RegisterEntity(Type type)
        {
            lock (types)
            {
                if (!Entities.Contains(type))
                {
                    Entities.Add(type);
                }
            }
            return FindTypeInfo(type);
        }

        public void RefreshInfo(Type type) => RefreshInfo(FindTypeInfo(type));

        public void RefreshInfo(ITypeInfo info) => (info as TypeInfo)?.Refresh();
    }

    public class TypeInfo : ITypeInfo
    {
        private readonly TypesInfo owner;
        private readonly List<Attribute> added = new List<Attribute>();
        private List<MemberInfo> members;

        public TypeInfo(TypesInfo owner, Type type)
        {
            this.owner = owner;
            Type = type;
        }

        public Type Type { get; }
        public string Name => Type.Name;
        public string FullName => Type.FullName;
        public bool IsAbstract => Type.IsAbstract;
        public IMemberInfo KeyMember => Members.FirstOrDefault(m => m.IsKey);
        public IEnumerable<IMemberInfo> Members => (members ?? Refresh()).ToList();
        public IEnumerable<Attribute> Attributes => Type.GetCustomAttributes(true).OfType<Attribute>().Concat(added).ToList();

        // An XPO class with a table: a non-abstract PersistentBase class with a key, not itself [NonPersistent].
        public bool IsPersistent => typeof(PersistentBase).IsAssignableFrom(Type) && !Type.IsAbstract && !Type.ContainsGenericParameters
            && Type.GetCustomAttributes(typeof(NonPersistentAttribute), false).Length == 0 && KeyMember != null;

        public IMemberInfo FindMember(string name) => Members.FirstOrDefault(m => m.Name == name);
        public T FindAttribute<T>() where T : Attribute => Attributes.OfType<T>().FirstOrDefault();
        public void AddAttribute(Attribute attribute) => added.Add(attribute);

        // Reads the public properties again (of an interface: with its base interfaces); members already known keep
        // their added attributes.
        internal List<MemberInfo> Refresh()
        {
            List<MemberInfo> old = members ?? new List<MemberInfo>();
            IEnumerable<PropertyInfo> properties = Type.IsInterface ? new[] { Type }.Concat(Type.GetInterfaces()).SelectMany(i => i.GetProperties())
                : Type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            return members = properties.Where(p => p.GetIndexParameters().Length == 0).GroupBy(p => p.Name)
                .Select(g => old.FirstOrDefault(m => m.Name == g.Key) ?? new MemberInfo(owner, this, g.First())).ToList();
        }

        public override string ToString() => FullName;
    }

    public class MemberInfo : IMemberInfo
    {
        private readonly TypesInfo typesInfo;
        private readonly List<Attribute> added = new List<Attribute>();

        public MemberInfo(TypesInfo typesInfo, ITypeInfo owner, PropertyInfo property)
        {
            this.typesInfo = typesInfo;
            Owner = owner;
            Property = property;
        }

        public PropertyInfo Property { get; }
        public ITypeInfo Owner { get; }
        public string Name => Property.Name;
        public Type MemberType => Property.PropertyType;
        public ITypeInfo MemberTypeInfo => typesInfo.FindTypeInfo(MemberType);
        public bool IsKey => FindAttribute<KeyAttribute>() != null;
        public bool IsList => typeof(System.Collections.IList).IsAssignableFrom(MemberType);
        public bool IsReadOnly => Property.GetSetMethod() == null;
        private bool IsXpoMember => Property.DeclaringType.Assembly == typeof(PersistentBase).Assembly;

        // Stored by XPO: a read/write (or [Persistent]) property of a persistent class, not a collection, not
        // [NonPersistent], declared outside the XPO base classes.
        public bool IsPersistent => typeof(PersistentBase).IsAssignableFrom(Owner.Type) && !IsXpoMember && !IsList
            && FindAttribute<NonPersistentAttribute>() == null && (!IsReadOnly || FindAttribute<PersistentAttribute>() != null);

        // Shown in views: not [Browsable(false)] and not a member of the XPO base classes.
        public bool IsVisible => (FindAttribute<BrowsableAttribute>()?.Browsable ?? true) && !IsXpoMember;

        public string DisplayName => FindAttribute<DisplayNameAttribute>()?.DisplayName ?? Utils.CaptionHelper.ConvertCompoundName(Name);

        public T FindAttribute<T>() where T : Attribute => Property.GetCustomAttributes(true).OfType<Attribute>().Concat(added).OfType<T>().FirstOrDefault();
        public void AddAttribute(Attribute attribute) => added.Add(attribute);
        public object GetValue(object obj) => obj == null ? null : Property.GetValue(obj, null);
        public void SetValue(object obj, object value) => Property.SetValue(obj, value, null);
        public override string ToString() => Name;
    }

    public class NonPersistentTypeInfoSource : IEntityStore
    {
        public NonPersistentTypeInfoSource(ITypesInfo typesInfo)
        {
            TypesInfo = typesInfo;
        }

        public ITypesInfo TypesInfo { get; }
        public virtual ICollection<Type> RegisteredEntities => ((TypesInfo as TypesInfo)?.Entities ?? new List<Type>()).Where(t => !typeof(PersistentBase).IsAssignableFrom(t)).ToList();
        public virtual Type GetOriginalType(Type type) => type;
    }
}

namespace DevExpress.ExpressApp.DC.Xpo
{
    public class XpoTypeInfoSource : IEntityStore
    {
        public XpoTypeInfoSource(ITypesInfo typesInfo)
        {
            TypesInfo = typesInfo;
        }

        public ITypesInfo TypesInfo { get; }
        public virtual ICollection<Type> RegisteredEntities => TypesInfo.PersistentTypes.Select(t => t.Type).ToList();
        /// <summary>
        /// The type comes back unchanged in this stub; XAF's XpoTypeInfoSource maps the classes it
        /// generates for domain component interfaces back to those interfaces.
        /// </summary>
        public virtual Type GetOriginalType(Type type) => type;
    }
}

namespace DevExpress.ExpressApp
{
    public static class XafTypesInfo
    {
        public static DC.ITypesInfo Instance { get; } = new DC.TypesInfo();
    }
}
