/*
 * An XAF view controller that applies only to list views. Activation, deactivation and disposal
 * are passed through to the base class, apart from disposing its component container.
 */
using DevExpress.ExpressApp;
using DevExpress.Xpo;

namespace Brirera.Desktop.Controllers
{
    public class LayoutCustomizationViewController : ViewController<ObjectView>
    {
        private System.ComponentModel.IContainer components;

        public LayoutCustomizationViewController()
        {
            InitializeComponent();
            RegisterActions(components);
            // The class is typed for ObjectView, but this setting makes it activate for list views
            // only, never for detail views.
            TargetViewType = ViewType.ListView;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
