/*
 * Adds an "OpenModelFormAction" action whose execution asks the IApplication service to show the
 * model editor. When that service reports the application as not customizable, the whole
 * controller is deactivated on activation, which takes the action with it.
 * ModelFormDisableController is a window controller that adds no behaviour of its own.
 */
#region Using Directives

using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;
#endregion

namespace Brirera.Desktop.Controllers
{
    /// <summary>
    /// Adds a Model Editor action, turned off when the application disallows customization. Not
    /// public, so the module does not load it beside ModelEditorController's action of the same ID.
    /// </summary>
    internal class ModelFormController : ViewController
    {
        private System.ComponentModel.IContainer components;

        public ModelFormController()
        {
            InitializeComponent();
            // The action is bound to this controller, so it is shown or hidden together with the
            // controller's Active state.
            SimpleAction openModelFormAction = new SimpleAction(this, "OpenModelFormAction", DevExpress.Persistent.Base.PredefinedCategory.ObjectsCreation);
            openModelFormAction.Caption = "Model Editor";
            openModelFormAction.ToolTip = "Opens the model editor dialog.";
            openModelFormAction.ImageName = "Action_Debug_Start";
            openModelFormAction.Execute += openModelFormAction_Execute;
        }

        void openModelFormAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // Opening the editor is left entirely to the IApplication implementation.
            TypeRepository.GetItem<IApplication>().ShowModel();
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            if (!TypeRepository.GetItem<IApplication>().Customizeable)
            {
                // Deactivating under the "ModelCustomization" key hides the action for this view.
                // A later activation does not reset that value to true, because no line here sets
                // it back.
                Active.SetItemValue("ModelCustomization", false);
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
            this.components = new System.ComponentModel.Container();
        }
    }

    /// <summary>
    /// Only calls the base activation and declares no actions or state.
    /// </summary>
    public class ModelFormDisableController : WindowController
    {
        public ModelFormDisableController()
        {

        }

        protected override void OnActivated()
        {
            base.OnActivated();
        }
    }
}
