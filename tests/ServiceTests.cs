/*
 * Starts the example software and reaches its registered services through TypeRepository.GetItem,
 * the way callers in the program reach them. The tests cover the exception handler's dialogs, the
 * customizing rules, the loading of add-on modules, form lookup by name, the library connection,
 * the web API address, and the configurations' file paths and versions, plus non-persistent
 * objects passed between object spaces. WithDialogs drives every dialog an action opens: windows
 * already open are ignored, each new visible window goes to the next answer in order, and windows
 * beyond the answers are closed and counted. Files and rows a test creates are removed in finally
 * blocks.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brirera.Desktop;
using Brirera.Desktop.Factory;
using Brirera.Desktop.Model;
using Brirera.Desktop.Module.Configuration;
using Brirera.Desktop.Sessions;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using Microsoft.CSharp;
using NUnit.Framework;
using QuabeRa.Api.BusinessObjects;
using QuabeRa.Core.Brirera.Configuration;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Interfaces;
using QuabeRa.Core.Settings;
using QuabeRa.Data.Interfaces;
using QuabeRa.Utils;
using QuabeRa.Utils.Interfaces;

namespace Brirera.Tests
{
    /// <summary>
    /// The handlers and services that the program registers, reached the way their callers reach them.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Runs the action and hands each dialog that opens meanwhile to the next answer; a dialog beyond the
        /// answers is closed and counted.
        /// </summary>
        private static int WithDialogs(Action action, params Action<Form>[] answers)
        {
            // The answers are used in the order given, one per new dialog.
            var queue = new Queue<Action<Form>>(answers);
            // A snapshot of the windows already open, so the main window and any others open
            // beforehand are never treated as dialogs.
            var seen = Application.OpenForms.Cast<Form>().ToList();
            int unexpected = 0;
            var timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // Only visible windows count. Once handled, a window goes into seen, so it is not
                // handled again on a later tick while it is still closing.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !seen.Contains(f));
                if (dialog != null)
                {
                    seen.Add(dialog);
                    if (queue.Count > 0)
                    {
                        // The answer must close the dialog, usually by clicking a button, so that
                        // the action can go on.
                        queue.Dequeue()(dialog);
                    }
                    else
                    {
                        unexpected++;
                        // Closing the extra dialog lets the action return. The count goes back to
                        // the caller, and the tests here expect zero.
                        dialog.Close();
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            // An empty queue means at least as many dialogs opened as answers were given.
            Assert.That(queue, Is.Empty);
            return unexpected;
        }

        /// <summary>
        /// First throws if the dialog has no button with that text, which fails the test.
        /// </summary>
        private static void Click(Form dialog, string button) => dialog.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();

        /// <summary>
        /// Reads the message through the non-public field msgbox_text of the box's runtime type.
        /// </summary>
        private static string MessageOf(Form box) => (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);

        [Test]
        public void TheErrorBoxSavesTheWholeErrorToTheChosenTextFileOnYesAndNothingOnNo()
        {
            ExampleSoftware.Start();
            var handler = TypeRepository.GetItem<IExceptionHandler>();
            Exception error;
            try
            {
                // The error is thrown and caught so that it carries a stack trace, which names
                // this test method; the assertion on the saved file checks for that name.
                throw new InvalidOperationException("Outer failure", new IOException("Inner failure"));
            }
            catch (Exception e)
            {
                error = e;
            }
            // A unique temp file, so the saved content comes only from this run.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            string message = null, title = null;
            // Yes opens a save dialog. Its answer types the path into the combo box whose type is
            // exactly ComboBox and whose text is empty, then clicks Save.
            Assert.That(WithDialogs(() => handler.ShowError(error, "A error occurred on startup", "Application Error"),
                box => { message = MessageOf(box); title = box.Text; Click(box, "Yes"); },
                save => { save.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.Text == "").Text = file; Click(save, "Save"); }), Is.Zero);
            Assert.That(title, Is.EqualTo("Application Error"));
            Assert.That(message, Does.StartWith("A error occurred on startup"));
            // The file holds the outer message, the inner message and the stack trace.
            Assert.That(File.ReadAllText(file), Does.Contain("Outer failure").And.Contain("Inner failure").And.Contain(nameof(TheErrorBoxSavesTheWholeErrorToTheChosenTextFileOnYesAndNothingOnNo)));

            // Without a message or title, the box shows the title "Error" and starts with the
            // exception's message. No opens nothing further, so there are no unexpected dialogs.
            Assert.That(WithDialogs(() => handler.ShowError(error), box => { message = MessageOf(box); title = box.Text; Click(box, "No"); }), Is.Zero);
            Assert.That(title, Is.EqualTo("Error"));
            Assert.That(message, Does.StartWith("Outer failure"));
        }

        [Test]
        public void CustomizingIsRefusedForADisabledTypeAndForEveryTypeWhileTheProgramIsInstalled()
        {
            ExampleSoftware.Start();
            var service = TypeRepository.GetItem<ICustomizingService>();
            // Disabling goes into state shared by the service, so a fresh lookup through the
            // repository refuses ProjectObject too.
            service.DisableCustomization(typeof(ProjectObject));
            Assert.That(TypeRepository.GetItem<ICustomizingService>().CanCustomize(typeof(ProjectObject)), Is.False);
            Assert.That(service.CanCustomize(typeof(FormObject)), Is.True);
            // While a desktop.xml exists in the program folder, customizing is refused for every
            // type. The file is deleted in finally, so later tests can customize again.
            string config = Path.Combine(Application.StartupPath, "desktop.xml");
            File.WriteAllText(config, "<DesktopConfiguration />");
            try
            {
                Assert.That(service.CanCustomize(typeof(FormObject)), Is.False);
            }
            finally
            {
                File.Delete(config);
            }
        }

        [Test]
        public void AnEnabledAddonRequiresTheModulesOfItsAssemblyInTheProgramsFolder()
        {
            ExampleSoftware.Start();
            // Compiles a small assembly into the program folder under the file name the KPI add-on
            // uses.
            string file = Path.Combine(Application.StartupPath, "QuabeRa.Kpi.dll");
            // References System and the ExpressApp assembly from the program folder, so that
            // ModuleBase resolves.
            var parameters = new CompilerParameters(new[] { "System.dll", Path.Combine(Application.StartupPath, "DevExpress.ExpressApp.v17.2.dll") }, file);
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "public class KpiModule : DevExpress.ExpressApp.ModuleBase { } public class KpiChartsModule : KpiModule { }");
            Assert.That(compiled.Errors.HasErrors, Is.False);
            var software = TypeRepository.GetItem<ISoftware>().Software;
            var session = (UnitOfWork)software.Session;
            // An enabled KPI add-on row is committed, so the module reads it when it lists its
            // required modules.
            var kpi = new SoftwareAddonObject(session) { Addon = SoftwareComponent.KPI, IsEnabled = true, Software = software };
            session.CommitChanges();
            try
            {
                Assert.That(new BRIRERAWindowsFormsModule().RequiredModuleTypes.Select(t => t.FullName), Does.Contain("KpiModule").And.No.Contain("KpiChartsModule"));
                // The Security component yields no modules, so null is returned.
                Assert.That(ComponentFactory.GetModules(SoftwareComponent.Security), Is.Null);
                // The Reports component's assembly is not in the program folder, so a
                // FileNotFoundException is thrown.
                Assert.That(() => ComponentFactory.GetModules(SoftwareComponent.Reports), Throws.InstanceOf<FileNotFoundException>());
            }
            finally
            {
                // The row and the compiled file are removed, so later starts see no add-on.
                kpi.Delete();
                session.CommitChanges();
                File.Delete(file);
            }
        }

        [Test]
        public void AFormIsFoundByViewIdByCaptionAndByGeneratedClassName()
        {
            ExampleSoftware.Start();
            // The part before "_ListView" names the form's class. An empty prefix finds no form.
            Assert.That(ModelHelper.GetFormView("SalesOrder_ListView").Name, Is.EqualTo("Sales Order"));
            Assert.That(ModelHelper.GetFormView("_ListView"), Is.Null);
            // The list caption "Quick Notes" finds the form "Quick Note". The full generated class
            // name finds it too, but the same short name in another namespace does not.
            Assert.That(ModelHelper.GetFormFromCaption("Quick Notes").Name, Is.EqualTo("Quick Note"));
            Assert.That(ModelHelper.GetFormFromName("QuabeRa.Builder.Client.UI.QuickNote").Name, Is.EqualTo("Quick Note"));
            Assert.That(ModelHelper.GetFormFromName("Other.QuickNote"), Is.Null);
        }

        [Test]
        public void TheLibraryConnectionIsASessionOnTheDesktopConfigurationsDataFile()
        {
            ExampleSoftware.Start();
            // The session is disposed by the using block, after its commit.
            using (IDbSession library = TypeRepository.GetItem<ILibraryConnection>().GetSession())
            {
                new ProjectObject(library.Session) { Name = "Library", FolderName = "library" }.Save();
                ((UnitOfWork)library.Session).CommitChanges();
            }
            // The default desktop configuration names the file in which the committed row is
            // expected.
            string data = new BrireraDesktopConfiguration().DatabasePath;
            Assert.That(data, Is.EqualTo(Path.Combine(DesktopConfiguration.StorageDirectory, "SelleZa.brirera")));
            Assert.That(ExampleSoftware.Sql(data, "SELECT FolderName FROM ProjectObject WHERE Name = @p0", "Library"), Is.EqualTo("library"));
        }

        [Test]
        public void TheWebApiResourceIsTheProjectFolderTheDatabaseAndTheLowerCaseTable()
        {
            // The objects are created without a session and are only used to build an address.
            var database = new WebsiteDatabaseObject(null) { Url = "http://localhost/", DatabaseName = "shopdb" };
            var form = new WebDataFormObject(null) { TableName = "Orders", Project = new ProjectObject(null) { FolderName = "shop" } };
            // The address joins the base address, the project folder, the database, "index.php"
            // and the table name in lower case, so "Orders" becomes "orders".
            Assert.That(new BrireraWebApiSession(database, form).ResourceUrl, Is.EqualTo("http://localhost/shop/shopdb/index.php/orders"));
        }

        [Test]
        public void TheConfigurationsNameTheirDataFilesAndTheVersionFilesGiveTheProgramsVersion()
        {
            string data = Path.Combine(DesktopConfiguration.StorageDirectory, "SelleZa.brirera");
            // An empty argument gives the default file name under StorageDirectory.
            Assert.That(new BrireraDesktopConfiguration("").DatabasePath, Is.EqualTo(data));
            string own = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "own.brirera");
            // A setting with its own data location uses that path, and its Test flag turns on test
            // mode.
            var setting = new BrireraDesktopConfiguration(new SoftwareSetting { Datalocation = own, Test = true });
            Assert.That(setting.DatabasePath, Is.EqualTo(own));
            Assert.That(setting.IsTestMode, Is.True);
            // The designer configuration and the designer update configuration share one data
            // file.
            string designer = Path.Combine(DesktopConfiguration.DataRoot, "SoftwareBuilder", "builder.brirera");
            Assert.That(new BrireraDesignerConfiguration().DatabasePath, Is.EqualTo(designer));
            Assert.That(new BrireraDesignerUpdateConfiguration().DatabasePath, Is.EqualTo(designer));

            Directory.CreateDirectory(Path.GetDirectoryName(own));
            // The version file lies next to the data file of the setting.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(own), "version.xml"),
                "<BrireraDesktopVersionConfiguration><FileVersion>4.0</FileVersion></BrireraDesktopVersionConfiguration>");
            var file = BrireraDesktopVersionConfiguration.GetVersionFile(setting);
            Assert.That(file.FileVersion, Is.EqualTo("4.0"));
            // GetVersion does not return the stored FileVersion: a stored 4.0 gives 5.0.
            Assert.That(file.GetVersion(), Is.EqualTo("5.0"));
            Assert.That(new BrireraDesignerVersionConfiguration().GetFile(new BrireraDesignerConfiguration()).GetVersion(), Is.EqualTo("4.1.2"));
        }

        /// <summary>
        /// A class of no table.
        /// </summary>
        public class Reminder
        {
        }

        [Test]
        public void NonPersistentObjectsCommittedInOneObjectSpaceAreHandedToTheNext()
        {
            ExampleSoftware.InMainWindow(app =>
            {
                // Registering the type lets the application create object spaces for it.
                app.TypesInfo.RegisterEntity(typeof(Reminder));
                IObjectSpace first = app.CreateObjectSpace(typeof(Reminder));
                var kept = first.CreateObject(typeof(Reminder));
                var dropped = first.CreateObject(typeof(Reminder));
                // Before the commit, another object space sees no objects.
                Assert.That(app.CreateObjectSpace(typeof(Reminder)).GetObjects(typeof(Reminder), null), Is.Empty);
                first.CommitChanges();
                IObjectSpace second = app.CreateObjectSpace(typeof(Reminder));
                // After the commit, a new object space receives both objects as the same
                // instances.
                Assert.That(second.GetObjects(typeof(Reminder), null), Is.EquivalentTo(new[] { kept, dropped }));
                second.Delete(dropped);
                // Committing the deletion removes the dropped object for every later object space.
                second.CommitChanges();
                Assert.That(app.CreateObjectSpace(typeof(Reminder)).GetObjects(typeof(Reminder), null), Is.EquivalentTo(new[] { kept }));
            });
        }
    }
}
