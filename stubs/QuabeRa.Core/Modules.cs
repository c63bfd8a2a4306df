// Stand-in for the QuabeRa modules, registrations, commands and small desktop pieces.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using QuabeRa.Core.Interfaces;
using QuabeRa.Data;
using QuabeRa.Data.Events;
using QuabeRa.Data.Interfaces;
using QuabeRa.Utils;
using QuabeRa.Utils.Events;
using QuabeRa.Utils.Interfaces;

namespace QuabeRa.Core
{
    /// <summary>
    /// The framework's core module; its window controller gives the main window the data file
    /// actions.
    /// </summary>
    public class CoreModule : DevExpress.ExpressApp.ModuleBase
    {
    }

    /// <summary>
    /// Backup, Restore and Repair of the data file on the main window: each sends its event to
    /// the listeners (the program's data service).
    /// </summary>
    public class DatabaseWindowController : WindowController
    {
        public DatabaseWindowController()
        {
            TargetWindowType = WindowType.Main;
            BackupAction = CreateAction("DatabaseBackup", "Backup", () => new DatabaseBackupEvent());
            RestoreAction = CreateAction("DatabaseRestore", "Restore", () => new DatabaseRestoreEvent());
            RepairAction = CreateAction("DatabaseRepair", "Repair", () => new DatabaseRepairEvent());
        }

        public SimpleAction BackupAction { get; private set; }
        public SimpleAction RestoreAction { get; private set; }
        public SimpleAction RepairAction { get; private set; }

        private SimpleAction CreateAction(string id, string caption, Func<object> message)
        {
            SimpleAction action = new SimpleAction(this, id, PredefinedCategory.Unspecified);
            action.Caption = caption;
            action.ToolTip = caption + " the data file";
            action.Execute += (sender, e) => EventPublisher.SendEvent(message());
            return action;
        }
    }
}

namespace QuabeRa.ModuleBase.Builder
{
    /// <summary>
    /// Registers the framework's own services; the program registers its own after this.
    /// </summary>
    public static class RepositoryBuilder
    {
        public static void MapClasses()
        {
            TypeRepository.Register<IConnection>(typeof(Connection));
            TypeRepository.Register<IConnectionManager>(typeof(ConnectionManager));
            TypeRepository.Register<IDatabaseTools>(typeof(DataFileMaintenance));
            TypeRepository.Register<IExceptionHandler>(typeof(MessageBoxExceptionHandler));
        }
    }
}

namespace QuabeRa.ModuleBase.Helper
{
    public static class FormHelper
    {
        /// <summary>
        /// Gives the form the software's icon (IconPath, relative to the program's folder), or
        /// icon.ico beside the program; the form keeps its icon when neither can be read.
        /// </summary>
        public static void SetIcon(Form form)
        {
            string iconPath = null;
            try
            {
                iconPath = TypeRepository.GetItem<ISoftware>().Software.IconPath;
            }
            catch (Exception)
            {
            }
            foreach (string path in new[] { iconPath, "icon.ico" })
            {
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }
                string file = Path.IsPathRooted(path) ? path : Path.Combine(Application.StartupPath, path);
                if (File.Exists(file))
                {
                    try
                    {
                        form.Icon = new Icon(file);
                        return;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}

namespace QuabeRa.Commands.Interfaces
{
    public interface IUpdateUI
    {
        event EventHandler UpdateUI;
    }
}

namespace QuabeRa.Commands
{
    /// <summary>
    /// A command of a command bar that works on its control (T).
    /// </summary>
    public abstract class CommandControl<T>
    {
        protected CommandControl(T source)
        {
            Control = source;
        }

        public T Control { get; private set; }

        protected virtual string ImageResourcePrefix
        {
            get { return string.Empty; }
        }

        public virtual string ImageName
        {
            get { return string.Empty; }
        }

        public virtual string Caption
        {
            get { return ImageName; }
        }

        /// <summary>
        /// The embedded image ImageResourcePrefix.ImageName.png of the command's assembly, or null.
        /// </summary>
        public Image Image
        {
            get
            {
                using (Stream stream = GetType().Assembly.GetManifestResourceStream(ImageResourcePrefix + "." + ImageName + ".png"))
                using (Image image = stream == null ? null : Image.FromStream(stream))
                {
                    return image == null ? null : new Bitmap(image);
                }
            }
        }

        public virtual bool CanExecute()
        {
            return true;
        }

        public abstract void Execute();
    }
}

namespace QuabeRa.Browser.Interfaces
{
    public interface IBrowserControl
    {
        void BrowserStop();
    }
}

namespace QuabeRa.Browser.Helper
{
    using QuabeRa.Browser.Interfaces;

    public static class BrowserHelper
    {
        public static IBrowserControl GetBrowser(string url)
        {
            return new BrowserControl(url);
        }
    }

    /// <summary>
    /// Shows the web address it is given (it renders no pages).
    /// </summary>
    public class BrowserControl : Label, IBrowserControl
    {
        public BrowserControl(string url)
        {
            Text = url;
            TextAlign = ContentAlignment.MiddleCenter;
            Height = 60;
        }

        /// <summary>
        /// Nothing is loading in this control, so there is nothing to stop.
        /// </summary>
        public void BrowserStop()
        {
        }
    }
}

namespace QuabeRa.Core.NonPersistent
{
    /// <summary>
    /// Keeps the objects of non-persistent classes that the application's object spaces commit and hands them
    /// to every object space that asks for objects of their class.
    /// </summary>
    public class NonPersistentService
    {
        private readonly List<object> objects = new List<object>();

        public NonPersistentService()
        {
            XafApplication application = TypeRepository.GetItem<IApplication>().Application;
            if (application != null)
            {
                application.ObjectSpaceCreated += Application_ObjectSpaceCreated;
            }
        }

        private void Application_ObjectSpaceCreated(object sender, ObjectSpaceCreatedEventArgs e)
        {
            NonPersistentObjectSpace objectSpace = e.ObjectSpace as NonPersistentObjectSpace;
            if (objectSpace != null)
            {
                objectSpace.ObjectsGetting += ObjectsGetting;
                objectSpace.Committing += delegate
                {
                    foreach (object obj in objectSpace.ModifiedObjects)
                    {
                        objects.Remove(obj);
                        if (!objectSpace.IsDeletedObject(obj))
                        {
                            objects.Add(obj);
                        }
                    }
                };
            }
        }

        protected virtual void ObjectsGetting(object sender, ObjectsGettingEventArgs e)
        {
            e.Objects = objects.Where(e.ObjectType.IsInstanceOfType).ToList();
        }
    }
}

namespace QuabeRa.Images.Module
{
    public class ImagesModule : DevExpress.ExpressApp.ModuleBase
    {
    }
}

namespace QuabeRa.Import.Module
{
    public class ImportModule : DevExpress.ExpressApp.ModuleBase
    {
    }
}

namespace QuabeRa.Spreadsheet.Module
{
    public class SpreadsheetModule : DevExpress.ExpressApp.ModuleBase
    {
    }
}

namespace QuabeRa.Word.Module
{
    public class DesktopWordModule : DevExpress.ExpressApp.ModuleBase
    {
    }
}
