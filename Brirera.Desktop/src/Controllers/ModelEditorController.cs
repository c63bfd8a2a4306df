/*
 * Adds a "Model Editor" action to views. When the action runs, it asks the IApplication registered
 * in TypeRepository to open the model editor. The controller turns itself off when that
 * application is not customizable, and that flag is set by the ApplicationController startup
 * overloads.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Xpo;

using Brirera.Desktop.Helper;

using QuabeRa.Core.Settings;
using QuabeRa.Core.Interfaces;
using DevExpress.ExpressApp.Templates;
using QuabeRa.Utils;

namespace Brirera.Desktop.Controllers
{
    public partial class ModelEditorController : ViewController
    {
        public ModelEditorController()
        {
            InitializeComponent();
            // Passing this controller to the constructor registers the action with it, so the
            // action is shown and hidden along with the controller.
            SimpleAction openModelFormAction = new SimpleAction(this, "OpenModelFormAction", DevExpress.Persistent.Base.PredefinedCategory.Unspecified);

            openModelFormAction.Caption = "Model Editor";
            openModelFormAction.ToolTip = "Opens the model editor dialog.";
            openModelFormAction.ImageName = "ModelEditor_Action_Schema";                    
            openModelFormAction.Execute += openModelFormAction_Execute;
        }

        private void openModelFormAction_Execute(Object sender, SimpleActionExecuteEventArgs e)
        {
            TypeRepository.GetItem<IApplication>().ShowModel();   
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            if(!TypeRepository.GetItem<IApplication>().Customizeable)
            {
                // A false value under this key deactivates the controller and its action; it stays
                // inactive while any key in Active is false.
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

    }
}
