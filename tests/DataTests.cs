/*
 * Tests the data file's life cycle. This covers the first start placing the shipped update file or
 * migrating an old data file, applying an update into the data file, and syncing deletions between
 * two files. It also covers the Backup, Restore and Repair actions together with the restart that
 * finishes them. Files are built by ExampleSoftware.MakeDataFile with extra SQL and checked
 * through plain SQL queries. Elsewhere moves the data folders so first-start cases see empty ones,
 * and Installed takes the program out of test mode. Send runs an action of the main window while a
 * timer answers its file dialogs and the queued answers meet its message boxes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brirera.Desktop.Module.Services;
using Brirera.Desktop.Services;
using DevExpress.ExpressApp.Actions;
using DevExpress.Xpo;
using DevExpress.XtraEditors;
using NUnit.Framework;
using QuabeRa.Core;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Brirera.Configuration;
using QuabeRa.Core.Interfaces;
using QuabeRa.Core.Settings;
using QuabeRa.Data;
using QuabeRa.Utils;

namespace Brirera.Tests
{
    /// <summary>
    /// The data file's jobs; the data events are sent by the core module's Backup, Restore and Repair actions.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// This is a prefix of the keys in the example data, and adding three digits gives a full
        /// key. For example, Id + "001" is the software key that the update's new form refers to.
        /// </summary>
        private const string Id = "6f1c1d2e-0000-4000-8000-000000000";

        [TearDown]
        public void NoAnswersLeft()
        {
            // Answers a test did not use are dropped, so they cannot answer the next test's
            // messages.
            XtraMessageBox.Answers.Clear();
        }

        [Test]
        public void FirstStartMovesTheShippedUpdateFileIntoTheDataFolder()
        {
            var application = ExampleSoftware.Start();
            // The data file takes the name of the shipped update file.
            Assert.That(application.DataLocation, Does.EndWith("ZenbeVo.brirera"));
            Assert.That(File.Exists(application.DataLocation), Is.True);
            // The update file is moved, not copied: it is gone from the update folder afterwards.
            Assert.That(File.Exists(Path.Combine(DesktopConfiguration.UpdateDataDirectory, "ZenbeVo.brirera")), Is.False);
            Assert.That(TypeRepository.GetItem<ISoftware>().Software.SoftwareTitle, Is.EqualTo("Example Shop"));
        }

        [Test]
        public void FirstStartMigratesAnOldDataFileInsteadOfTakingTheUpdateFile()
        {
            Elsewhere(() =>
            {
                // This is an old-format file in the old storage folder whose type row names the
                // software class under another namespace and assembly. Its title differs from the
                // update file's, so the test can tell which file was taken.
                ExampleSoftware.MakeDataFile(Path.Combine(DesktopConfiguration.OldStorageDirectory, "TSbuilder_test", "ZenbeVo.tsb"),
                    "CREATE TABLE XPObjectType (OID INTEGER PRIMARY KEY, TypeName TEXT UNIQUE, AssemblyName TEXT);"
                    + "INSERT INTO XPObjectType VALUES (1, 'TigerSoftware.Core.BusinessObjects.SoftwareObject', 'TigerSoftware.Core');"
                    + "UPDATE SoftwareObject SET SoftwareTitle = 'Old Shop';");
                // An update file is also present; the migration is taken over it, yet it stays
                // available, as UpdateAvailable shows.
                ExampleSoftware.MakeDataFile(Path.Combine(DesktopConfiguration.UpdateDataDirectory, "ZenbeVo.brirera"));
                // Constructing the service does the first-start work; the using block disposes it
                // at the end.
                using (var service = new DatabaseService())
                {
                    Assert.That(service.UpdateAvailable, Is.True);
                    Assert.That(TypeRepository.GetItem<ISoftware>().Software.SoftwareTitle, Is.EqualTo("Old Shop"));
                    // The migration rewrites the type row's assembly name to the core assembly
                    // name expected here.
                    Assert.That(ExampleSoftware.Sql(service.DataLocation, "SELECT AssemblyName FROM XPObjectType WHERE OID = 1"), Is.EqualTo("QuabeRa.Core"));
                }
            });
        }

        [Test]
        public void UpdateSoftwareCopiesTheUpdateIntoTheDataFileAndDisposeRemovesIt()
        {
            Elsewhere(() =>
            {
                // Both files get a ModelDifference table, so the update's settings can replace
                // those of the data file.
                string modelDifferences = "CREATE TABLE ModelDifference (Oid TEXT PRIMARY KEY, Xml TEXT, GCRecord INTEGER);";
                string update = Path.Combine(DesktopConfiguration.UpdateDataDirectory, "ZenbeVo.brirera");
                // The current file holds one model difference ending 901. The update holds one
                // ending 902, deletes the Settings form, adds a form with one property, and
                // changes a link, the title, the skin and the licence values.
                ExampleSoftware.MakeDataFile(Path.Combine(DesktopConfiguration.StorageDirectory, "TSbuilder_test", "ZenbeVo.brirera"),
                    modelDifferences + "INSERT INTO ModelDifference VALUES ('6f1c1d2e-0000-4000-8000-000000000901', 'old', NULL);");
                ExampleSoftware.MakeDataFile(update, modelDifferences + "INSERT INTO ModelDifference VALUES ('6f1c1d2e-0000-4000-8000-000000000902', 'new', NULL);"
                    + "UPDATE FormObject SET GCRecord = 1 WHERE Name = 'Settings';"
                    + "INSERT INTO FormObject VALUES ('6f1c1d2e-0000-4000-8000-000000000207', NULL, '6f1c1d2e-0000-4000-8000-000000000001', 'Invoice Line', NULL, 0, NULL, 0, NULL);"
                    + "INSERT INTO FormPropertyObject VALUES ('6f1c1d2e-0000-4000-8000-000000000341', '6f1c1d2e-0000-4000-8000-000000000207', 'Amount', 1, NULL);"
                    + "UPDATE StaticHyperlinkObject SET Url = 'http://localhost/new';"
                    + "UPDATE SoftwareObject SET SoftwareTitle = 'Shop 2', SoftwareSkin = 'Dark';"
                    + "UPDATE LicenseObject SET LicenseUrl = 'http://localhost/licence', TrialPeriodDays = 30;");
                using (var service = new DatabaseService())
                {
                    // UpdateSoftware copies the update into the data file; the update file itself
                    // is removed only on Dispose, which is checked after the using block.
                    service.UpdateSoftware();
                    Func<string, object> data = sql => ExampleSoftware.Sql(service.DataLocation, sql);
                    // The count includes rows marked deleted, so 0 means the Settings form was
                    // purged, not just marked.
                    Assert.That(data("SELECT count(*) FROM FormObject WHERE Name = 'Settings'"), Is.EqualTo(0));
                    // The new property came across with its new form, which is linked to the
                    // software record keyed Id + "001".
                    Assert.That(data("SELECT f.Software FROM FormPropertyObject p JOIN FormObject f ON f.Oid = p.Form WHERE p.Name = 'Amount'"), Is.EqualTo(Id + "001"));
                    Assert.That(data("SELECT Url FROM StaticHyperlinkObject"), Is.EqualTo("http://localhost/new"));
                    // The title comes from the update, while the expected skin is not the update's
                    // "Dark": the skin is not taken from the update.
                    Assert.That(data("SELECT SoftwareTitle || ' ' || SoftwareSkin FROM SoftwareObject"), Is.EqualTo("Shop 2 Office 2016 Colorful"));
                    // The licence URL is copied, but TrialPeriodDays reads 0, not the update's 30.
                    Assert.That(data("SELECT LicenseUrl || ' ' || TrialPeriodDays FROM LicenseObject"), Is.EqualTo("http://localhost/licence 0"));
                    // Only the update's model difference is left undeleted; the data file's old
                    // one is removed or marked deleted.
                    Assert.That(data("SELECT group_concat(Xml) FROM ModelDifference WHERE GCRecord IS NULL"), Is.EqualTo("new"));
                }
                Assert.That(File.Exists(update), Is.False);
            });
        }

        [Test]
        public void DeletionsAreSyncedAndPurgedOnlyForTypesTheUpdateDeletedRecordsOf()
        {
            // These are two separate files in the temp folder, apart from the example's data file.
            string source = Temporary("source.brirera"), target = Temporary("target.brirera");
            // In the source every BrowserObject is marked deleted, and in the target every
            // StaticTextObject is.
            ExampleSoftware.MakeDataFile(source, "UPDATE BrowserObject SET GCRecord = 1;");
            ExampleSoftware.MakeDataFile(target, "UPDATE StaticTextObject SET GCRecord = 1;");
            // Connections come from the type repository by file path, and both are disposed when
            // the block ends.
            using (IConnection from = TypeRepository.GetItem<IConnection>(source), to = TypeRepository.GetItem<IConnection>(target))
            {
                var service = new UpdateService(from.GetUnitOfWork(), to.GetUnitOfWork());
                // Syncing BrowserObject is expected to leave no BrowserObject row in either file,
                // so the deleted ones are purged on both sides.
                service.SyncDeletedObjects(typeof(BrowserObject));
                // The source deleted no StaticTextObject, so this call must leave the target's own
                // deleted one alone.
                service.SyncDeletedObjects(typeof(StaticTextObject));
            }
            // The count includes the target's record still marked deleted, which shows that
            // nothing was purged for this type.
            Assert.That(ExampleSoftware.Sql(target, "SELECT count(*) FROM StaticTextObject"), Is.EqualTo(1));
            Assert.That(ExampleSoftware.Sql(target, "SELECT count(*) FROM BrowserObject"), Is.EqualTo(0));
            Assert.That(ExampleSoftware.Sql(source, "SELECT count(*) FROM BrowserObject"), Is.EqualTo(0));
        }

        // A record whose key is a public field, a kind of member the update copies.
        public class KeyedRecord : XPBaseObject
        {
            public KeyedRecord(Session session) : base(session) { }
            [Key] public int Number;
            public string Name;
        }

        [Test]
        public void AnUpdateCopiesPublicFieldsButKeepsTheKeyFieldsOfTheTarget()
        {
            ExampleSoftware.Start();
            using (UnitOfWork from = DefaultConnectionManager.Instance.GetSession(), to = DefaultConnectionManager.Instance.GetSession())
            {
                // Clone copies the record into the target session. Name is copied, while the key
                // field stays at the new record's 0.
                var copy = (KeyedRecord)new UpdateService(from, to).Clone(new KeyedRecord(from) { Number = 7, Name = "Seven" }, false, false);
                Assert.That(copy.Session, Is.SameAs(to));
                Assert.That(new object[] { copy.Number, copy.Name }, Is.EqualTo(new object[] { 0, "Seven" }));
            }
        }

        [Test]
        public void BackupAfterARestartCopiesTheDataFileToTheOneChosenFile()
        {
            var application = ExampleSoftware.Start();
            // InitializeStartup on the same data location stands for the restart the test name
            // refers to.
            application.InitializeStartup(new SoftwareSetting { Datalocation = application.DataLocation });
            // The backup path ends in .bkp3 and is unique in the temp folder; Send types it into
            // the one file dialog.
            string backup = Temporary("copy.bkp3");
            // The result is the number of file dialogs answered, here exactly one.
            Assert.That(Send(c => c.BackupAction, backup), Is.EqualTo(1));
            // The backup is a readable copy of the data file and holds the example's title.
            Assert.That(ExampleSoftware.Sql(backup, "SELECT SoftwareTitle FROM SoftwareObject"), Is.EqualTo("Example Shop"));
        }

        [Test]
        public void RestoreStagesABackupOfTheSoftwareAndTheRestartCopiesItOverTheDataFile()
        {
            var application = ExampleSoftware.Start();
            string backup = Temporary("same.bkp3");
            // The backup is taken before the extra customer is added, so restoring it must remove
            // that customer.
            File.Copy(application.DataLocation, backup);
            ExampleSoftware.Sql(application.DataLocation, "INSERT INTO Customer (Oid, Name) VALUES (@p0, 'After backup')", Id + "999");
            // The program runs outside test mode here. Yes and OK are queued for the action's
            // message boxes, and the file dialog is answered with the backup path.
            Installed(() => Send(c => c.RestoreAction, backup, DialogResult.Yes, DialogResult.OK));
            // The action only stages the restore; the data file is replaced at the next startup.
            Assert.That(application.IsDatabaseRestore, Is.True);

            // An OK is queued for a message box of the restarting startup.
            XtraMessageBox.Answers.Enqueue(DialogResult.OK);
            // RestoreDatabase makes the startup copy the staged backup over the data file.
            application.InitializeStartup(new SoftwareSetting { Datalocation = application.DataLocation, RestoreDatabase = true });
            // The staged copy in the update folder is gone once the restore is done.
            Assert.That(File.Exists(Path.Combine(DesktopConfiguration.UpdateDataDirectory, "backup.bkp3")), Is.False);
            Assert.That(ExampleSoftware.Sql(application.DataLocation, "SELECT count(*) FROM Customer WHERE Name = 'After backup'"), Is.EqualTo(0));
            Assert.That(application.IsDatabaseRestore, Is.False);
        }

        [Test]
        public void RestoreRefusesABackupOfAnotherSoftware()
        {
            var application = ExampleSoftware.Start();
            string backup = Temporary("other.bkp3");
            File.Copy(application.DataLocation, backup);
            // A new random software key makes the backup belong to another software.
            ExampleSoftware.Sql(backup, "UPDATE SoftwareObject SET Oid = @p0", Guid.NewGuid().ToString());
            Installed(() => Send(c => c.RestoreAction, backup, DialogResult.Yes, DialogResult.OK));
            // Both queued answers were taken, yet nothing was staged and no restore is pending.
            Assert.That(XtraMessageBox.Answers, Is.Empty);
            Assert.That(File.Exists(Path.Combine(DesktopConfiguration.UpdateDataDirectory, "backup.bkp3")), Is.False);
            Assert.That(application.IsDatabaseRestore, Is.False);
        }

        [Test]
        public void RepairIsRefusedInTestMode()
        {
            var application = ExampleSoftware.Start();
            // Without the Installed wrapper the program is in test mode; the OK is queued for a
            // message box.
            Send(c => c.RepairAction, null, DialogResult.OK);
            // The OK was taken, and the repair was not scheduled.
            Assert.That(XtraMessageBox.Answers, Is.Empty);
            Assert.That(application.IsDatabaseRepair, Is.False);
        }

        [Test]
        public void RepairRestartDropsTablesOfFormsNoLongerThereAndPurgesDeletedRecords()
        {
            var application = ExampleSoftware.Start();
            // This adds a table and a type row for a form the software no longer has, plus a
            // customer marked deleted (GCRecord 1).
            ExampleSoftware.Sql(application.DataLocation, "CREATE TABLE OldForm (Oid TEXT PRIMARY KEY, GCRecord INTEGER);"
                + "INSERT INTO XPObjectType (TypeName, AssemblyName) VALUES ('QuabeRa.Builder.Client.UI.OldForm', 'QuabeRa.Builder.Client.UI');"
                + "INSERT INTO Customer (Oid, Name, GCRecord) VALUES ('6f1c1d2e-0000-4000-8000-000000000998', 'Deleted', 1)");
            // Outside test mode the action only schedules the repair for the next startup.
            Installed(() => Send(c => c.RepairAction, null, DialogResult.OK));
            Assert.That(application.IsDatabaseRepair, Is.True);

            XtraMessageBox.Answers.Enqueue(DialogResult.OK);
            application.InitializeStartup(new SoftwareSetting { Datalocation = application.DataLocation, RepairDatabase = true });
            // Of the three names only the current forms' tables remain: group_concat gives
            // "Customer,SalesOrder", so OldForm was dropped.
            Assert.That(ExampleSoftware.Sql(application.DataLocation, "SELECT group_concat(name) FROM sqlite_master WHERE name IN ('OldForm', 'Customer', 'SalesOrder')"), Is.EqualTo("Customer,SalesOrder"));
            // The type row of the dropped form is removed as well.
            Assert.That(ExampleSoftware.Sql(application.DataLocation, "SELECT count(*) FROM XPObjectType WHERE TypeName LIKE '%OldForm'"), Is.EqualTo(0));
            // Records marked deleted are purged, so no customer row still has a GCRecord.
            Assert.That(ExampleSoftware.Sql(application.DataLocation, "SELECT count(*) FROM Customer WHERE GCRecord IS NOT NULL"), Is.EqualTo(0));
            Assert.That(application.IsDatabaseRepair, Is.False);
        }

        private static string Temporary(string name)
        {
            // A 32-digit GUID without dashes is put before the name, so Temporary("copy.bkp3")
            // gives a path ending in that GUID followed by copy.bkp3. Nothing is created on disk.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
        }

        /// <summary>
        /// Runs the body with the data folders in a new folder, then goes back to the example's data file.
        /// </summary>
        private static void Elsewhere(Action body)
        {
            // The example is started first so its data location is known for the way back, and the
            // variable's old value is saved.
            string dataLocation = ExampleSoftware.Start().DataLocation, folders = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // The variable is pointed at a new, non-existent temp path, and the data folders are
            // expected to follow XDG_DATA_HOME, so inside the body they start empty.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Temporary("data"));
            try
            {
                body();
            }
            finally
            {
                // Setting a null value removes the variable again if it was not set before.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folders);
                // The default connection goes back to the example's data file, so later tests do
                // not work on a file created in the body.
                DefaultConnectionManager.Instance.SetDefaultConnection(dataLocation, true, "");
            }
        }

        /// <summary>
        /// Runs the body with desktop.xml beside the program (no test mode).
        /// </summary>
        private static void Installed(Action body)
        {
            // Application.StartupPath is the folder of the running program, so the file sits
            // beside it.
            string config = Path.Combine(Application.StartupPath, "desktop.xml");
            // An empty configuration element is written; the file being there is what takes the
            // program out of test mode.
            File.WriteAllText(config, "<DesktopConfiguration />");
            try
            {
                body();
            }
            finally
            {
                // The file is deleted even if the body throws, so later tests run in test mode
                // again.
                File.Delete(config);
            }
        }

        /// <summary>
        /// Sends the core module's data action of the main window with the answers for its messages, answering
        /// each file dialog it opens with the path; gives the number of file dialogs.
        /// </summary>
        private static int Send(Func<DatabaseWindowController, SimpleAction> action, string path = null, params DialogResult[] answers)
        {
            // Each dialog is answered only once, and the set also gives the count returned.
            var answered = new HashSet<Form>();
            ExampleSoftware.InMainWindow(application =>
            {
                // A Windows Forms timer ticks on the UI thread, including inside the modal loop of
                // a dialog the action opens, so it can answer that dialog while DoExecute waits.
                using (var timer = new Timer { Interval = 100 })
                {
                    timer.Tick += delegate
                    {
                        // answered.Add is true only for a dialog not seen before, so the filter
                        // also records it. ToList takes a snapshot, because clicking closes forms
                        // during the loop.
                        foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "DialogForm" && answered.Add(f)).ToList())
                        {
                            // The file name box is the first control of exactly type ComboBox (not
                            // a subclass) with the editable DropDown style. The path is typed
                            // there, or null for actions without a file.
                            Controls(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                            // Clicking the dialog's accept button confirms the typed path.
                            dialog.AcceptButton.PerformClick();
                        }
                    };
                    timer.Start();
                    // Answers are queued before the action runs, in the order its message boxes
                    // appear.
                    Array.ForEach(answers, XtraMessageBox.Answers.Enqueue);
                    // DoExecute returns after the action's dialogs and messages are done, and the
                    // timer is disposed only then.
                    action(application.MainWindow.GetController<DatabaseWindowController>()).DoExecute();
                }
            });
            return answered.Count;
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            // The walk is depth-first: each child comes before its own children, for example a
            // panel and then the panel's controls.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
        }
    }
}
