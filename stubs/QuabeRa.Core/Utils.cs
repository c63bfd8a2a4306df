// Stand-in for the QuabeRa utilities (type repository, events, extensions, installation file names).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using QuabeRa.Utils.Attributes;
using QuabeRa.Utils.Interfaces;

namespace QuabeRa.Utils
{
    /// <summary>
    /// Maps service interfaces to the classes registered for them. A class marked [Singleton] is
    /// created once (a public static Instance property of the class is used when it has one); any
    /// other class is created on each request.
    /// </summary>
    public static class TypeRepository
    {
        private static readonly Dictionary<Type, Type> registrations = new Dictionary<Type, Type>();
        private static readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();

        /// <summary>
        /// A later registration for the same interface replaces the earlier one.
        /// </summary>
        public static void Register<T>(Type implementation)
        {
            if (implementation == null)
            {
                throw new ArgumentNullException("implementation");
            }
            lock (registrations)
            {
                registrations[typeof(T)] = implementation;
            }
        }

        public static T GetItem<T>()
        {
            return (T)Create(typeof(T), null, false);
        }

        /// <summary>
        /// Creates the registered class with the argument given to its constructor.
        /// </summary>
        public static T GetItem<T>(object argument)
        {
            return (T)Create(typeof(T), argument, true);
        }

        private static object Create(Type service, object argument, bool withArgument)
        {
            Type implementation;
            object item;
            lock (registrations)
            {
                if (!registrations.TryGetValue(service, out implementation))
                {
                    throw new InvalidOperationException("No class is registered for " + service.FullName + ".");
                }
                bool single = !withArgument && implementation.IsDefined(typeof(SingletonAttribute), true);
                if (single && singletons.TryGetValue(implementation, out item))
                {
                    return item;
                }
                if (withArgument)
                {
                    item = Activator.CreateInstance(implementation, argument);
                }
                else
                {
                    PropertyInfo instance = implementation.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                    item = instance != null ? instance.GetValue(null, null) : null;
                    if (!implementation.IsInstanceOfType(item))
                    {
                        item = Activator.CreateInstance(implementation);
                    }
                }
                if (single)
                {
                    singletons[implementation] = item;
                }
                return item;
            }
        }
    }

    /// <summary>
    /// The framework's own error handler: a message box with the error text.
    /// </summary>
    public class MessageBoxExceptionHandler : IExceptionHandler
    {
        public void ShowError(Exception ex)
        {
            ShowError(ex, ex.Message, "Error");
        }

        public void ShowError(Exception ex, string title)
        {
            ShowError(ex, ex.Message, title);
        }

        public void ShowError(Exception ex, string message, string title)
        {
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}

namespace QuabeRa.Utils.Attributes
{
    /// <summary>
    /// The type repository creates a class marked with this only once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class SingletonAttribute : Attribute
    {
    }
}

namespace QuabeRa.Utils.Interfaces
{
    public interface IExceptionHandler
    {
        void ShowError(Exception ex);
        void ShowError(Exception ex, string title);
        void ShowError(Exception ex, string message, string title);
    }

    public interface ISplashScreen
    {
        void ShowWaitForm();
        void ShowWaitForm(Type type);
        void ShowDefaultWaitForm(string caption, string message);
        void StopDefaultWaitForm();
        void StopWaitForm();
    }
}

namespace QuabeRa.Utils.Events
{
    /// <summary>
    /// A listener of every event assignable to T.
    /// </summary>
    public interface IEventListener
    {
    }

    public interface IEventListener<T> : IEventListener
    {
        void Handle(T message);
    }

    /// <summary>
    /// The service name of the publisher (EventPublisher itself is static).
    /// </summary>
    public interface IEventPublisher
    {
    }

    /// <summary>
    /// Sends an event to each registered listener that implements IEventListener of the event's
    /// type or of one of its base types or interfaces.
    /// </summary>
    public static class EventPublisher
    {
        private static readonly List<object> listeners = new List<object>();

        public static void RegisterListener(object listener)
        {
            lock (listeners)
            {
                if (listener != null && !listeners.Contains(listener))
                {
                    listeners.Add(listener);
                }
            }
        }

