/*
 * In BusinessObjectWorkflow and ScheduledWorkflow detail views, makes the Name and
 * TargetObjectType editors read-only outside designer mode and editable inside it. Designer mode
 * means test mode with no brander.xml in the startup folder.
 */
#region Using Directives

using System;
using System.IO;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;
#endregion

namespace Brirera.Desktop.Controllers
{
    public class DisableAutoNamePropertyViewController : DevExpress.ExpressApp.ViewController<DetailView>
    {
        public DisableAutoNamePropertyViewController() { }
        protected override void OnActivated()
        {
            base.OnActivated();
            var typeInfo = View.ObjectTypeInfo;
            if (typeInfo.Name == "BusinessObjectWorkflow" || typeInfo.Name == "ScheduledWorkflow")
            {
                bool isDesignerMode = TypeRepository.GetItem<IApplication>().IsTestMode();
                if (isDesignerMode) isDesignerMode = !File.Exists(Path.Combine(System.Windows.Forms.Application.StartupPath, "brander.xml"));

                // FindItem may find nothing, so each editor is touched only when it is present in
                // the layout.
                PropertyEditor nameEditor = View.FindItem("Name") as PropertyEditor;
                PropertyEditor targetObjectTypeEditor = View.FindItem("TargetObjectType") as PropertyEditor;

                // AllowEdit combines keyed values, so under this key the lock adds to any other
                // edit conditions instead of replacing them.
                String reason = "DisableScriptName";

                if (!isDesignerMode && nameEditor != null) nameEditor.AllowEdit.SetItemValue(reason, false);
                else if (nameEditor != null) nameEditor.AllowEdit.SetItemValue(reason, true);

                if (!isDesignerMode && targetObjectTypeEditor != null) targetObjectTypeEditor.AllowEdit.SetItemValue(reason, false);
                else if(targetObjectTypeEditor != null)targetObjectTypeEditor.AllowEdit.SetItemValue(reason, true);
            }
        }
    }
}
