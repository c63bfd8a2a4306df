// Stand-in for XAF modules, module updaters and the framework's named modules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.Updating;
using DevExpress.Persistent.Base.General;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp
{
    // A module: the types it exports, the modules it needs, the controllers of its assembly, and hooks into setup,
    // the types info, the model and the database update.
    public class ModuleBase : Component
    {
        public List<Type> AdditionalExportedTypes { get; } = new List<Type>();
        public List<Type> RequiredModuleTypes { get; } = new List<Type>();
        public XafApplication Application { get; internal set; }

        public static bool IsExportedType(Type type) => type.IsClass && type.IsPublic && !type.ContainsGenericParameters && typeof(PersistentBase).IsAssignableFrom(type);

        public virtual IEnumerable<Type> GetExportedTypes() => AdditionalExportedTypes;

        // The controller classes of the module's assembly (a DialogController only on request).
        protected internal virtual IEnumerable<Type> GetDeclaredControllerTypes() => ModuleHelper.CollectExportedTypesFromAssembly(GetType().Assembly,
            t => typeof(Controller).IsAssignableFrom(t) && !t.IsAbstract && !typeof(SystemModule.DialogController).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);

        public virtual void Setup(ApplicationModulesManager moduleManager)
        {
        }

        public virtual void Setup(XafApplication application) => Application = application;

        public virtual void CustomizeTypesInfo(ITypesInfo typesInfo)
        {
        }

        public virtual void AddGeneratorUpdaters(ModelNodesGeneratorUpdaters updaters)
        {
        }

        public virtual IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) => ModuleUpdater.EmptyModuleUpdaters;
    }

    public static class ModuleHelper
    {
        public static IEnumerable<Type> CollectExportedTypesFromAssembly(Assembly assembly, Predicate<Type> isExportedType)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.IsPublic && !t.ContainsGenericParameters && (isExportedType == null || isExportedType(t))).ToList();
        }
    }
}

namespace DevExpress.ExpressApp.Updating
{
    public class ModuleUpdater
    {
        public static readonly IEnumerable<ModuleUpdater> EmptyModuleUpdaters = new ModuleUpdater[0];

        public ModuleUpdater(IObjectSpace objectSpace, Version currentDBVersion)
        {
            ObjectSpace = objectSpace;
            CurrentDBVersion = currentDBVersion;
        }

        public IObjectSpace ObjectSpace { get; }
        public Version CurrentDBVersion { get; }

        public virtual void UpdateDatabaseBeforeUpdateSchema()
        {
        }

        public virtual void UpdateDatabaseAfterUpdateSchema()
        {
        }
    }

    // Runs the modules' updaters around a schema update of the registered persistent classes, in one object space of
    // the application, and commits.
    public class DatabaseUpdater
    {
        private readonly XafApplication application;

        public DatabaseUpdater(XafApplication application)
        {
            this.application = application;
        }

        public void Update()
        {
            using (IObjectSpace objectSpace = application.CreateObjectSpace())
            {
                // Every module gets version 0.0 as its database version in this stub, so updaters
                // run as if the database were new each time; XAF's DatabaseUpdater reads the
                // module versions stored in the database and compares them with the modules' own
                // versions.
                List<ModuleUpdater> updaters = application.Modules.SelectMany(m => m.GetModuleUpdaters(objectSpace, new Version(0, 0)) ?? ModuleUpdater.EmptyModuleUpdaters).ToList();
                updaters.ForEach(u => u.UpdateDatabaseBeforeUpdateSchema());
                (objectSpace as Xpo.XPObjectSpace)?.Session.UpdateSchema(application.TypesInfo.PersistentTypes.Select(t => t.Type).ToArray());
                updaters.ForEach(u => u.UpdateDatabaseAfterUpdateSchema());
                objectSpace.CommitChanges();
            }
        }
    }
}

namespace DevExpress.ExpressApp.SystemModule
{
    // The core module: its assembly has the system controllers; it exports AboutInfo, whose detail view has the items
    // Logo (an image) and AboutText (a text).
    public class SystemModule : ModuleBase
    {
        public SystemModule()
        {
            AdditionalExportedTypes.Add(typeof(AboutInfo));
        }

        public override void AddGeneratorUpdaters(ModelNodesGeneratorUpdaters updaters) => updaters.Add(new AboutInfoItemsUpdater());

        private class AboutInfoItemsUpdater : ModelNodesGeneratorUpdater<ModelDetailViewItemsNodesGenerator>
        {
            public override void UpdateNode(ModelNode node)
            {
                if ((node.Parent as IModelDetailView)?.ModelClass?.TypeInfo.Type == typeof(AboutInfo) && node.GetNode("Logo") == null)
                {
                    node.AddNode<IModelStaticImage>("Logo").ImageName = "Logo";
                    node.AddNode<IModelStaticText>("AboutText").Text = AboutInfo.Instance.AboutInfoString;
                }
            }
        }
    }

