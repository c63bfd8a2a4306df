/*
 * Turns off the built-in skin chooser in the main window by adding a false "Deactivated" entry to
 * the Active list of ChooseSkinController when this controller activates.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.SystemModule;

namespace Brirera.Desktop.Controllers {
    public class RemoveSkinsController : WindowController {
        private System.ComponentModel.IContainer components;

        public RemoveSkinsController() {
            InitializeComponent();

            TargetWindowType = WindowType.Main;
        }

        protected override void OnActivated() {
            base.OnActivated();
            // Expects the frame to have a ChooseSkinController. A single false Active entry keeps
            // that controller inactive until the same key is set back to true.
            var controller = Frame.GetController<ChooseSkinController>();
            controller.Active.SetItemValue("Deactivated", false);
        }

        protected override void OnDeactivated() {
            base.OnDeactivated();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }
    }
}
