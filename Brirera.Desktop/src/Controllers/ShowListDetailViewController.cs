/*
 * Sets a list view's master-detail mode from the configured form for its object type. On
 * activation, a type listed in AvailableTypeRepository is looked up through SoftwareTypeHelper. If
 * a form is found, ShowListDetail true gives a list with a detail pane and false gives a list
 * only. The other overrides only call the base, and the components container is disposed with the
 * controller.
 */
#region Using Directives
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Helpers;
using QuabeRa.Core.Singletons;
#endregion
namespace Brirera.Desktop.Controllers
{
    /// <summary>
    /// Applies each configured form's list-detail setting to its list view.
    /// </summary>
    public class ShowListDetailViewController : ViewController
    {
        private System.ComponentModel.IContainer components;

        public ShowListDetailViewController()
        {
            InitializeComponent();
            // Limited to list views because OnActivated casts View.Model to IModelListView.
            TargetViewType = ViewType.ListView;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            var objectType = View.ObjectTypeInfo.Type;
            // Only registered types are looked up; others keep their model mode.
            if (AvailableTypeRepository.Instance.Types.Contains(objectType))
            {
                var form = SoftwareTypeHelper.GetSoftwareForm(objectType);
                // A registered type with no configured form also keeps its current mode.
                if (form != null)
                {
                    ((IModelListView)View.Model).MasterDetailMode = form.ShowListDetail ? MasterDetailMode.ListViewAndDetailView : MasterDetailMode.ListViewOnly;
                }
            }
        }
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
