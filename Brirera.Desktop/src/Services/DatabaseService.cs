/*
 * Manages the application's local data file: it finds and prepares the file, points the default
 * connection at it, copies records from a pending update database, and answers backup, repair and
 * restore events. The parameterless constructor loads the local configuration, moves legacy or
 * pending data into place, then registers for events and sets the data source; the other
 * constructor only does the last two, for a given path. UpdateSoftware opens the update file and
 * the target session and then copies the data, and UpdateModule relies on it having run. Dispose
 * unregisters, releases the sessions and deletes the update file, and static helpers restore,
 * repair and purge the file.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo.DB;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using System;
using System.Collections.Generic;
using System.Linq;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Brirera.Configuration;
using QuabeRa.Core.Interfaces;
using QuabeRa.Core.Singletons;
using QuabeRa.Data;
using QuabeRa.Data.Events;
using QuabeRa.Utils;
using QuabeRa.Utils.Events;
using QuabeRa.Utils.Interfaces;
using System.IO;
using DevExpress.Xpo;
using System.Windows.Forms;
using Brirera.Desktop.Module.Services;

namespace Brirera.Desktop.Services
{
    public class DatabaseService : IDisposable, IEventListener<DatabaseBackupEvent>, IEventListener<DatabaseRepairEvent>, IEventListener<DatabaseRestoreEvent>
    {
        private DesktopConfiguration configuration;
        /// <summary>
        /// Pending update database in the update directory; whether this file exists is the whole
        /// test behind UpdateAvailable.
        /// </summary>
        private string updatePath = Path.Combine(DesktopConfiguration.UpdateDataDirectory, "ZenbeVo.brirera");
        private string dataPath;

        /// <summary>
        /// These four are set only by UpdateSoftware and stay null otherwise, which is why Dispose
        /// checks them before use.
        /// </summary>
        private IConnection sourceConnection;
        private Session targetSession;
        private Session sourceSession;
        private UpdateService updateService;

        #region Constructors

        /// <summary>
        /// Order matters: DataDirectory needs the configuration, and InitializeDatabase has to put
        /// the data file in place before SetDataSource opens a connection to it.
        /// </summary>
        public DatabaseService()
        {
            configuration = DesktopConfiguration.GetLocalConfigFile();
            dataPath = Path.Combine(DataDirectory, "ZenbeVo.brirera");
            InitializeDatabase();
            InitializeService(dataPath);
        }
        /// <summary>
        /// Skips the configuration and the file preparation; configuration stays null here, so
        /// DataDirectory needs the parameterless constructor.
        /// </summary>
        public DatabaseService(string dataLocation)
        {
            InitializeService(dataLocation);
        }
        

        #endregion

        private void InitializeService(string dataLocation)
        {
            // From here until Dispose unregisters it, this instance receives backup, repair and
            // restore events through its Handle methods.
            EventPublisher.RegisterListener(this);

            dataPath = dataLocation;
            SetDataSource();
        }

        public string DataLocation
        {
            get { return dataPath; }
        }

        public string DataDirectory
        {
            get
            {
                // The folder is the storage directory plus a name built from the software ID, e.g.
                // a storage directory C:\Store and SoftwareID 7 give C:\Store\TSbuilder_7.
                return String.Format(@"{0}\TSbuilder_{1}", DesktopConfiguration.StorageDirectory, configuration.SoftwareID);
            }
        }

        public bool UpdateAvailable
        {
            get
            {
                // Checked against the disk on every read, so once the update file is moved or
                // deleted no update is reported.
                return File.Exists(updatePath);
            }
        }

        public void UpdateSoftware()
        {
            if (UpdateAvailable)
            {
                // The source is opened from the update file by path, and the target is a fresh
                // session on the default connection; UpdateService takes them in that order.
                sourceConnection = TypeRepository.GetItem<IConnection>(updatePath);
                sourceSession = sourceConnection.GetUnitOfWork();
                targetSession = DefaultConnectionManager.Instance.GetSession();
                updateService = new UpdateService(sourceSession, targetSession);

                UpdateSoftwareData();
            }
        }


        /// <summary>
        /// Depends on UpdateSoftware having run first, because updateService is null until then.
        /// </summary>
        public void UpdateModule(QuabeRa.Data.Interfaces.IUpdateModuleDataService module)
        {
            if (!UpdateAvailable)
            {
                return;
            }

            // Runs the module's own update against the service that UpdateSoftware created, and
            // only while the update file is present.
            module.UpdateDatabase(updateService);
        }

        /// <summary>
        /// Static so it can run without an instance; it deletes the same path that updatePath
        /// holds.
        /// </summary>
        public static void DeleteUpdateDatabase()
        {
            if (File.Exists(Path.Combine(DesktopConfiguration.UpdateDataDirectory, "ZenbeVo.brirera")))
            {
                File.Delete(Path.Combine(DesktopConfiguration.UpdateDataDirectory, "ZenbeVo.brirera"));
            }
        }

        public void Dispose()
        {
            // Unregisters first so no event reaches the instance while its sessions are being
            // released.
            EventPublisher.UnregisterListener(this);

            try {
                if (targetSession != null)
                {
                    targetSession.Dispose();
                }

                if (sourceSession != null)
                {
                    // sourceConnection is always assigned together with sourceSession in
                    // UpdateSoftware, so checking the session is enough; the connection is closed
                    // before the session is disposed.
                    sourceConnection.Close();
                    sourceSession.Dispose();
                }

                // The update file is removed only after both sessions are disposed, and an
                // exception from any of these steps is ignored.
                if (UpdateAvailable)
                {
                    DeleteUpdateDatabase();
                }
            }
            catch (Exception)
            {
            }
            
        }

        public void Handle(DatabaseRepairEvent message)
        {
            // In test mode the repair is refused with a message, and nothing else happens.
            if (TypeRepository.GetItem<IApplication>().IsTestMode())
            {
                XtraMessageBox.Show("Repair will not occur while in testing mode.");
                return;
            }

            // Only OK continues; the repair itself is left to the application object.
            if (XtraMessageBox.Show(CaptionHelper.GetLocalizedText("Database", "DatabaseRepairBegin"), CaptionHelper.GetLocalizedText("Database", "DataRepairCaption"), System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
            {
                TypeRepository.GetItem<IApplication>().RepairDatabase();
            }
        }

        public void Handle(DatabaseBackupEvent message)
        {
            // The backup is a plain copy of the live data file, and an existing file at the chosen
            // path is overwritten.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Backup File (*.bkp3)|*.bkp3";

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                File.Copy(DataLocation, dialog.FileName, true);
            }
        }

        public void Handle(DatabaseRestoreEvent message)
        {
            var app = TypeRepository.GetItem<IApplication>();
            if (app.IsTestMode())
            {
                XtraMessageBox.Show("Restore will not occur while in testing mode.");
                return;
            }

            // The flow asks Yes or No, lets the user pick a .bkp3 file, checks that it belongs to
            // this software, and only then stages it and asks the application to restore.
            if (XtraMessageBox.Show(CaptionHelper.GetLocalizedText("Database", "DataRestoreBegin"), CaptionHelper.GetLocalizedText("Database", "DataRestoreCaption"), System.Windows.Forms.MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "Backup File (*.bkp3)|*.bkp3";

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    if (File.Exists(dialog.FileName))
                    {
                        // The backup is opened as a database of its own so its software record can
                        // be read before anything is copied.
                        var connection = TypeRepository.GetItem<IConnection>(dialog.FileName);
                        try
                        {
                            using (IObjectSpace objectSpace = connection.GetObjectSpace())
                            {
                                // The backup is accepted only if its software record matches the
                                // running software's Oid; a backup without one is another software's.
                                if (objectSpace.FindObject<SoftwareObject>(null)?.Oid == TypeRepository.GetItem<ISoftware>().Software.Oid)
                                {
                                    // The chosen file is staged as backup.bkp3 in the update
                                    // directory, where RestoreDataFile looks for the file name it
                                    // is given.
                                    File.Copy(dialog.FileName, Path.Combine(DesktopConfiguration.UpdateDataDirectory, "backup.bkp3"), true);
                                    app.RestoreDatabase();
                                }
                                else
                                {
                                    XtraMessageBox.Show("The backup belongs to another software and was not restored.");
                                }
                            }
                        }
                        finally
                        {
                            // The backup connection is closed and disposed even when reading it or
                            // staging the copy throws.
                            connection.Close();
                            connection.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the staged file exists, waits five seconds, copies it over dataLocation only when
        /// that file already exists, deletes the staged file either way and reports success. It
        /// returns true whenever it does not throw, including when nothing was staged.
        /// </summary>
        public static bool RestoreDataFile(string fileName, string dataLocation)
        {
            try
            {
                string backupPath = Path.Combine(DesktopConfiguration.UpdateDataDirectory, fileName);

                if (File.Exists(backupPath))
                {
                    System.Threading.Thread.Sleep(5000);

                    if (File.Exists(dataLocation))
                    {
                        File.Copy(backupPath, dataLocation, true);
                    }

                    File.Delete(backupPath);

                    XtraMessageBox.Show("Backup was restored successfully.");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Shows a wait form and repairs the file through the database tools. On failure it shows
        /// the error, closes the wait form and returns false; on success it returns true and leaves
        /// the wait form open, which the finally block of PurgeDeleted closes.
        /// </summary>
        public static bool RepairDataFile(string dataPath)
        {
            bool result = true;

            try
            {
                SplashScreenManager.ShowDefaultWaitForm("Please Wait", "While database is being repaired...");

                TypeRepository.GetItem<IDatabaseTools>().RepairDatabase(dataPath, "");
            }
            catch (Exception ex)
            {
                TypeRepository.GetItem<IExceptionHandler>().ShowError(ex);
                SplashScreenManager.CloseDefaultWaitForm();
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// Drops tables through the database tools, then reads the type names stored under one
        /// assembly and treats a type as orphaned when no form's name with its spaces removed
        /// equals it. Orphaned tables are dropped, deleted records are purged, and errors are shown
        /// instead of thrown.
        /// </summary>
        public static void PurgeDeleted(string dataPath)
        {
            try
            {
                var session = DefaultConnectionManager.Instance.GetSession();
                var databaseTools = TypeRepository.GetItem<IDatabaseTools>();
                databaseTools.DropTables(dataPath, "");

                SelectedData data = session.ExecuteQuery("Select TypeName from XPObjectType WHERE AssemblyName = 'QuabeRa.Builder.Client.UI'");
                XPCollection<FormObject> forms = new XPCollection<FormObject>(session);
                List<string> orphans = new List<string>();

                foreach (var row in data.ResultSet[0].Rows)
                {
                    // Keeps the text after the last dot: "A.B.CustomerOrder" gives
                    // "CustomerOrder", which the form "Customer Order" matches; a name with no dot
                    // gives index 0, so the whole name is kept.
                    int index = row.Values[0].ToString().LastIndexOf(".") + 1;
                    string typeName = row.Values[0].ToString().Substring(index);

                    if (!forms.Any(c => c.Name.Replace(" ", "") == typeName))
                    {
                        orphans.Add(typeName);
                    }
                }

                // The second drop runs only when at least one orphan was found.
                if (orphans.Count > 0)
                {
                    databaseTools.DropTables(dataPath, "", orphans);
                }

                databaseTools.PurgeDeletedRecords(session);
                XtraMessageBox.Show("Database was repaired successfully.");
            }
            catch (Exception ex)
            {
                TypeRepository.GetItem<IExceptionHandler>().ShowError(ex);
            }
            finally
            {
                SplashScreenManager.CloseDefaultWaitForm();
            }
        }

        #region Private Methods

        private void InitializeDatabase()
        {
            // Legacy location: the same folder naming under the old storage directory, with the
            // data file under its old name.
            string oldDataPath = String.Format(@"{0}\TSbuilder_{1}", DesktopConfiguration.OldStorageDirectory, configuration.SoftwareID);
            oldDataPath = Path.Combine(oldDataPath, "ZenbeVo.tsb");

            // The folder is created first so that the copy or move below has somewhere to go.
            if (!Directory.Exists(DataDirectory))
            {
                Directory.CreateDirectory(DataDirectory);
            }



            // Three cases: a legacy file and no current one are migrated and copied in; no current
            // file and no legacy file take the pending update file; an existing current file is
            // left alone. A failed migration is only shown, and the constructor goes on.
            if (File.Exists(oldDataPath) && !File.Exists(dataPath))
            {
                try
                {
                    File.Copy(DefaultConnectionManager.UpdateDatabase(oldDataPath), dataPath);
                }
                catch (Exception ex)
                {
                    TypeRepository.GetItem<IExceptionHandler>().ShowError(ex);
                }
            }
            else if (!File.Exists(dataPath))
            {
                string updateData = Path.Combine(DesktopConfiguration.UpdateDataDirectory, "ZenbeVo.brirera");
                if (File.Exists(updateData))
                {
                    // The file moved here is the same path as updatePath, so after this move
                    // UpdateAvailable is false and UpdateSoftware does nothing in the same run.
                    File.Move(updateData, dataPath);
                }
            }
        }

        private void SetDataSource()
        {
            // The default connection has to point at the data file before the session below is
            // taken, and locking is turned off on the default session.
            DefaultConnectionManager.Instance.SetDefaultConnection(dataPath, true, "");
            DefaultConnectionManager.Instance.DefaultSession.LockingOption = LockingOption.None;

            using (UnitOfWork session = DefaultConnectionManager.Instance.GetSession())
            {
                try
                {
                    // Brings the schema in line with the current business classes; an error is
                    // ignored and startup goes on.
                    session.UpdateSchema();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// First syncs deletions for every copied type plus ModelDifference, then clones the source
        /// graph from the top down: the software, its addons, each form with its properties (with
        /// their rules and items), images, hyperlinks, texts and browser items, then form
        /// relations. Each clone is added to its cloned parent's collection before it is saved.
        /// </summary>
        private void UpdateSoftwareData()
        {
            if (!UpdateAvailable)
            {
                return;
            }

            updateService.SyncDeletedObjects(typeof(FormObject));
            updateService.SyncDeletedObjects(typeof(StaticHyperlinkObject));
            updateService.SyncDeletedObjects(typeof(StaticImageObject));
            updateService.SyncDeletedObjects(typeof(StaticTextObject));
            updateService.SyncDeletedObjects(typeof(BrowserObject));
            updateService.SyncDeletedObjects(typeof(FormPropertyObject));
            updateService.SyncDeletedObjects(typeof(FormPropertyItemObject));
            updateService.SyncDeletedObjects(typeof(FormPropertyRuleObject));
            updateService.SyncDeletedObjects(typeof(FormRelationObject));
            updateService.SyncDeletedObjects(typeof(SoftwareAddonObject));
            updateService.SyncDeletedObjects(typeof(ModelDifference));

            //  Build Software Specific Information
            SoftwareObject sourceSoftware = sourceSession.FindObject<SoftwareObject>(null);
            // Every business object is cloned with the flags (true, false); the model differences
            // at the end use (false, true).
            SoftwareObject targetSoftware = (SoftwareObject)updateService.Clone(sourceSoftware, true, false);

            //  Software Addons
            foreach (SoftwareAddonObject sourceAddon in sourceSoftware.Addons)
            {
                SoftwareAddonObject targetAddon = (SoftwareAddonObject)updateService.Clone(sourceAddon, true, false);
                targetSoftware.Addons.Add(targetAddon);
                targetAddon.Save();
            }

            //  Forms
            foreach (FormObject sourceForm in sourceSoftware.Forms)
            {
                FormObject targetForm = (FormObject)updateService.Clone(sourceForm, true, false);

                //  Form Properties
               foreach (FormPropertyObject sourceProperty in sourceForm.Properties)
                {
                    FormPropertyObject targetProperty = (FormPropertyObject)updateService.Clone(sourceProperty, true, false);
                    targetForm.Properties.Add(targetProperty);

                    //  Form Property Rules
                    foreach (FormPropertyRuleObject sourceRule in sourceProperty.Rules)
                    {
                        FormPropertyRuleObject targetRule = (FormPropertyRuleObject)updateService.Clone(sourceRule, true, false);
                        targetProperty.Rules.Add(targetRule);
                        targetRule.Save();
                    }

                    //  Form Property Item
                    foreach (FormPropertyItemObject sourcePropertyItem in sourceProperty.PropertyItems)
                    {
                        FormPropertyItemObject targetPropertyItem = (FormPropertyItemObject)updateService.Clone(sourcePropertyItem, true, false);
                        targetProperty.PropertyItems.Add(targetPropertyItem);
                        targetPropertyItem.Save();
                    }

                    targetProperty.Save();
                }

                //  Static Images
                foreach (StaticImageObject sourceImage in sourceForm.StaticImages)
                {
                    StaticImageObject targetImage = (StaticImageObject)updateService.Clone(sourceImage, true, false);
                    targetForm.StaticImages.Add(targetImage);
                    targetImage.Save();
                }

                //  Static Hyperlinks
                foreach (StaticHyperlinkObject sourceHyperlink in sourceForm.Hyperlinks)
                {
                    StaticHyperlinkObject targetHyperlink = (StaticHyperlinkObject)updateService.Clone(sourceHyperlink, true, false);
                    targetForm.Hyperlinks.Add(targetHyperlink);
                    targetHyperlink.Save();
                }

                //  Static Texts
                foreach (StaticTextObject sourceText in sourceForm.StaticTexts)
                {
                    StaticTextObject targetText = (StaticTextObject)updateService.Clone(sourceText, true, false);
                    targetForm.StaticTexts.Add(targetText);
                    targetText.Save();
                }

                // Static Browser Items
                foreach (BrowserObject sourceItem in sourceForm.Browser)
                {
                    BrowserObject targetItem = (BrowserObject)updateService.Clone(sourceItem, true, false);
                    targetForm.Browser.Add(targetItem);
                    targetItem.Save();
                }

                // A form is added to the software only after all its children were cloned and
                // attached.
                targetSoftware.Forms.Add(targetForm);
                targetForm.Save();
            }

            //  Form Relationships
            foreach (FormRelationObject relationship in sourceSoftware.FormRelations)
            {
                FormRelationObject targetRelationship = (FormRelationObject)updateService.Clone(relationship, true, false);
                targetSoftware.FormRelations.Add(targetRelationship);
                targetRelationship.Save();
            }

            targetSoftware.Save();

            //  License
            var sourceLicense = sourceSession.FindObject<LicenseObject>(null);
            // Only when the source has a license are its four fields copied onto the existing
            // license, which is then committed on its own session rather than cloned.
            if (sourceLicense != null)
            {
                var targetLicense = LicenseSingleton.Instance.License;
                targetLicense.ActivationSerial = sourceLicense.ActivationSerial;
                targetLicense.LicenseUrl = sourceLicense.LicenseUrl;
                targetLicense.TrialHTML = sourceLicense.TrialHTML;
                targetLicense.SoftwareName = sourceLicense.SoftwareName;
                targetLicense.Save();
                targetLicense.Session.CommitTransaction();
            }

            // All target model differences are deleted before the source ones are cloned, so the
            // target ends up with exactly the source's set.
            XPCollection<ModelDifference> targetDifferences = new XPCollection<ModelDifference>(updateService.Target, true);
            updateService.Target.Delete(targetDifferences);

            foreach (ModelDifference modelDiff in new XPCollection<ModelDifference>(updateService.Source, true))
            {
                ((ModelDifference)updateService.Clone(modelDiff, false, true)).Save();
            }
            // One commit on the update service's target at the end follows all the deletions and
            // clones above.
            updateService.Target.CommitTransaction();
        }

        #endregion
    }
}
