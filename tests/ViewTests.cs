/*
 * Exercises the forms' views in the running main window: navigating to a form, and saving and
 * deleting records. It also checks which editing actions show for popup-view forms, ordinary forms
 * and classes without a form, plus singleton forms, side-by-side list and detail views, and
 * designer mode for workflow classes. A view is opened either through its navigation item or
 * directly through the ShowViewStrategy, and its window is then found as the last matching entry
 * in the strategy's window list. Actions reads which editing actions show and rolls detail views
 * back so they close without a prompt. Count queries the example database directly. The test
 * classes are registered in types info and the schema before the application starts.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.CloneObject;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Utils;
using DevExpress.Xpo;
using DevExpress.XtraEditors;
using NUnit.Framework;
using QuabeRa.Core.Helpers;
using QuabeRa.Data;
using ListView = DevExpress.ExpressApp.ListView;
using View = DevExpress.ExpressApp.View;

namespace Brirera.Tests
{
    /// <summary>
    /// The forms' views in the running main window and the rules of the project's view controllers.
    /// </summary>
    public class ViewTests
    {
        /// <summary>
        /// Opens the navigation item with this caption; gives the window that shows its class.
        /// </summary>
        private static WinWindow Navigate(WinApplication app, string caption)
        {
            // The item is executed first. The class of the view named in its model then selects
            // the window, and Last picks the newest match when that class is already open.
            var action = app.MainWindow.GetController<ShowNavigationItemController>().ShowNavigationItemAction;
            var item = StartTests.NavigationItems(app).Single(i => i.Caption == caption);
            action.DoExecute(item);
            Type type = ((IModelObjectView)((IModelNavigationItem)item.Model).View).ModelClass.TypeInfo.Type;
            return Windows(app).Last(w => (w.View as ObjectView)?.ObjectTypeInfo.Type == type);
        }

        /// <summary>
        /// The strategy's window list is read after each show to find the window just opened.
        /// </summary>
        private static System.Collections.Generic.IList<WinWindow> Windows(WinApplication app) => ((WinShowViewStrategyBase)app.ShowViewStrategy).Windows;

        private static WinWindow Show(WinApplication app, View view)
        {
            // The main window is given as the source frame, with no source action.
            app.ShowViewStrategy.ShowView(new ShowViewParameters(view), new ShowViewSource(app.MainWindow, null));
            return Windows(app).Last(w => w.View == view);
        }

        /// <summary>
        /// The final true makes the list view a root view in its own object space.
        /// </summary>
        private static WinWindow ShowList(WinApplication app, Type type) => Show(app, app.CreateListView(app.CreateObjectSpace(type), type, true));

        /// <summary>
        /// The object is new and unsaved, in its own object space, so the detail view opens on a
        /// fresh record.
        /// </summary>
        private static WinWindow ShowNew(WinApplication app, Type type)
        {
            IObjectSpace space = app.CreateObjectSpace(type);
            return Show(app, app.CreateDetailView(space, space.CreateObject(type)));
        }

        /// <summary>
        /// Whether New, Delete and Clone (list view) or Save and Close and Save and New (detail view) show.
        /// </summary>
        private static bool[] Actions(Frame frame)
        {
            // Detail views give two flags (Save and Close, Save and New) and list views give
            // three, which is why the tests compare arrays of length two or three.
            if (frame.View is DetailView)
            {
                var save = frame.GetController<WinModificationsController>();
                bool[] shown = { save.SaveAndCloseAction.Active.ResultValue, save.SaveAndNewAction.Active.ResultValue };
                // The new object is dropped, so closing asks nothing.
                frame.View.ObjectSpace.Rollback();
                return shown;
            }
            // The order is New, Delete, Clone, so a class that cannot be cloned gives {true, true,
            // false}.
            return new[] { frame.GetController<NewObjectViewController>().NewObjectAction.Active.ResultValue,
                frame.GetController<DeleteObjectsViewController>().DeleteAction.Active.ResultValue,
                frame.GetController<CloneObjectViewController>().CloneObjectAction.Active.ResultValue };
        }

        /// <summary>
        /// Only rows whose GCRecord is NULL are counted, so records XPO has marked deleted but kept
        /// are left out. Callers cast the result to long.
        /// </summary>
        private static object Count(string table) => ExampleSoftware.Sql(ExampleSoftware.Start().DataLocation, "SELECT count(*) FROM " + table + " WHERE GCRecord IS NULL");

        /// <summary>
        /// Registers test classes before the application builds its model.
        /// </summary>
        private static void Register(params Type[] types)
        {
            // Start loads the example software. Each type is then added to XafTypesInfo, and its
            // table is created or updated, before InMainWindow builds the application model.
            ExampleSoftware.Start();
            foreach (Type type in types)
            {
                XafTypesInfo.Instance.RegisterEntity(type);
                DefaultConnectionManager.Instance.UpdateSchema(type);
            }
        }

        [Test]
        public void AListShowsItsRecordsANewRecordIsSavedWithItsValueAndDeleteRemovesIt()
        {
            ExampleSoftware.InMainWindow(app =>
            {
                WinWindow list = Navigate(app, "Customers");
                var view = (ListView)list.View;
                // The list must hold exactly the live rows in the table before anything changes.
                long before = (long)Count("Customer");
                Assert.That(view.Objects.Count, Is.EqualTo(before));
                list.GetController<NewObjectViewController>().NewObjectAction.DoExecute();
                // New opens a detail view in its own window, the last detail window in the list.
                WinWindow detail = Windows(app).Last(w => w.View is DetailView);
                ((TextBox)((PropertyEditor)((DetailView)detail.View).FindItem("Name")).Control).Text = "Ada";
                detail.GetController<WinModificationsController>().SaveAndCloseAction.DoExecute();
                Assert.That(Count("Customer"), Is.EqualTo(before + 1));
                // Single requires exactly one grid row with "Ada" in its first cell after the
                // save.
                DataGridViewRow row = view.Grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "Ada");

                // Making a cell current selects its row, so Delete acts on the new record.
                view.Grid.CurrentCell = row.Cells[0];
                // The queued Yes answers the confirmation the Delete action asks for.
                XtraMessageBox.Answers.Enqueue(DialogResult.Yes);
                list.GetController<DeleteObjectsViewController>().DeleteAction.DoExecute();
                Assert.That(Count("Customer"), Is.EqualTo(before));
                Assert.That(view.Grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value), Has.No.Member("Ada"));
            });
        }

        [Test]
        public void APopupViewFormHidesTheEditingActionsThatOtherFormsAndFormlessClassesShow()
        {
            Register(typeof(Memo));
            ExampleSoftware.InMainWindow(app =>
            {
                // Quick Notes is a form whose view opens as a popup, and none of New, Delete or
                // Clone may show on its list.
                WinWindow notes = Navigate(app, "Quick Notes");
                Assert.That(Actions(notes), Is.All.False);
                // The form-type key hides them although the designer key allows them.
                Assert.That(notes.GetController<NewObjectViewController>().NewObjectAction.Active["CustomizationDisabled"], Is.True);
                // A new Quick Note opened directly still hides Save and Close and Save and New.
                Assert.That(Actions(ShowNew(app, SoftwareTypeHelper.GetObjectType("Quick Note"))), Is.All.False);

                Assert.That(Actions(Navigate(app, "Customers")), Is.All.True);
                Assert.That(Actions(ShowNew(app, SoftwareTypeHelper.GetObjectType("Customer"))), Is.All.True);
                // Memo has no form, so its actions are shown, except Clone, which NonCloneable
                // hides.
                Assert.That(Actions(ShowList(app, typeof(Memo))), Is.EqualTo(new[] { true, true, false }));
                Assert.That(Actions(ShowNew(app, typeof(Memo))), Is.All.True);
            });
        }

        [Test]
        public void ASingletonFormOpensItsOneRecordMadeWhenThereIsNone()
        {
            ExampleSoftware.InMainWindow(app =>
            {
                // Emptying the table first means opening Settings must create its one record.
                ExampleSoftware.Sql(ExampleSoftware.Start().DataLocation, "DELETE FROM Settings");
                WinWindow settings = Navigate(app, "Settings");
                Assert.That(settings.View, Is.InstanceOf<DetailView>());
                Assert.That(Count("Settings"), Is.EqualTo(1));
                object first = settings.View.ObjectSpace.GetKeyValue(settings.View.CurrentObject);
                // The window is closed, so the second navigation has to open the form again rather
                // than reuse this window.
                settings.Close();

                settings = Navigate(app, "Settings");
                // Opening again must load the same key and must not add a second row.
                Assert.That(settings.View.ObjectSpace.GetKeyValue(settings.View.CurrentObject), Is.EqualTo(first));
                Assert.That(Count("Settings"), Is.EqualTo(1));
            });
        }

        [Test]
        public void AListAndDetailFormShowsTheCurrentRecordBesideItsListAndOtherFormsListOnly()
        {
            ExampleSoftware.InMainWindow(app =>
            {
                Type type = SoftwareTypeHelper.GetObjectType("Sales Order");
                IObjectSpace space = app.CreateObjectSpace(type);
                // One committed order gives the list a record to show beside it.
                space.CreateObject(type);
                space.CommitChanges();
                var orders = (ListView)Navigate(app, "Sales Orders").View;
                Assert.That(orders.Model.MasterDetailMode, Is.EqualTo(MasterDetailMode.ListViewAndDetailView));
                // A list-and-detail form's control is a SplitContainer whose second panel holds
                // the detail view. A list-only form's control is the grid itself.
                Assert.That(((SplitContainer)orders.Control).Panel2.Controls, Is.Not.Empty);

                var customers = (ListView)Navigate(app, "Customers").View;
                Assert.That(customers.Model.MasterDetailMode, Is.EqualTo(MasterDetailMode.ListViewOnly));
                Assert.That(customers.Control, Is.InstanceOf<DataGridView>());
            });
        }

        /// <summary>
        /// Designer mode holds only when neither brander.xml nor desktop.xml lies beside the
        /// executable.
        /// </summary>
        [TestCase(null, true)]
        [TestCase("brander.xml", false)]
        [TestCase("desktop.xml", false)]
        public void WorkflowClassesOpenTheDesignerAndAreEditableOnlyInDesignerMode(string file, bool designer)
        {
            Register(typeof(BusinessObjectWorkflow));
            string path = file == null ? null : Path.Combine(System.Windows.Forms.Application.StartupPath, file);
            ExampleSoftware.InMainWindow(app =>
            {
                if (path != null)
                {
                    // The file is written after the main window is open, so the test expects
                    // designer mode to be decided when the view is created, not at start-up.
                    File.WriteAllText(path, "<Configuration />");
                }
                try
                {
                    WinWindow list = ShowList(app, typeof(BusinessObjectWorkflow));
                    // In designer mode the list opens records in the _Designer detail view.
                    Assert.That(((ListView)list.View).DetailViewId, Is.EqualTo(designer ? "BusinessObjectWorkflow_DetailView_Designer" : "BusinessObjectWorkflow_DetailView"));
                    Assert.That(Actions(list), Is.All.EqualTo(designer));
                    // The designer key decides although the form-type key allows them.
                    Assert.That(list.GetController<NewObjectViewController>().NewObjectAction.Active[""], Is.True);
                    WinWindow window = ShowNew(app, typeof(BusinessObjectWorkflow));
                    var detail = (DetailView)window.View;
                    // Save and New follows the frame's New action.
                    Assert.That(Actions(window), Is.EqualTo(new[] { true, designer }));
                    foreach (string name in new[] { "Name", "TargetObjectType" })
                    {
                        // Name and TargetObjectType may be edited only in designer mode.
                        Assert.That(((PropertyEditor)detail.FindItem(name)).AllowEdit.ResultValue, Is.EqualTo(designer));
                    }
                }
                finally
                {
                    if (path != null)
                    {
                        // Removing the file in finally, inside the callback, leaves later tests in
                        // designer mode.
                        File.Delete(path);
                    }
                }
            });
        }

        /// <summary>
        /// Memo has no form in the example software, and NonCloneable keeps Clone hidden on its
        /// list.
        /// </summary>
        [NonCloneable]
        public class Memo : BaseObject
        {
            public Memo(Session session) : base(session)
            {
            }

            /// <summary>
            /// The value is stored through XPO by property name, so the name must match the
            /// persistent member.
            /// </summary>
            public string Text { get => GetPropertyValue<string>(nameof(Text)); set => SetPropertyValue(nameof(Text), value); }
        }

        /// <summary>
        /// Its two string properties are the ones the designer-mode test checks for edit rights.
        /// </summary>
        public class BusinessObjectWorkflow : BaseObject
        {
            public BusinessObjectWorkflow(Session session) : base(session)
            {
            }

            public string Name { get => GetPropertyValue<string>(nameof(Name)); set => SetPropertyValue(nameof(Name), value); }
            public string TargetObjectType { get => GetPropertyValue<string>(nameof(TargetObjectType)); set => SetPropertyValue(nameof(TargetObjectType), value); }
        }
    }
}