    public class AboutInfo
    {
        public static AboutInfo Instance { get; } = new AboutInfo();

        [Browsable(false)]
        public string AboutInfoString { get; set; }

        [Browsable(false)]
        public string ProductName { get; set; }

        [Browsable(false)]
        public string Version { get; set; }

        [Browsable(false)]
        public string Copyright { get; set; }

        [Browsable(false)]
        public string Company { get; set; }
    }
}

namespace DevExpress.ExpressApp.SystemModule.Notifications
{
    public class PostponeTime
    {
        public string Id { get; set; }
        public TimeSpan RemindIn { get; set; }
        public string Caption { get; set; }
        public override string ToString() => Caption;
    }
}

namespace DevExpress.ExpressApp.Notifications
{
    // Collects the notification objects of a type with the criteria the CustomizeNotificationCollectionCriteria
    // handlers give (kept per type in Criteria).
    public class NotificationsProviderBase
    {
        public event EventHandler<CustomizeCollectionCriteriaEventArgs> CustomizeNotificationCollectionCriteria;

        public IDictionary<Type, CriteriaOperator> Criteria { get; } = new Dictionary<Type, CriteriaOperator>();

        public CriteriaOperator GetCollectionCriteria(Type type)
        {
            CustomizeCollectionCriteriaEventArgs args = new CustomizeCollectionCriteriaEventArgs(type);
            CustomizeNotificationCollectionCriteria?.Invoke(this, args);
            return Criteria[type] = args.Criteria;
        }

        public IList GetNotificationItems(IObjectSpace objectSpace, Type type) => objectSpace.GetObjects(type, GetCollectionCriteria(type));
    }

    public class DefaultNotificationsProvider : NotificationsProviderBase
    {
    }

    public class NotificationsModule : ModuleBase
    {
        public DefaultNotificationsProvider DefaultNotificationsProvider { get; } = new DefaultNotificationsProvider();
    }
}

namespace DevExpress.ExpressApp.Notifications.Win
{
    public class NotificationsWindowsFormsModule : ModuleBase
    {
        public NotificationsWindowsFormsModule()
        {
            RequiredModuleTypes.Add(typeof(NotificationsModule));
        }
    }
}

namespace DevExpress.ExpressApp.Scheduler
{
    public class SchedulerNotificationsProvider : Notifications.NotificationsProviderBase
    {
    }

    public abstract class SchedulerModuleBase : ModuleBase
    {
        public SchedulerNotificationsProvider NotificationsProvider { get; } = new SchedulerNotificationsProvider();
    }
}

namespace DevExpress.ExpressApp.Scheduler.Win
{
    public class SchedulerWindowsFormsModule : SchedulerModuleBase
    {
    }
}

namespace DevExpress.ExpressApp.CloneObject
{
    public class CloneObjectModule : ModuleBase
    {
    }
}

namespace DevExpress.ExpressApp.ConditionalAppearance
{
    public class ConditionalAppearanceModule : ModuleBase
    {
    }
}

namespace DevExpress.ExpressApp.PivotGrid
{
    public class PivotGridModule : ModuleBase
    {
    }
}

namespace DevExpress.ExpressApp.PivotGrid.Win
{
    public class PivotGridWindowsFormsModule : ModuleBase
    {
        public PivotGridWindowsFormsModule()
        {
            RequiredModuleTypes.Add(typeof(PivotGridModule));
        }
    }
}

namespace DevExpress.ExpressApp.TreeListEditors
{
    public abstract class TreeListEditorsModuleBase : ModuleBase
    {
    }
}

namespace DevExpress.ExpressApp.TreeListEditors.Win
{
    public class TreeListEditorsWindowsFormsModule : TreeListEditorsModuleBase
    {
    }
}

namespace DevExpress.ExpressApp.ViewVariantsModule
{
    public class ViewVariantsModule : ModuleBase
    {
    }
}

namespace DevExpress.ExpressApp.Objects
{
    public class BusinessClassLibraryCustomizationModule : ModuleBase
    {
    }
}

namespace DevExpress.ExpressApp.FileAttachments.Win
{
    public class FileAttachmentsWindowsFormsModule : ModuleBase
    {
    }
}

namespace DevExpress.Persistent.Base
{
    public static class CalculatedPersistentAliasHelper
    {
        // Reads the members of the persistent classes again (there are no calculated aliases to mark).
        public static void CustomizeTypesInfo(ITypesInfo typesInfo) => typesInfo.PersistentTypes.ToList().ForEach(typesInfo.RefreshInfo);
    }
}
