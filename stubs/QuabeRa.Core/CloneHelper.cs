// Stand-in for the QuabeRa object copier: copies persistent objects from one data file into another.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DevExpress.Xpo;
using QuabeRa.Data.Interfaces;

namespace QuabeRa.Data.Helper
{
    /// <summary>
    /// Copies objects of Source into Target. With sync an object keeps
    /// its key and an object of the target with that key is updated instead of a new one made.
    /// Each source object is copied once.
    /// </summary>
    public class CloneHelper
    {
        private readonly Dictionary<object, object> clones = new Dictionary<object, object>(new ReferenceComparer());

        public CloneHelper(Session source, Session target)
        {
            if (source == null || target == null)
            {
                throw new ArgumentNullException(source == null ? "source" : "target");
            }
            Source = source;
            Target = target;
            SourceSession = new DbSession(source);
            TargetSession = new DbSession(target);
        }

        public Session Source { get; private set; }
        public Session Target { get; private set; }
        public IDbSession SourceSession { get; private set; }
        public IDbSession TargetSession { get; private set; }

        /// <summary>
        /// The copy of a persistent object in Target (other values are given back as they are).
        /// With includeReferences the referenced objects and the children of associations are
        /// copied too; without, references point at the target's objects with the same key.
        /// </summary>
        public object Clone(object original, bool sync, bool includeReferences)
        {
            return Clone(original, sync, includeReferences, null);
        }

        private object Clone(object original, bool sync, bool includeReferences, object parent)
        {
            if (!(original is PersistentBase))
            {
                return original;
            }
            object clone;
            if (clones.TryGetValue(original, out clone))
            {
                return clone;
            }
            Type type = original.GetType();
            PropertyInfo key = KeyProperty(type);
            object keyValue = key != null ? key.GetValue(original, null) : null;
            if (sync && keyValue != null)
            {
                clone = Target.GetObjectByKey(type, keyValue);
            }
            if (clone == null)
            {
                clone = Activator.CreateInstance(type, Target);
                if (sync && key != null && key.CanWrite)
                {
                    key.SetValue(clone, keyValue, null);
                }
            }
            clones[original] = clone;
            CloneProperties(original, clone, sync, includeReferences, parent);
            return clone;
        }

        /// <summary>
        /// Copies the persistent values and references, and with includeReferences the children
        /// of the associations.
        /// </summary>
        protected virtual void CloneProperties(object original, object clone, bool sync, bool includeReferences = true, object parent = null)
        {
            Type type = original.GetType();
            PropertyInfo key = KeyProperty(type);
            foreach (PropertyInfo property in PersistentProperties(type))
            {
                if (key != null && property.Name == key.Name)
                {
                    continue;
                }
                if (typeof(XPBaseCollection).IsAssignableFrom(property.PropertyType))
                {
                    if (includeReferences && property.IsDefined(typeof(AssociationAttribute), true))
                    {
                        IList children = (IList)property.GetValue(clone, null);
                        foreach (object child in ((IEnumerable)property.GetValue(original, null)).Cast<object>().ToList())
                        {
                            object childClone = Clone(child, sync, true, clone);
                            if (!children.Contains(childClone))
                            {
                                children.Add(childClone);
                            }
                        }
                    }
                    continue;
                }
                if (property.GetSetMethod() == null)
                {
                    continue;
                }
                object value = property.GetValue(original, null);
                if (value is PersistentBase)
                {
                    value = includeReferences || clones.ContainsKey(value) ? Clone(value, sync, includeReferences, clone) : FindInTarget(value);
                    if (value == null)
                    {
                        continue;
                    }
                }
                property.SetValue(clone, value, null);
            }
        }

        private object FindInTarget(object value)
        {
            PropertyInfo key = KeyProperty(value.GetType());
            return key == null ? null : Target.GetObjectByKey(value.GetType(), key.GetValue(value, null));
        }

        private static PropertyInfo KeyProperty(Type type)
        {
            List<PropertyInfo> properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).ToList();
            return properties.FirstOrDefault(p => p.IsDefined(typeof(KeyAttribute), true)) ?? properties.FirstOrDefault(p => p.Name == "Oid");
        }

        /// <summary>
        /// Public readable properties declared outside XPO itself and not [NonPersistent].
        /// </summary>
        private static IEnumerable<PropertyInfo> PersistentProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.DeclaringType.Assembly != typeof(PersistentBase).Assembly
                    && !p.IsDefined(typeof(NonPersistentAttribute), true))
                .GroupBy(p => p.Name).Select(g => g.Aggregate((a, b) => a.DeclaringType.IsSubclassOf(b.DeclaringType) ? a : b));
        }

        private class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
