/*
 * Drives the started example software in its main window through the real XAF application objects
 * and checks four things: the static items a form's detail view builds (a hyperlink, read-only
 * rich text, a browser and a cycling banner), the About window, a caption change made in the model
 * editor and stored in the database, and the owner filter that the notification providers build.
 * Windows that keep the calling action from returning are handled by a WinForms timer whose ticks
 * run while that window is open; each tick finds the window, reads it and closes it. Non-public
 * members, such as the banner's image step and its timer field, are reached through reflection.
 * Tests that change stored data undo the change in finally blocks, so later tests start from the
 * example's state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brirera.Desktop.Controls;
using Brirera.Desktop.DetailItems;
using Brirera.Desktop.Utilities;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Notifications;
using DevExpress.ExpressApp.Scheduler;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Core.ModelEditor;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit;
using NUnit.Framework;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Helpers;
using QuabeRa.Core.Interfaces;
using QuabeRa.Core.Settings;
using QuabeRa.Security;
using QuabeRa.Utils;

namespace Brirera.Tests
{
    /// <summary>
    /// The detail items of a form, About, the model editor with the stored layouts, and the
    /// notification criteria, in the started example software.
    /// </summary>
    public class ItemTests
    {
        /// <summary>
        /// A plain type with only an owner id and no table. It is handed to the providers'
        /// GetCollectionCriteria, so the returned criteria can be evaluated with Fit on in-memory
        /// instances.
        /// </summary>
        public class Reminder
        {
            public string OwnerID { get; set; }
        }

        [Test]
        public void TheCustomerDetailViewShowsTheFormsBannerHyperlinkTextAndBrowserAndCyclesTheBanner()
        {
            // The object created below is never committed; the view is disposed before its object
            // space, at the end of the lambda.
            ExampleSoftware.InMainWindow(app =>
            {
                IObjectSpace space = app.CreateObjectSpace();
                // GetObjectType resolves the form by its display name to the type of its objects.
                DetailView view = app.CreateDetailView(space, space.CreateObject(SoftwareTypeHelper.GetObjectType("Customer")));
                // The items' Control properties are read below, so the controls must be created
                // first.
                view.CreateControls();
                // Single fails the test if the form has none of these items or more than one.
                HyperlinkItem link = view.Items.OfType<HyperlinkItem>().Single();
                Assert.That(link.Model.Url, Is.EqualTo("http://localhost/help/customers.html"));
                // The link control shows the caption, while the address lives only in the model.
                Assert.That(((Control)link.Control).Text, Is.EqualTo("Customer help"));
                var text = (RichEditControl)view.Items.OfType<RichTextItem>().Single().Control;
                Assert.That(text.Text, Does.Contain("email up to date"));
                Assert.That(text.ReadOnly, Is.True);
                Assert.That(((Control)view.Items.OfType<BrowserItem>().Single().Control).Text, Is.EqualTo("http://localhost/customers"));

                // Two images: each tick shows the next, the second wraps around to the first.
                DetailBannerItem banner = view.Items.OfType<DetailBannerItem>().Single();
                // The picture box is the banner control's first child. The colour of the pixel at
                // (60, 30) tells which image is showing.
                var picture = (PictureBox)((BannerControl)banner.Control).Controls[0];
                // The method is looked up on BannerItem because it is non-public there. Calling it
                // directly steps the banner once, without waiting for its timer.
                MethodInfo tick = typeof(BannerItem).GetMethod("SetBannerImage", BindingFlags.NonPublic | BindingFlags.Instance);
                var shown = new List<Color>();
                // Samples are taken before each step. Sample 0 is the first image; after one step,
                // sample 1 is the second; after another step, sample 2 is the first again. The
                // result of the third step is never sampled.
                for (int i = 0; i < 3; i++)
                {
                    shown.Add(((Bitmap)picture.Image).GetPixel(60, 30));
                    tick.Invoke(banner, null);
                }
                Assert.That(shown[1], Is.Not.EqualTo(shown[0]));
                Assert.That(shown[2], Is.EqualTo(shown[0]));

                // A form without static items gets none.
                var orders = (IModelDetailView)app.FindModelView(app.GetDetailViewId(SoftwareTypeHelper.GetObjectType("Sales Order")));
                // The Sales Order view holds only property editors: the count of its property
                // editors equals the count of all its items.
                Assert.That(orders.Items.OfType<IModelPropertyEditor>().Count(), Is.EqualTo(orders.Items.Count()));
                // A banner of a form that has no images (any more) is empty.
                var empty = new DetailBannerItem((IModelBannerItem)view.Model.Items["Banner"], SoftwareTypeHelper.GetObjectType("Sales Order"));
                empty.CreateControl();
                Assert.That(((PictureBox)((BannerControl)empty.Control).Controls[0]).Image, Is.Null);
                // This item belongs to no view, so it must be disposed on its own.
                empty.Dispose();

                // Closing the view stops the banner's timer.
                var timer = (Timer)typeof(BannerItem).GetField("bannerTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(banner);
                view.Dispose();
                Assert.That(timer.Enabled, Is.False);
                space.Dispose();
            });
        }

        /// <summary>
        /// The first case stores version 1.2 and no help path. The second stores no version, and
        /// the shown text is then expected to read "Version 1.0". The help link is expected only in
        /// the case with a help path.
        /// </summary>
        [TestCase("1.2", null, "Version 1.2", false)]
        [TestCase(null, "http://localhost/help", "Version 1.0", true)]
        public void AboutShowsTitleAndVersionHidesTheLogoAndShowsTheHelpLinkOnlyWithAHelpPath(string version, string help, string shown, bool linkShown)
        {
            string data = ExampleSoftware.Start().DataLocation;
            // The parameters bind @p0 to the version and @p1 to the help path; a null argument
            // stores NULL.
            ExampleSoftware.Sql(data, "UPDATE SoftwareObject SET SoftwareVersion = @p0, HelpFilePath = @p1", version, help);
            string text = null;
            // Each flag starts at the opposite of its expected value, so if the About window is
            // never found, every assertion fails.
            bool logo = true, link = !linkShown, closedByEscape = false;
            try
            {
                ExampleSoftware.InMainWindow(app =>
                {
                    // The test relies on DoExecute not returning while the About window is open,
                    // so the window can only be inspected from timer ticks.
                    var timer = new Timer { Interval = 50 };
                    timer.Tick += delegate
                    {
                        Form about = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Example Shop - About");
                        if (about != null)
                        {
                            // The timer is stopped first, so a later tick cannot handle the same
                            // window a second time.
                            timer.Stop();
                            // All searches nested children too, because these controls can sit
                            // inside containers.
                            text = All(about).OfType<LabelControl>().Single().Text;
                            logo = All(about).OfType<PictureBox>().Single().Visible;
                            link = All(about).OfType<HyperLinkEdit>().Single().Visible;
                            about.FormClosing += delegate { closedByEscape = true; };
                            // OnKeyDown is raised with Escape directly. closedByEscape becomes
                            // true only if handling that key closes the window.
                            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(about, new object[] { new KeyEventArgs(Keys.Escape) });
                            if (!closedByEscape)
                            {
                                // Closing the window anyway lets DoExecute return, so the test
                                // fails on its assertion instead of hanging.
                                about.Close();
                            }
                        }
                    };
                    timer.Start();
                    app.MainWindow.GetController<AboutInfoController>().AboutInfoAction.DoExecute();
                    timer.Dispose();
                });
            }
            finally
            {
                // Runs even when the action fails. Reload makes the in-memory software object drop
                // the values the test wrote to the database.
                ExampleSoftware.Sql(data, "UPDATE SoftwareObject SET SoftwareVersion = '1.2', HelpFilePath = NULL");
                TypeRepository.GetItem<ISoftware>().Software.Reload();
            }
            // The assertions run after the restore, on the values that the ticks captured.
            Assert.That(text, Does.Contain("Example Shop").And.Contain(shown));
            Assert.That(logo, Is.False);
            Assert.That(link, Is.EqualTo(linkShown));
            Assert.That(closedByEscape, Is.True);
        }

        [Test]
        public void AModelEditorCaptionChangeIsStoredUnderWinAndStaysAfterARestartAndWithoutCustomizingTheEditorIsOff()
        {
            ApplicationUtility application = ExampleSoftware.Start();
            // The navigation item of the customer list in the Default group; its caption is the
            // one the editor changes.
            Func<WinApplication, IModelNavigationItem> customers = app => ((IModelApplicationNavigationItems)app.Model).NavigationItems.Items["Default"].Items["Customer_ListView"];
            // Collects the model editor action from every window that has a view. The assertions
            // expect exactly one such action, and its Available flag shows whether customizing is
            // on.
            Func<WinApplication, IEnumerable<ActionBase>> editor = app => ((WinShowViewStrategyBase)app.ShowViewStrategy).Windows.Where(w => w.View != null).SelectMany(w => w.Actions).Where(a => a.Id == "OpenModelFormAction");
            try
            {
                // CanCustomize is on only for this first start, so the editor can be opened.
                application.InitializeStartup(new SoftwareSetting { Datalocation = application.DataLocation, CanCustomize = true });
                ExampleSoftware.InMainWindow(app =>
                {
                    Assert.That(editor(app).Select(a => a.Available), Is.EqualTo(new[] { true }));
                    var timer = new Timer { Interval = 50 };
                    timer.Tick += delegate
                    {
                        // Controls on the editor window are found by name with recursive search,
                        // because they sit inside containers.
                        Form form = Application.OpenForms.OfType<ModelEditorForm>().FirstOrDefault();
                        if (form != null)
                        {
                            timer.Stop();
                            var tree = (TreeView)form.Controls.Find("modelTree", true)[0];
                            // Nodes.Find matches the node's key, so the node of the customer list
                            // view is selected before its caption is edited.
                            tree.SelectedNode = tree.Nodes.Find("Customer_ListView", true)[0];
                            form.Controls.Find("captionEdit", true)[0].Text = "Clients";
                            ((Button)form.Controls.Find("closeButton", true)[0]).PerformClick();
                        }
                    };
                    timer.Start();
                    ((SimpleAction)editor(app).First()).DoExecute();
                    timer.Dispose();
                    // The running model already shows the new caption once the editor has closed.
                    Assert.That(customers(app).Caption, Is.EqualTo("Clients"));
                });
                // Admin's differences are shared: no user id.
                Assert.That(ExampleSoftware.Sql(application.DataLocation, "SELECT UserId || '/' || ContextId FROM ModelDifference WHERE Xml LIKE '%Clients%'"), Is.EqualTo("/Win"));

                // Restarts without CanCustomize. The caption must still come from the stored
                // difference, and the editor action must be unavailable.
                application.InitializeStartup(new SoftwareSetting { Datalocation = application.DataLocation });
                ExampleSoftware.InMainWindow(app =>
                {
                    Assert.That(customers(app).Caption, Is.EqualTo("Clients"));
                    Assert.That(editor(app).Select(a => a.Available), Is.EqualTo(new[] { false }));
                });
            }
            finally
            {
                // Removes every stored difference and restarts, so later tests see the default
                // captions.
                ExampleSoftware.Sql(application.DataLocation, "DELETE FROM ModelDifference");
                application.InitializeStartup(new SoftwareSetting { Datalocation = application.DataLocation });
            }
        }

        [Test]
        public void NotificationsOfATypeWithOwnerAreLimitedToTheUserAndForAdminAlsoToNoOwner()
        {
            // The user ids are turned into strings, because the criteria compare them with the
            // string OwnerID.
            string admin = TigerSecurity.UserId("Admin").ToString(), maria = TigerSecurity.UserId("Maria").ToString();
            ExampleSoftware.InMainWindow(app =>
            {
                // The scheduler's provider and the default notifications provider must build the
                // same owner filter.
                var providers = new NotificationsProviderBase[] { app.Modules.FindModule<SchedulerModuleBase>().NotificationsProvider, app.Modules.FindModule<NotificationsModule>().DefaultNotificationsProvider };
                foreach (NotificationsProviderBase provider in providers)
                {
                    CriteriaOperator criteria = provider.GetCollectionCriteria(typeof(Reminder));
                    // Under Admin, a reminder owned by Admin and one with no owner pass, while one
                    // owned by the other user is filtered out.
                    Assert.That(new[] { admin, null, maria }.Select(owner => criteria.Fit(new Reminder { OwnerID = owner })), Is.EqualTo(new[] { true, true, false }));
                    // A type without an owner property gets no criteria at all, so nothing is
                    // filtered for it.
                    Assert.That(provider.GetCollectionCriteria(typeof(SoftwareObject)), Is.Null);
                }
                // Logs on as the other user. For that user only their own reminders pass;
                // reminders with no owner no longer do.
                SecuritySystem.SetInstance(new AutoLogonSecurity("Maria", TigerSecurity.UserId("Maria")));
                CriteriaOperator own = providers[1].GetCollectionCriteria(typeof(Reminder));
                Assert.That(new[] { maria, null, admin }.Select(owner => own.Fit(new Reminder { OwnerID = owner })), Is.EqualTo(new[] { true, false, false }));
            });
        }

        /// <summary>
        /// Returns every descendant depth-first, each child before its own descendants; a control
        /// without children yields nothing.
        /// </summary>
        private static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }
    }
}
