/*
 * For list views of BusinessObjectWorkflow or ScheduledWorkflow, picks which detail view opens
 * from the list. Designer mode opens the "_Designer" variant, and any other mode opens the regular
 * one. Designer mode means the application is in test mode and no brander.xml sits in the startup
 * folder.
 */
#region Using Directives

using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;
#endregion

namespace Brirera.Desktop.Controllers
{
    public class AutomationDesignerController : ViewController
    {
        private System.ComponentModel.IContainer components;

        public AutomationDesignerController()
        {
            InitializeComponent();
            // Restricting the controller to list views is what makes the ListView casts in
            // OnActivated hold.
            TargetViewType = ViewType.ListView;
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            var typeInfo = View.ObjectTypeInfo;
            if (typeInfo.Name == "BusinessObjectWorkflow" || typeInfo.Name == "ScheduledWorkflow")
            {
                bool isDesignerMode = TypeRepository.GetItem<IApplication>().IsTestMode();
                // A brander.xml next to the executable turns designer mode off even in test mode.
                if (isDesignerMode) isDesignerMode = !File.Exists(Path.Combine(System.Windows.Forms.Application.StartupPath, "brander.xml"));

                if (typeInfo.Name == "BusinessObjectWorkflow")
                {
                    if (isDesignerMode) ((DevExpress.ExpressApp.ListView)View).DetailViewId = "BusinessObjectWorkflow_DetailView_Designer";
                    else ((DevExpress.ExpressApp.ListView)View).DetailViewId = "BusinessObjectWorkflow_DetailView";
                }
                else if (typeInfo.Name == "ScheduledWorkflow")
                {
                    if (isDesignerMode) ((DevExpress.ExpressApp.ListView)View).DetailViewId = "ScheduledWorkflow_DetailView_Designer";
                    else ((DevExpress.ExpressApp.ListView)View).DetailViewId = "ScheduledWorkflow_DetailView";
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

        /// <summary>
        /// Disposes the container created in InitializeComponent before the base cleanup runs.
        /// </summary>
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
            this.components = new System.ComponentModel.Container();
        }

    }
}
