/*
 * Tests what the desktop application does at start-up. They cover test mode detection from a
 * configuration file beside the executable, the main window's title and navigation, and how each
 * document interface value chooses the view strategy, template and navigation style. They also
 * check the automatic Admin logon, which provider serves an object space, and flyout
 * notifications. Most tests receive the running WinApplication from ExampleSoftware.InMainWindow.
 * Tests that change shared state (the SoftwareInterface column, the security addon's IsEnabled
 * flag, a file beside the executable) undo it in a finally block, so later tests start from the
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brirera.Desktop.Model;
using Brirera.Desktop.Module.Providers;
using Brirera.Desktop.Templates;
using Brirera.Desktop.Utilities;
using Brirera.Desktop.Views;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Win.Templates.Navigation;
using NUnit.Framework;
using QuabeRa.Core.Attributes;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Helpers;
using QuabeRa.Core.Interfaces;
using QuabeRa.Data.Providers;
using QuabeRa.Utils;
using static QuabeRa.Core.BusinessObjects.SoftwareObject;

namespace Brirera.Tests
{
    public class StartTests
    {
        [Test]
        public void WithoutInstalledConfigurationTheProgramIsInTestMode()
        {
            // The test expects a desktop.xml beside the executable to switch test mode off. It
            // first asserts that no such file exists, so a file left behind by an earlier run
            // makes it fail at once.
            string config = Path.Combine(System.Windows.Forms.Application.StartupPath, "desktop.xml");
            Assert.That(File.Exists(config), Is.False);
            Assert.That(ApplicationUtility.TestModeCheck(), Is.True);
            // A bare root element is enough content for the check below to turn test mode off.
            File.WriteAllText(config, "<DesktopConfiguration />");
            try
            {
                Assert.That(ApplicationUtility.TestModeCheck(), Is.False);
            }
            finally
            {
                // Deleting in finally keeps the following tests in test mode even when the
                // assertion fails.
                File.Delete(config);
            }
        }

        /// <summary>
        /// The visible navigation items under their groups.
        /// </summary>
        public static List<ChoiceActionItem> NavigationItems(WinApplication app)
        {
            // The action's top-level items are the groups. Flattening one level gives their items,
            // and items whose Active result is false are dropped. Items nested below the second
            // level are not returned.
            return app.MainWindow.GetController<ShowNavigationItemController>().ShowNavigationItemAction.Items
                .SelectMany(group => group.Items).Where(item => item.Active.ResultValue).ToList();
        }

        [Test]
        public void TheMainWindowHasTheSoftwaresTitleAndANavigationItemWithItsImagePerForm()
        {
            // InMainWindow returns once the closed main window ended StartApplication.
            ExampleSoftware.InMainWindow(app =>
            {
                // The software's forms come from the ISoftware item in TypeRepository.
                // EquivalentTo compares the captions as a multiset, so order does not matter, but
                // there must be exactly one navigation item per form caption.
                var forms = TypeRepository.GetItem<ISoftware>().Software.Forms;
                // The template is cast to a WinForms Form so its Text, the window title, can be
                // read.
                Assert.That(((Form)app.MainWindow.Template).Text, Is.EqualTo("Example Shop"));
                List<ChoiceActionItem> items = NavigationItems(app);
                Assert.That(items.Select(i => i.Caption), Is.EquivalentTo(forms.Select(f => f.Caption)));
                foreach (FormObject form in forms)
                {
                    // Single fails if two navigation items share a caption. Each item's model is a
                    // navigation item whose View is an object view, and its ImageName must equal
                    // the form's FormImageName.
                    var view = (IModelObjectView)((IModelNavigationItem)items.Single(i => i.Caption == form.Caption).Model).View;
                    Assert.That(view.ImageName, Is.EqualTo(form.FormImageName));
                }
            });
        }

        /// <summary>
        /// Each case maps one DocumentInterface value to the strategy, UI type, root group style
        /// and template it must produce. MultipleTabs and Mdi give the same result. Outlook and
        /// Modern share the Outlook template and differ only in List versus Tabs navigation.
        /// </summary>
        [TestCase(DocumentInterface.MultipleTabs, typeof(BrireraMdiViewStrategy), UIType.TabbedMDI, RootGroupsStyle.Auto, typeof(MainTemplate))]
        [TestCase(DocumentInterface.Mdi, typeof(BrireraMdiViewStrategy), UIType.TabbedMDI, RootGroupsStyle.Auto, typeof(MainTemplate))]
        [TestCase(DocumentInterface.MdiWindowss, typeof(BrireraShowInMultipleWindowStrategy), UIType.MultipleWindowSDI, RootGroupsStyle.Auto, typeof(MainTemplate))]
        [TestCase(DocumentInterface.Sdi, typeof(BrireraSdiViewStrategy), UIType.SingleWindowSDI, RootGroupsStyle.Auto, typeof(MainTemplate))]
        [TestCase(DocumentInterface.Outlook, typeof(BrireraSdiViewStrategy), UIType.SingleWindowSDI, RootGroupsStyle.List, typeof(MainOutlookTemplate))]
        [TestCase(DocumentInterface.Modern, typeof(BrireraSdiViewStrategy), UIType.SingleWindowSDI, RootGroupsStyle.Tabs, typeof(MainOutlookTemplate))]
        public void EachInterfaceStyleGivesItsWindowKindAndNavigationStyle(DocumentInterface style, Type strategy, UIType uiType, RootGroupsStyle navigation, Type template)
        {
            // The style is written straight into the example database before InMainWindow starts
            // the application, so the window that opens must reflect it.
            string data = ExampleSoftware.Start().DataLocation;
            // The enum is passed as its int value, which is what the column holds. The UPDATE has
            // no WHERE clause and sets every SoftwareObject row.
            ExampleSoftware.Sql(data, "UPDATE SoftwareObject SET SoftwareInterface = @p0", (int)style);
            try
            {
                ExampleSoftware.InMainWindow(app =>
                {
                    Assert.That(app.ShowViewStrategy.GetType(), Is.EqualTo(strategy));
                    Assert.That(((IModelOptionsWin)app.Model.Options).UIType, Is.EqualTo(uiType));
                    Assert.That(((IModelRootGroupsStyle)((IModelApplicationNavigationItems)app.Model).NavigationItems).RootGroupsStyle, Is.EqualTo(navigation));
                    Assert.That(app.MainWindow.Template.GetType(), Is.EqualTo(template));
                });
            }
            finally
            {
                // Writing 0 back, even after a failed assertion, restores the interface the other
                // tests start with.
                ExampleSoftware.Sql(data, "UPDATE SoftwareObject SET SoftwareInterface = 0");
            }
        }

        [Test]
        public void WithoutTheSecurityAddonAdminIsLoggedOnByItselfAndNoSecurityItemIsInTheNavigation()
        {
            ExampleSoftware.InMainWindow(app =>
            {
                // With no security addon enabled the user is expected to be Admin with a Guid key,
                // logged on without any prompt.
                Assert.That(SecuritySystem.CurrentUserName, Is.EqualTo("Admin"));
                Assert.That(SecuritySystem.CurrentUserId, Is.InstanceOf<Guid>());
                // Intersect is empty only when none of the three security captions is among the
                // visible navigation items.
                Assert.That(NavigationItems(app).Select(i => i.Caption).Intersect(new[] { "Role", "User", "My Detail" }), Is.Empty);
            });
        }

        [Test]
        public void AnEnabledSecurityAddonWithoutItsLicenceStartsWithTheAutomaticLogon()
        {
            ExampleSoftware.Start();
            // The addon flag is changed in memory after Start and before the main window opens.
            // First throws if the example software has no Security addon.
            var security = TypeRepository.GetItem<ISoftware>().Software.Addons.First(a => a.Addon == SoftwareComponent.Security);
            security.IsEnabled = true;
            try
            {
                ExampleSoftware.InMainWindow(app => Assert.That(SecuritySystem.CurrentUserName, Is.EqualTo("Admin")));
            }
            finally
            {
                // Switching the addon back off in finally stops the change from reaching later
                // tests.
                security.IsEnabled = false;
            }
        }

        [Test]
        public void AReportsNavigationGroupWithoutAnInnerReportsItemIsKeptAsItIs()
        {
            ExampleSoftware.Start();
            // The generator is run on a standalone model root, not the application's model. The
            // Reports group holds only Sales, and Sales must survive unchanged and in place.
            var root = new ModelRootNavigationItems();
            root.Items.AddNode<IModelNavigationItem>("Reports").Items.AddNode<IModelNavigationItem>("Sales");
            new NavigationReportModelGenerator().UpdateNode(root);
            Assert.That(root.Items["Reports"].Items.Select(i => i.Id), Is.EqualTo(new[] { "Sales" }));
        }

        [Test]
        public void ObjectSpacesOfApiClassesComeFromTheMainProviderAndAllOthersFromTheLocalOne()
        {
            ExampleSoftware.InMainWindow(app =>
            {
                // A class marked ApiClass gets a MainObjectSpace. A software class looked up by
                // name gets the local BrireraPersistentObjectSpace, and so does a null type; the
                // cast selects the Type overload.
                Assert.That(app.CreateObjectSpace(typeof(ApiRecord)), Is.InstanceOf<MainObjectSpace>());
                Assert.That(app.CreateObjectSpace(SoftwareTypeHelper.GetObjectType("Customer")), Is.InstanceOf<BrireraPersistentObjectSpace>());
                Assert.That(app.CreateObjectSpace((Type)null), Is.InstanceOf<BrireraPersistentObjectSpace>());
            });
        }

        /// <summary>
        /// An empty class whose only role is to carry ApiClass for the provider check above.
        /// </summary>
        [ApiClass]
        public class ApiRecord
        {
        }

        [Test]
        public void AFlyoutIsColouredByTypeOffersCancelOnlyWithACancelDelegateAndRunsThePressedButtonsDelegate()
        {
            ExampleSoftware.InMainWindow(app =>
            {
                ApplicationUtility utility = ExampleSoftware.Start();
                string ran = null;
                MessageOptions options = utility.GetMessageOptions("Stock is low", "Stock");
                options.Win.Type = WinMessageType.Flyout;
                options.Type = InformationType.Warning;
                options.OkDelegate = () => ran = "OK";
                options.CancelDelegate = () => ran = "Cancel";
                // The timer must be started before ShowNotification. The assertions right after
                // the call expect it to return only once the flyout has been answered, so the
                // timer fires inside the flyout's message loop and presses Cancel there.
                List<string> seen = PressWhenShown("Cancel");
                utility.ShowNotification(options);
                // A warning with both delegates set shows its colour with OK and Cancel, and
                // pressing Cancel runs CancelDelegate. EquivalentTo ignores order.
                Assert.That(seen, Is.EquivalentTo(new[] { "#DBD25E", "OK", "Cancel" }));
                Assert.That(ran, Is.EqualTo("Cancel"));

                // With CancelDelegate null only OK is offered. OkDelegate is still set from
                // before, and ran changing from "Cancel" to "OK" proves that it ran.
                options.Type = InformationType.Error;
                options.CancelDelegate = null;
                seen = PressWhenShown("OK");
                utility.ShowNotification(options);
                Assert.That(seen, Is.EquivalentTo(new[] { "#D483B2", "OK" }));
                Assert.That(ran, Is.EqualTo("OK"));
            });
        }

        /// <summary>
        /// Presses the button with this text on the form that shows it; gives the form's colour and its buttons.
        /// </summary>
        private static List<string> PressWhenShown(string text)
        {
            // The list is returned at once and filled later by the Tick handler, so callers may
            // read it only after the flyout has been handled.
            var seen = new List<string>();
            // A WinForms timer raises Tick on the UI thread, so it can touch the open forms and
            // click their buttons directly. It polls every 50 ms until a form shows a button with
            // the text.
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // OpenForms is copied to a list so it can change while the loop runs.
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                {
                    // Buttons are looked for only among the children of the form's direct
                    // controls: not on the form itself and not deeper.
                    List<Button> buttons = form.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<Button>().ToList();
                    Button button = buttons.FirstOrDefault(b => b.Text == text);
                    if (button != null)
                    {
                        // Disposing the timer before clicking stops further ticks, so the button
                        // is pressed only once.
                        timer.Dispose();
                        // ColorTranslator.ToHtml gives "#RRGGBB" for a plain colour; a known named
                        // colour would come back as its name.
                        seen.Add(ColorTranslator.ToHtml(form.BackColor));
                        seen.AddRange(buttons.Select(b => b.Text));
                        button.PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
            return seen;
        }
    }
}
