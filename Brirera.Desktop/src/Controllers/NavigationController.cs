/*
 * Adjusts navigation items as XAF creates them. Once the frame is assigned, the handler hides the
 * event list item and lets the security access add-on decide whether Role, User and My Detail are
 * visible. For other object-view items it uses the icon of the matching software form.
 * UnsubscribeFromEvents detaches the handler before each reassignment and on disposal, so it is
 * never attached twice.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Helpers;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;

namespace Brirera.Desktop.Controllers {
    public class NavigationController : WindowController {
        private ShowNavigationItemController navigationController;
        private System.ComponentModel.IContainer components;

        public NavigationController() {
            InitializeComponent();
            RegisterActions(components);
        }

        protected override void OnFrameAssigned() {
            UnsubscribeFromEvents();
            base.OnFrameAssigned();

            // Kept in a field so that exactly this instance can be unsubscribed later.
            navigationController = Frame.GetController<ShowNavigationItemController>();
            if (navigationController != null) {
                navigationController.NavigationItemCreated += navigationItemCreated;
            }
        }

        private void navigationItemCreated(object sender, NavigationItemCreatedEventArgs e) {
            var viewItem = e.NavigationItem.Model as IModelNavigationItem;
            // Items whose view is not an object view pass through unchanged.
            var model = viewItem.View as IModelObjectView;

            IVersion version = TypeRepository.GetItem<IVersion>();

            if (model != null) {
                if (e.ModelNavigationItem.View.Id == "Event_ListView") {
                    e.NavigationItem.Active.SetItemValue("Visible", false);
                    return;
                }

                if (e.NavigationItem.Caption == "Role" || e.NavigationItem.Caption == "User" ||
                    e.NavigationItem.Caption == "My Detail") {
                    // When the version has no security access, these three items skip the
                    // visibility rule and fall through to the image lookup below.
                    if (version.HasAccess(SoftwareComponent.SecurityAccess)) {
                        SoftwareAddonObject securityAccessAddon =
                            TypeRepository.GetItem<ISoftware>().Software.Addons.FirstOrDefault(c => c.Addon == SoftwareComponent.SecurityAccess);

                        // If the add-on is licensed but missing from the software or disabled, the
                        // item is hidden.
                        if (securityAccessAddon == null || !securityAccessAddon.IsEnabled) {
                            e.NavigationItem.Active.SetItemValue("Visible", false);
                        }
                        else {
                            e.NavigationItem.Active.SetItemValue("Visible", true);
                        }
                        if (e.NavigationItem.Caption == "My Detail") {
                            e.NavigationItem.ImageName = "BO_Lead";
                        }
                        return;
                    }
                }

                var originalClass = model.ModelClass.Name;

                // Removes the namespace: "A.B.Customer" becomes "Customer". A name with no dot is
                // kept whole, because LastIndexOf returns -1 and Substring then starts at 0.
                string className = originalClass.Substring(originalClass.LastIndexOf(".", StringComparison.InvariantCulture) + 1);

                FormObject softwareForm = SoftwareTypeHelper.GetSoftwareForm(className);

                // Items with no matching software form keep the image from the model.
                if (softwareForm != null) {
                    model.ImageName = softwareForm.FormImageName;
                }
            }
        }

        private void UnsubscribeFromEvents() {
            // Remove the event handler added in the OnFrameAssigned override to avoid memory leaks.
            if (navigationController != null) {
                navigationController.NavigationItemCreated -= navigationItemCreated;
                // Clearing the field means a second call, from OnFrameAssigned or Dispose, finds
                // nothing left to detach.
                navigationController = null;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            UnsubscribeFromEvents();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }
    }
}
