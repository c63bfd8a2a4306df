/*
 * For BusinessObjectWorkflow and ScheduledWorkflow views, switches the delete, new and clone
 * actions off outside designer mode and on inside it, and switches them on for every other type.
 * Designer mode means test mode with no brander.xml in the startup folder.
 */
#region Using Directives

using System.IO;
using DevExpress.ExpressApp.CloneObject;
using DevExpress.ExpressApp.SystemModule;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;
#endregion

namespace Brirera.Desktop.Controllers
{
    public class DesignerViewActionController : ViewActionController
    {
        /// <summary>
        /// A separate key means these values combine with, and do not overwrite, the empty-key
        /// values set by the other action controllers. An action is active only while every key is
        /// true, so a true here just removes this controller's own veto.
        /// </summary>
        const string reason = "CustomizationDisabled";
        protected override void OnActivated()
        {
            base.OnActivated();
            var typeInfo = View.ObjectTypeInfo;
            if (typeInfo.Name == "BusinessObjectWorkflow" || typeInfo.Name == "ScheduledWorkflow")
            {
                bool isDesignerMode = TypeRepository.GetItem<IApplication>().IsTestMode();
                if (isDesignerMode) isDesignerMode = !File.Exists(Path.Combine(System.Windows.Forms.Application.StartupPath, "brander.xml"));
                if (!isDesignerMode)
                {
                    Frame.GetController<DeleteObjectsViewController>().DeleteAction.Active.SetItemValue(reason, false);
                    Frame.GetController<NewObjectViewController>().NewObjectAction.Active.SetItemValue(reason, false);
                    Frame.GetController<CloneObjectViewController>().CloneObjectAction.Active.SetItemValue(reason, false);
                }
                else
                {
                    Frame.GetController<DeleteObjectsViewController>().DeleteAction.Active.SetItemValue(reason, true);
                    Frame.GetController<NewObjectViewController>().NewObjectAction.Active.SetItemValue(reason, true);
                    Frame.GetController<CloneObjectViewController>().CloneObjectAction.Active.SetItemValue(reason, true);
                }
            }
            else
            {
                // Other types always get true under this key, so a veto left by an earlier
                // workflow view is cleared.
                Frame.GetController<DeleteObjectsViewController>().DeleteAction.Active.SetItemValue(reason, true);
                Frame.GetController<NewObjectViewController>().NewObjectAction.Active.SetItemValue(reason, true);
                Frame.GetController<CloneObjectViewController>().CloneObjectAction.Active.SetItemValue(reason, true);
            }
        }
    }
}
