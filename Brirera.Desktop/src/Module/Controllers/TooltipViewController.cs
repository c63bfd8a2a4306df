/*
 * View controller whose activation, control-creation and deactivation hooks only call the base
 * implementation, so it adds no behaviour beyond ViewController and InitializeComponent.
 */
using DevExpress.ExpressApp;

namespace Brirera.Desktop.Module.Controllers
{
    public partial class TooltipViewController : ViewController
    {
        public TooltipViewController()
        {
            InitializeComponent();
        }

        protected override void OnActivated()
        {
            base.OnActivated();
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }
    }
}