        public static void UnregisterListener(object listener)
        {
            lock (listeners)
            {
                listeners.Remove(listener);
            }
        }

        public static void SendEvent(object message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            object[] current;
            lock (listeners)
            {
                current = listeners.ToArray();
            }
            foreach (object listener in current)
            {
                foreach (Type handler in listener.GetType().GetInterfaces())
                {
                    if (handler.IsGenericType && handler.GetGenericTypeDefinition() == typeof(IEventListener<>) && handler.GetGenericArguments()[0].IsInstanceOfType(message))
                    {
                        try
                        {
                            handler.GetMethod("Handle").Invoke(listener, new[] { message });
                        }
                        catch (TargetInvocationException e)
                        {
                            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                    }
                }
            }
        }
    }

    public class SaveObjectEvent
    {
        public SaveObjectEvent(object savedObject)
        {
            SavedObject = savedObject;
            ObjectType = savedObject.GetType();
        }

        public object SavedObject { get; private set; }
        public Type ObjectType { get; private set; }
    }

    public class DeletingObjectEvent
    {
        public DeletingObjectEvent(object deletingObject)
        {
            DeletingObject = deletingObject;
            ObjectType = deletingObject.GetType();
        }

        public object DeletingObject { get; private set; }
        public Type ObjectType { get; private set; }
    }

    public class DeletedObjectEvent
    {
        public DeletedObjectEvent(Type objectType)
        {
            ObjectType = objectType;
        }

        public Type ObjectType { get; private set; }
    }
}

namespace QuabeRa.Utils.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// The [Description] of an enum value, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            DescriptionAttribute description = value.GetAttribute<DescriptionAttribute>();
            return description != null ? description.Description : value.ToString();
        }

        /// <summary>
        /// The attribute T on an enum value's declaration, or null.
        /// </summary>
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            FieldInfo field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            return field == null ? null : (T)Attribute.GetCustomAttribute(field, typeof(T));
        }

        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// True when type derives from or implements parent, an open generic parent included.
        /// </summary>
        public static bool InheritsOrImplements(this Type type, Type parent)
        {
            if (type == null || parent == null)
            {
                return false;
            }
            if (parent.IsAssignableFrom(type))
            {
                return true;
            }
            if (!parent.IsGenericTypeDefinition)
            {
                return false;
            }
            for (Type current = type; current != null; current = current.BaseType)
            {
                if (current.IsGenericType && current.GetGenericTypeDefinition() == parent)
                {
                    return true;
                }
            }
            return type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == parent);
        }

        public static bool ImplementsInterface(this Type type, Type interfaceType)
        {
            return type != null && interfaceType != null && interfaceType.IsInterface && type.InheritsOrImplements(interfaceType);
        }

        public static bool ImplementsInterface<T>(this Type type)
        {
            return type.ImplementsInterface(typeof(T));
        }

        public static bool HasAttribute<T>(this Type type) where T : Attribute
        {
            return type != null && type.IsDefined(typeof(T), true);
        }

        /// <summary>
        /// The image held in the bytes, or null when there are none or they hold no image.
        /// </summary>
        public static Image ToImage(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            try
            {
                using (MemoryStream stream = new MemoryStream(bytes))
                using (Image image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}

namespace QuabeRa.Installation.Enums
{
    /// <summary>
    /// The add-on assemblies of the installation; each description is the file name.
    /// </summary>
    public enum InstallationFiles
    {
        [Description("QuabeRa.Snap.dll")] SnapModule,
        [Description("QuabeRa.Reports.dll")] ReportsModule,
        [Description("QuabeRa.ReportsV2.dll")] ReportsV2Module,
        [Description("QuabeRa.Kpi.dll")] KPIModule,
        [Description("QuabeRa.AuditTrail.dll")] AuditTrailModule,
        [Description("QuabeRa.StateMachine.dll")] StateMachineModule,
        [Description("QuabeRa.Analysis.dll")] AnalysisModule,
        [Description("QuabeRa.Dashboards.dll")] DashboardModule,
        [Description("QuabeRa.Automation.Designers.dll")] AutomationDesigners,
        [Description("Brirera.Automation.dll")] BrireraAutomation
    }
}
